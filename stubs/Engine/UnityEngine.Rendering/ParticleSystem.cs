// Stand-in for the engine's ParticleSystem (UnityEngine): no particles are made; the system keeps whether it plays. A
// looping system plays until stopped; one that does not loop stops by itself when its duration has passed (at its
// playback speed).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        const float Duration = 5f;   // the engine's default system duration, in seconds

        bool playing;
        float startedAt;
        float pausedAt = -1f;   // when paused while playing; the next Play goes on from there
        float shapeRadius = 1f;

        // The shape particles are emitted from; like the engine's modules it is a handle that writes through to the system.
        public struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public float radius { get { return system.shapeRadius; } set { system.shapeRadius = value; } }
        }

        public ShapeModule shape { get { return new ShapeModule(this); } }

        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;

        public bool isPlaying { get { return playing && (loop || (Time.time - startedAt) * playbackSpeed < Duration); } }

        // No particles are simulated, so none are alive.
        public int particleCount { get { return 0; } }

        public void Play() { if (pausedAt >= 0) startedAt += Time.time - pausedAt; else if (!isPlaying) startedAt = Time.time; pausedAt = -1f; playing = true; }
        public void Stop() { playing = false; pausedAt = -1f; }
        public void Pause() { if (playing) pausedAt = Time.time; playing = false; }
    }
}
