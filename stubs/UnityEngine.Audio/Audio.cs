// Stand-in for the Unity engine's audio (AudioClip, AudioSource, and the UnityEngine.Audio
// namespace): Unity cannot run on these machines and no sound is made. A source keeps its clip,
// volume, pitch and loop; it plays through the clip's length in scaled game time, so isPlaying
// and time read as they would.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;

        public static AudioClip Create(string name, float length) => new AudioClip { name = name, length = length };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        bool playing;
        float startedAt;
        float seek;

        /// <summary>Plays from the start, or from the time set while stopped.</summary>
        public void Play()
        {
            playing = true;
            startedAt = Time.time - seek / Pitch();
            seek = 0f;
        }

        public void Stop()
        {
            playing = false;
            seek = 0f;
        }

        float Pitch() => pitch == 0f ? 1f : pitch;

        public float time
        {
            get
            {
                if (!playing || clip == null) return seek;
                float t = (Time.time - startedAt) * Pitch();
                return loop && clip.length > 0f ? t % clip.length : System.Math.Min(t, clip.length);
            }
            set
            {
                if (playing) startedAt = Time.time - value / Pitch();
                else seek = value;
            }
        }

        public bool isPlaying => playing && clip != null && (loop || (Time.time - startedAt) * Pitch() < clip.length);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
