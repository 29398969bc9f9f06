// Stand-in for Unity's UnityEngine.AudioSource and AudioClip: settings and play state on simulated time, no sound.
using System;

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
        [NonSerialized] private bool m_Playing;
        [NonSerialized] private float m_StartTime;

        // Playing lasts the clip's length of simulated (unscaled) time, or until Stop when looping; an inactive source is silent.
        public bool isPlaying => m_Playing && clip && isActiveAndEnabled && (loop || Time.unscaledTime - m_StartTime < clip.length);

        public void Play()
        {
            m_Playing = clip && isActiveAndEnabled;
            m_StartTime = Time.unscaledTime;
        }

        public void Stop() => m_Playing = false;
    }
}
