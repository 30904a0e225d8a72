// Stand-in for UnityEngine's Coroutine (Unity engine): a running coroutine and the scheduler that resumes it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Coroutine,
            AsyncOperation
        }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal WaitKind m_Wait;
        internal int m_ResumeFrame;
        internal float m_ResumeTime;
        internal Coroutine m_WaitCoroutine;
        internal AsyncOperation m_WaitOperation;
        internal bool m_Done;
        internal bool m_Running;
        internal List<Coroutine> m_Waiters;

        internal Coroutine()
        {
        }

        internal void Stop()
        {
            if (m_Done)
            {
                return;
            }
            Finish();
        }

        internal void Finish()
        {
            m_Done = true;
            m_Stack.Clear();
            if ((object)m_Owner != null)
            {
                m_Owner.m_Coroutines.Remove(this);
            }
            if (m_Waiters != null)
            {
                Coroutine[] waiters = m_Waiters.ToArray();
                m_Waiters = null;
                foreach (Coroutine waiter in waiters)
                {
                    if (!waiter.m_Done && waiter.m_Wait == WaitKind.Coroutine && ReferenceEquals(waiter.m_WaitCoroutine, this))
                    {
                        CoroutineRunner.Advance(waiter);
                    }
                }
            }
        }
    }

    internal static class CoroutineRunner
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();
        internal static bool s_InEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine();
            coroutine.m_Owner = owner;
            coroutine.m_Root = routine;
            coroutine.m_Stack.Push(routine);
            owner.m_Coroutines.Add(coroutine);
            s_Running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void Advance(Coroutine coroutine)
        {
            if (coroutine.m_Done || coroutine.m_Running)
            {
                return;
            }
            coroutine.m_Running = true;
            try
            {
                while (!coroutine.m_Done && coroutine.m_Stack.Count > 0)
                {
                    IEnumerator top = coroutine.m_Stack.Peek();
                    bool moved;
                    try
                    {
                        moved = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, coroutine.m_Owner);
                        coroutine.Finish();
                        return;
                    }
                    if (coroutine.m_Done)
                    {
                        return;
                    }
                    if (!moved)
                    {
                        coroutine.m_Stack.Pop();
                        continue;
                    }
                    if (SetWait(coroutine, top.Current))
                    {
                        return;
                    }
                }
                if (!coroutine.m_Done)
                {
                    coroutine.Finish();
                }
            }
            finally
            {
                coroutine.m_Running = false;
            }
        }

        private static bool SetWait(Coroutine coroutine, object current)
        {
            coroutine.m_WaitCoroutine = null;
            coroutine.m_WaitOperation = null;
            coroutine.m_ResumeFrame = Time.frameCount + 1;
            if (current == null)
            {
                coroutine.m_Wait = Coroutine.WaitKind.NextFrame;
                return true;
            }
            WaitForSeconds seconds = current as WaitForSeconds;
            if (seconds != null)
            {
                coroutine.m_Wait = Coroutine.WaitKind.Seconds;
                coroutine.m_ResumeTime = Time.time + seconds.m_Seconds;
                return true;
            }
            if (current is WaitForEndOfFrame)
            {
                coroutine.m_Wait = Coroutine.WaitKind.EndOfFrame;
                coroutine.m_ResumeFrame = s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                return true;
            }
            if (current is WaitForFixedUpdate)
            {
                coroutine.m_Wait = Coroutine.WaitKind.FixedUpdate;
                return true;
            }
            Coroutine other = current as Coroutine;
            if (other != null)
            {
                if (other.m_Done)
                {
                    return false;
                }
                coroutine.m_Wait = Coroutine.WaitKind.Coroutine;
                coroutine.m_WaitCoroutine = other;
                if (other.m_Waiters == null)
                {
                    other.m_Waiters = new List<Coroutine>();
                }
                other.m_Waiters.Add(coroutine);
                return true;
            }
            AsyncOperation operation = current as AsyncOperation;
            if (operation != null)
            {
                if (operation.isDone)
                {
                    return false;
                }
                coroutine.m_Wait = Coroutine.WaitKind.AsyncOperation;
                coroutine.m_WaitOperation = operation;
                return true;
            }
            IEnumerator nested = current as IEnumerator;
            if (nested != null)
            {
                coroutine.m_Stack.Push(nested);
                return false;
            }
            coroutine.m_Wait = Coroutine.WaitKind.NextFrame;
            return true;
        }

        internal static void ResumeFixed()
        {
            Resume(Coroutine.WaitKind.FixedUpdate);
        }

        internal static void ResumeAfterUpdate()
        {
            Resume(Coroutine.WaitKind.None);
        }

        internal static void ResumeEndOfFrame()
        {
            s_InEndOfFrame = true;
            try
            {
                Resume(Coroutine.WaitKind.EndOfFrame);
            }
            finally
            {
                s_InEndOfFrame = false;
            }
        }

        private static void Resume(Coroutine.WaitKind phase)
        {
            s_Running.RemoveAll(c => c.m_Done);
            foreach (Coroutine coroutine in s_Running.ToArray())
            {
                if (coroutine.m_Done || coroutine.m_Running)
                {
                    continue;
                }
                if (Ready(coroutine, phase))
                {
                    Advance(coroutine);
                }
            }
        }

        private static bool Ready(Coroutine coroutine, Coroutine.WaitKind phase)
        {
            switch (coroutine.m_Wait)
            {
                case Coroutine.WaitKind.FixedUpdate:
                    return phase == Coroutine.WaitKind.FixedUpdate;
                case Coroutine.WaitKind.EndOfFrame:
                    return phase == Coroutine.WaitKind.EndOfFrame && Time.frameCount >= coroutine.m_ResumeFrame;
                case Coroutine.WaitKind.NextFrame:
                    return phase == Coroutine.WaitKind.None && Time.frameCount >= coroutine.m_ResumeFrame;
                case Coroutine.WaitKind.Seconds:
                    return phase == Coroutine.WaitKind.None && Time.frameCount >= coroutine.m_ResumeFrame && Time.time >= coroutine.m_ResumeTime;
                case Coroutine.WaitKind.Coroutine:
                    return phase == Coroutine.WaitKind.None && (coroutine.m_WaitCoroutine == null || coroutine.m_WaitCoroutine.m_Done);
                case Coroutine.WaitKind.AsyncOperation:
                    return phase == Coroutine.WaitKind.None && (coroutine.m_WaitOperation == null || coroutine.m_WaitOperation.isDone);
                default:
                    return phase == Coroutine.WaitKind.None;
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine coroutine in s_Running.ToArray())
            {
                coroutine.m_Done = true;
            }
            s_Running.Clear();
        }
    }
}
