// Stand-in for Unity's UnityEngine.AudioSource and AudioClip: settings and play state on simulated time, no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length = 1f;
        public float length => m_Length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake = true;
        public float volume = 1, spatialBlend, minDistance = 1, maxDistance = 500;
        [System.NonSerialized] private bool playing;
        [System.NonSerialized] private float startTime;

        // Playing lasts the clip's length of simulated (unscaled) time, or until Stop when looping; an inactive source is silent.
        public bool isPlaying => playing && clip && isActiveAndEnabled && (loop || Time.unscaledTime - startTime < clip.length);

        public void Play()
        {
            playing = clip && isActiveAndEnabled;
            startTime = Time.unscaledTime;
        }

        public void Stop() => playing = false;
    }
}
