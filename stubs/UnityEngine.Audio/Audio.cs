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
        public bool mute;
        bool playing;
        float startedAt;

        public void Play()
        {
            float offset = playing ? time : 0f;
            playing = true;
            startedAt = Time.time - offset;
        }

        public void Stop() => playing = false;

        public float time
        {
            get
            {
                if (!playing || clip == null) return 0f;
                float t = (Time.time - startedAt) * pitch;
                return loop && clip.length > 0f ? t % clip.length : System.Math.Min(t, clip.length);
            }
            set { startedAt = Time.time - value / (pitch == 0f ? 1f : pitch); }
        }

        public bool isPlaying => playing && clip != null && (loop || (Time.time - startedAt) * pitch < clip.length);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
