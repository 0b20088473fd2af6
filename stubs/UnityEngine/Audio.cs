// Stand-in for the game engine: audio. There is no audio device here; sources, clips and the
// listener hold the values the game sets and play nothing. A source counts as playing from Play
// until its clip's length has passed in game time (or until Stop, for a looping source).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Length in seconds; 1 s unless the scene sets it.</summary>
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        bool started;
        float startTime;

        public bool isPlaying
        {
            get { return started && clip != null && (loop || Time.time - startTime < clip.length / Mathf.Abs(pitch)); }
        }

        public void Play()
        {
            started = true;
            startTime = Time.time;
        }

        public void Stop() { started = false; }
        public void Pause() { started = false; }

        /// <summary>Plays nothing; a one-shot does not change isPlaying.</summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }
}
