// Stand-in for UnityEngine's ParticleSystem (Unity engine): play state and main-module settings kept, no particles.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopAction
    {
        None = 0,
        Disable = 1,
        Destroy = 2,
        Callback = 3
    }

    public sealed class ParticleSystem : Component
    {
        [NonSerialized] private bool m_Playing;
        [NonSerialized] private float m_PlayStart;

        internal float m_Duration = 5f;
        internal bool m_Loop = true;
        internal float m_StartLifetime = 5f;
        internal float m_StartSize = 1f;
        internal Color m_StartColor = Color.white;
        internal ParticleSystemStopAction m_StopAction;

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
            public float startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
            public float startSize { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value; } }
            public Color startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
            public ParticleSystemStopAction stopAction { get { return m_System.m_StopAction; } set { m_System.m_StopAction = value; } }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing)
                {
                    return false;
                }
                if (!m_Loop && Time.time - m_PlayStart >= m_Duration + m_StartLifetime)
                {
                    m_Playing = false;
                }
                return m_Playing;
            }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            m_PlayStart = Time.time;
            m_Playing = true;
            ForChildren(withChildren, p => p.Play(false));
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            m_Playing = false;
            ForChildren(withChildren, p => p.Stop(false));
        }

        private void ForChildren(bool withChildren, Action<ParticleSystem> action)
        {
            if (!withChildren || gameObject == null)
            {
                return;
            }
            foreach (ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>(true))
            {
                if (child != this)
                {
                    action(child);
                }
            }
        }
    }
}
