// Stand-in for UnityEngine's Animator, AnimatorStateInfo, StateMachineBehaviour, Animation and AnimationClip (Unity engine): parameters and states kept, nothing animated.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_Name;
        internal float m_NormalizedTime;
        internal float m_Length;


        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        [NonSerialized] private Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        [NonSerialized] private Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        [NonSerialized] private string m_State = string.Empty;
        [NonSerialized] private float m_StateStart;

        public float speed { get; set; } = 1f;
        public bool keepAnimatorStateOnDisable { get; set; }

        public bool hasBoundPlayables
        {
            get { return isActiveAndEnabled; }
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return (int)~crc;
        }

        public void SetFloat(string name, float value) { m_Floats[StringToHash(name)] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }

        public float GetFloat(int id)
        {
            float value;
            return m_Floats.TryGetValue(id, out value) ? value : 0f;
        }

        public void SetInteger(string name, int value) { m_Ints[StringToHash(name)] = value; }

        public void SetBool(string name, bool value) { m_Bools[StringToHash(name)] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return m_Bools.TryGetValue(StringToHash(name), out value) && value;
        }

        public void SetTrigger(string name) { m_Bools[StringToHash(name)] = true; }
        public void ResetTrigger(string name) { m_Bools[StringToHash(name)] = false; }

        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_State = stateName ?? string.Empty;
            m_StateStart = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_Name = StringToHash(m_State);
            info.m_FullPath = StringToHash("Base Layer." + m_State);
            info.m_Length = 1f;
            info.m_NormalizedTime = Math.Max(0f, (Time.time - m_StateStart) * speed);
            return info;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();
        [NonSerialized] private AnimationClip m_Playing;
        [NonSerialized] private float m_PlayStart;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public bool isPlaying
        {
            get
            {
                if (m_Playing == null)
                {
                    return false;
                }
                WrapMode mode = m_Playing.wrapMode != WrapMode.Default ? m_Playing.wrapMode : wrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever)
                {
                    return true;
                }
                return Time.time - m_PlayStart < m_Playing.length;
            }
        }

        public AnimationClip GetClip(string name)
        {
            AnimationClip found;
            return m_Clips.TryGetValue(name, out found) ? found : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_Clips[newName] = clip;
        }

        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            m_Playing = clip;
            m_PlayStart = Time.time;
            return true;
        }

        public bool Play(string animation)
        {
            AnimationClip found = GetClip(animation);
            if (found == null)
            {
                return false;
            }
            m_Playing = found;
            m_PlayStart = Time.time;
            return true;
        }

        public void Stop()
        {
            m_Playing = null;
        }

    }
}
