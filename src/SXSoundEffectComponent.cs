/*
 * Plays one sound for an effect through its own AudioSource, within per-model count limits and a
 * shared volume total kept by the audio system's SWFShared. Init gives up with Completed when the
 * model's limit is reached or the clip is missing. Otherwise it counts the sound, sets volume and
 * pitch, and computes completedTS, the realtime at which UpdateEffect reports Completed. A
 * fade_out arg starts a linear fade, and reset reverses the counting before the component is
 * reused; GetInstance reuses a pooled component or builds a new one.
 */
using UnityEngine;

public class SXSoundEffectComponent : SXEffectComponent
{
    /// <summary>
    /// Index of this type's stack in SXEffectComponentPool.
    /// </summary>
    public const int ID = 0;
    public override int Id
    {
        get { return ID; }
    }

    public AudioSource AudioSource;
    protected AudioClip clip;
    protected int volume;
    protected int pitch;
    protected float completedTS = 0f;
    protected bool loopingWithCompleteTime = false;
    protected float fadeOutTS;
    protected float fadeOutSec;

    protected float startVolume;

    protected override void Awake()
    {
        AudioSource = GetComponent<AudioSource>();
    }

    public override void Init(EffectModel model, SXEffect parent)
    {
        base.Init(model, parent);

        SXAudioSys audioSys = Parent.Parent.AudioSys;

        // Checked before anything is registered or counted, so an early return leaves nothing to
        // undo.
        if (!audioSys.SWFShared.belowSoundMaxCount(Parent.ModelZero))
        {
            State = EState.Completed;
            return;
        }

        // A switched-off channel mutes the source instead of skipping it, so the sound still runs
        // to its end time.
        On((model.Ambient ? audioSys.isAmbientOn() : audioSys.isSFXOn()));
        audioSys.AddComponent(this);

        AudioClip tempClip = SoundCache.Instance.audioClipByFileName(model.Sound);
        if (tempClip == null)
        {
            State = EState.Completed;
        }
        else
        {
            State = EState.Running;

            audioSys.SWFShared.incSoundMaxCount(parent.ModelZero);

            volume = audioSys.SWFShared.getVolume(model);

            audioSys.SWFShared.incVolume(volume);

            // Either pitch with even chance; values are hundredths, so 120 at speed 1 gives 1.2.
            pitch = (Random.value > 0.5f) ? model.Pitch : model.LowEndPitch;

            fadeOutTS = 0f;

            // volume is a percentage, e.g. 80 becomes 0.8.
            AudioSource.volume = (volume / 100f);
            AudioSource.pitch = (pitch / 100f) * audioSys.getSpeed();
            AudioSource.loop = model.Looping;
            
            if (model.Looping == true)
            {
                // There are some parts of the app that have loop sounds with completeTime.
                // This is still used for those.

                // Process any completeTime stuff.
                float time = 0;
                // A duration arg in seconds ends a looping sound; without one completedTS is
                // float.MaxValue, so only a fade or removal ends it.
                loopingWithCompleteTime = (Parent.Args != null && Parent.Args.TryGetValue(EffKey.duration, out time));
                if (loopingWithCompleteTime)
                    completedTS = Time.realtimeSinceStartup + time;
                else
                    completedTS = float.MaxValue;

                AudioSource.clip = tempClip;
                AudioSource.Play();
            }
            else
            {
                AudioSource.PlayOneShot(tempClip);
                // A one-shot is done after the clip's length in real seconds.
                completedTS = Time.realtimeSinceStartup + tempClip.length;
            }
            
            
        }
    }
    public override EState UpdateEffect()
    {
        float cur = Time.realtimeSinceStartup;

        float remainingTime = completedTS - cur;
        // There is no early return here, so a fade in progress can also set Completed below.
        if (remainingTime < 0) State = EState.Completed;

        // if fading out, process here
        if (fadeOutTS > 0)
        {
            if (cur >= fadeOutTS)
            {
                AudioSource.volume = 0f;
                State = EState.Completed;
            }
            else
            {
                // With fadeOutSec 2 and 0.5 s left, ratio is (2 - 0.5) / 2 = 0.75, so the volume
                // drops to a quarter of startVolume.
                float ratio = (fadeOutSec - (fadeOutTS - cur)) / fadeOutSec;
                AudioSource.volume = startVolume - (startVolume * ratio);
            }
        }

        return State;
    }
    public override void UpdateEffectArgs(EffectArgs args)
    {
        base.UpdateEffectArgs(args);
        if (args.ContainsKey(EffKey.fade_out))
        {
            fadeOutSec = args[EffKey.fade_out];
            // A fade of 0 seconds puts fadeOutTS at now, so the next update silences and completes
            // without dividing by zero.
            fadeOutTS = Time.realtimeSinceStartup + fadeOutSec;
            // Fades from the current volume, so a second fade_out starts from wherever the first
            // one had reached.
            startVolume = AudioSource.volume;
        }
    }
    public override void PauseEffect(bool pause)
    {
        base.PauseEffect(pause);

        if (pause)
            AudioSource.Pause();
        else
            AudioSource.UnPause();
    }
    public override void ResetNEffectComponent()
    {
        // completedTS is set only on the playing path of Init, so the decrements below mirror the
        // increments made there.
        bool active = completedTS > 0;

        if (active)
        {
            SXAudioSys sys = Parent.Parent.AudioSys;

            sys.SWFShared.decSoundMaxCount(Parent.ModelZero);

            sys.SWFShared.decVolume(volume);

            AudioSource.Stop();
            sys.RemoveComponent(this);

            clip = null;
            volume = 0;
            pitch = 0;

            completedTS = 0f;
            loopingWithCompleteTime = false;

            fadeOutTS = 0f;
            fadeOutSec = 0f;
        }
        base.ResetNEffectComponent();
    }

    public void On(bool on) { AudioSource.mute = !on; }

    /// <summary>
    /// Returns a pooled component when its stack has one; otherwise builds a GameObject with the
    /// AudioSource added first, so Awake finds it when the component is added.
    /// </summary>
    public static SXSoundEffectComponent GetInstance()
    {
        SXEffectComponent comp;

        if (!SXEffectComponentPool.TryPop(ID, out comp))
        {
            GameObject go = new GameObject();
            AudioSource source = go.AddComponent<AudioSource>();
            comp = go.AddComponent<SXSoundEffectComponent>();

            source.playOnAwake = false;
        }

        return (SXSoundEffectComponent)comp;
    }
}
