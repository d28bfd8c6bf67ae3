// Stand-in for the engine's audio (UnityEngine): AudioClip, AudioSource and AudioListener. No sound is made; a source keeps
// its clip, volume, pitch, loop and mute settings and whether it plays, as set.
namespace UnityEngine
{
    // A clip; a blank clip (no sound file decoded here) lasts 0 seconds.
    public class AudioClip : Object
    {
        public AudioClip() { }

        public float length { get { return 0f; } }
    }

    public class AudioSource : Behaviour
    {
        float vol = 1f, pit = 1f;
        bool playing, paused;

        public AudioClip clip { get; set; }
        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
        public float pitch { get { return pit; } set { pit = value; } }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        public void Play() { playing = clip != null; paused = false; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() { paused = false; }
        // Plays a clip over whatever the source plays; it does not change the source's own clip or state.
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioListener : Behaviour
    {
    }
}
