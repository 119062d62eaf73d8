// Stand-in for the Unity engine: sound (clips, sources, the listener). Nothing is heard: a source
// plays for its clip's length in real time (Time.realtimeSinceStartup), scaled by its pitch.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float len;
        AudioClip() { }
        public float length { get { return len; } }

        // lengthSamples is the number of sample frames, so the length is lengthSamples / frequency.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, len = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, panLevel = 1, dopplerLevel = 1, minDistance = 1, maxDistance = 500;
        public int priority = 128;
        public bool loop, playOnAwake = true;

        bool on, paused;
        float pos, since; // seconds of the clip played until the real time 'since'

        static float Now { get { return Time.realtimeSinceStartup; } }

        public bool isPlaying
        {
            get { return on && !paused && clip != null && (loop || pos + (Now - since) * pitch < clip.length); }
        }

        // Resumes after Pause, else starts from the beginning. A disabled source does not play.
        public void Play()
        {
            if (clip == null || !enabled || !gameObject.active) return;
            if (!paused) pos = 0;
            on = true; paused = false; since = Now;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            pos += (Now - since) * pitch;
            paused = true;
        }

        public void Stop() { on = paused = false; pos = 0; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1;
        public static bool pause;
    }
}
