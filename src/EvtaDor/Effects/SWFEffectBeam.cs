/*
 * Two audio effects share an AudioSource. SWFEffectBeam maps a phase argument to pitch and volume
 * each time the arguments are updated, and it never completes on its own. SWFEffectFadeOut lowers
 * the volume linearly to zero over fade_out seconds of real time, starting from the volume at
 * activation, and then completes. Pause time is added to the fade deadline so paused time does not
 * count.
 */
using UnityEngine;

namespace EvtaDor.Effects
{

    public class SWFEffectBeam : EffectSimple
    {
        protected AudioSource audioSource;

        public SWFEffectBeam(int id, EffectModel effectModel, AudioSource audioSource, EffectArgs args, bool paused) : base(id, effectModel, args, paused)
        {
            this.audioSource = audioSource;
        }

        public override void activate()
        {
            status = EffectStatus.active;
        }

        public override EffectStatus process()
        {
            activateIfInactive();
            return status;
        }

        public override void terminate()
        {
        }

        public override void onEffectArgsPairUpdated(EffectArgsPair args)
        {
            float pitch;
            float volume;
            int newPhase = (int)effectArgs[EffKey.phase];
            // Phases 1 to 4 are stored as percentages. For example, phase 3 gives a pitch of 2.0
            // and a volume of 0.6. Any other phase throws.
            switch (newPhase)
            {
                case 1:
                    pitch = 100;
                    volume = 50;
                    break;
                case 2:
                    pitch = 150;
                    volume = 70;
                    break;
                case 3:
                    pitch = 200;
                    volume = 60;
                    break;
                case 4:
                    pitch = 250;
                    volume = 55;
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException("phase");
            }

            audioSource.pitch = pitch / 100;
            audioSource.volume = volume / 100;
        }

        public override void onEffectPause(bool pause)
        {
        }
    }

    public class SWFEffectFadeOut : EffectSimple
    {
        protected AudioSource audioSource;

        protected float fadeOutTS;
        protected float fadeOutSec;
        protected float startVolume;
        protected float pauseTS;

        public SWFEffectFadeOut(int id, EffectModel effectModel, AudioSource audioSource, EffectArgs args, bool paused) : base(id, effectModel, args, paused)
        {
            this.audioSource = audioSource;

            fadeOutSec = args[EffKey.fade_out];
            // Recomputed in activate, so the fade is timed from activation rather than
            // construction.
            fadeOutTS = Time.realtimeSinceStartup + fadeOutSec;
        }

        public override void activate()
        {
            // The fade starts from whatever volume the source has when this effect activates.
            startVolume = audioSource.volume;
            // Real time is used, so the fade ignores Time.timeScale.
            fadeOutTS = Time.realtimeSinceStartup + fadeOutSec;

            status = EffectStatus.active;
        }

        public override EffectStatus process()
        {
            activateIfInactive();

            float now = Time.realtimeSinceStartup;
            if (now >= fadeOutTS)
            {
                audioSource.volume = 0;
                status = EffectStatus.completed;
            } else
            {
                // Animate
                float maxVolume = (fadeOutSec - (fadeOutTS - now))/fadeOutSec;
                audioSource.volume = startVolume - (startVolume * maxVolume);
            }

            return status;
        }

        public override void terminate()
        {
        }

        public override void onEffectPause(bool pause)
        {
            if (pause)
            {
                pauseTS = Time.realtimeSinceStartup;
            }
            else if (pauseTS > 0)
            {
                // The deadline moves later by the length of the pause. Resetting pauseTS stops a
                // second resume from shifting it again.
                fadeOutTS += Time.realtimeSinceStartup - pauseTS;
                pauseTS = 0;
            }
        }

        public override void onEffectArgsPairUpdated(EffectArgsPair argsPair)
        {
        }
    }

}
