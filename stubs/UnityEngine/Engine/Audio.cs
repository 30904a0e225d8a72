// Stand-in for UnityEngine's AudioClip, AudioSource, AudioListener and UnityEngine.Audio's mixer (Unity engine): playback state and settings kept, no sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] private bool m_Playing;
        [NonSerialized] private bool m_Paused;
        [NonSerialized] private float m_StartTime;
        [NonSerialized] private float m_Offset;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        private float ClipLength
        {
            get { return clip != null ? clip.length : 0f; }
        }

        public float time
        {
            get
            {
                if (!m_Playing)
                {
                    return m_Offset;
                }
                float t = m_Paused ? m_Offset : m_Offset + (Time.time - m_StartTime) * Math.Abs(pitch);
                return loop && ClipLength > 0f ? t % ClipLength : Math.Min(t, ClipLength);
            }
            set
            {
                m_Offset = Math.Max(0f, value);
                m_StartTime = Time.time;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused)
                {
                    return false;
                }
                if (!loop && m_Offset + (Time.time - m_StartTime) * Math.Abs(pitch) >= ClipLength)
                {
                    m_Playing = false;
                    m_Offset = 0f;
                }
                return m_Playing;
            }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            if (m_Playing)
            {
                m_Offset = 0f;
            }
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Offset = 0f;
        }

        public void Pause()
        {
            if (m_Playing && !m_Paused)
            {
                m_Offset = time;
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            if (m_Paused)
            {
                m_Paused = false;
                m_StartTime = Time.time;
            }
        }

        /// <summary>
        /// Unlike Unity, which plays the clip over this source, this stub does nothing: isPlaying
        /// and time are unchanged.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        /// <summary>
        /// Empty here, unlike Unity, which creates a temporary source that plays the clip at the
        /// position.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();

        /// <summary>
        /// Stores any name and always returns true. Unity returns false for a name that is not an
        /// exposed mixer parameter.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Values.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
    }
}
