// Stand-in for Unity's UnityEngine API (AudioClip, AudioSource, AudioListener) for this project: state only, no sound.
namespace UnityEngine
{
    /// <summary>A blank clip; the host registers these as placeholders. It plays until stopped.</summary>
    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        /// <summary>True from Play until Stop.</summary>
        public bool isPlaying { get; private set; }

        public AudioClip lastOneShot { get; private set; }

        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }
    }

    public class AudioListener : Behaviour
    {
    }
}
