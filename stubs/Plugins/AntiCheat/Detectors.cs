// Stand-in for the anti-cheat library's detectors (CodeStage.AntiCheat.Detectors): ObscuredCheatingDetector,
// InjectionDetector and SpeedHackDetector. Here they start, keep their callback and never report: this build has no
// memory editor, injected assembly or altered clock to watch for.
using System;

namespace CodeStage.AntiCheat.Detectors
{
    public sealed class ObscuredCheatingDetector
    {
        static Action detected;

        public static void StartDetection(Action callback) { detected = callback; }
    }

    public sealed class InjectionDetector
    {
        static Action detected;

        public static void StartDetection(Action callback) { detected = callback; }
    }

    public sealed class SpeedHackDetector
    {
        static Action detected;

        public static void StartDetection(Action callback) { detected = callback; }
    }
}
