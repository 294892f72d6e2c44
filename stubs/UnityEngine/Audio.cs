// Stand-in for Unity's UnityEngine API (AudioClip, AudioSource, AudioListener) for this project: state only, no sound.
namespace UnityEngine
{
    /// <summary>A blank clip; the host registers these as placeholders. length 0 means "plays until stopped".</summary>
    public class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) { this.name = name; }
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        bool playing;
        float startedAt;

        /// <summary>True from Play until Stop, or until a non-looping clip of known length has run out (unscaled time).</summary>
        public bool isPlaying
        {
            get
            {
                if (playing && !loop && clip != null && clip.length > 0f && Time.unscaledTime - startedAt >= clip.length) playing = false;
                return playing;
            }
        }

        public AudioClip lastOneShot { get; private set; }

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            startedAt = Time.unscaledTime;
        }

        public void Stop() { playing = false; }

        public void Pause() { playing = false; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
