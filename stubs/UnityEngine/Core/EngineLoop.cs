// Stand-in for the Unity player loop (Unity engine): the frame driver that the host program and the tests call.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static EngineSynchronizationContext s_Context;
        private static Thread s_MainThread;
        private static bool s_QuitHandled;

        public static int Frame
        {
            get { return Time.frameCount; }
        }

        public static bool InFrame { get; private set; }

        public static bool QuitRequested
        {
            get { return Application.s_QuitRequested; }
        }

        public static event Action BeforeUpdate;
        public static event Action AfterLateUpdate;

        internal static bool IsMainThread
        {
            get { return s_MainThread == null || s_MainThread == Thread.CurrentThread; }
        }

        public static SynchronizationContext MainThreadContext
        {
            get
            {
                if (s_Context == null)
                {
                    s_Context = new EngineSynchronizationContext();
                }
                return s_Context;
            }
        }

        public static void Step(float deltaTime)
        {
            EnsureContext();
            if (InFrame)
            {
                throw new InvalidOperationException("EngineLoop.Step called from inside a frame.");
            }
            InFrame = true;
            try
            {
                RunFrame(Math.Max(0f, deltaTime));
            }
            finally
            {
                InFrame = false;
            }
        }

        private static void RunFrame(float unscaledDelta)
        {
            float scaledDelta = unscaledDelta * Time.timeScale;
            Time.frameCount++;
            Time.FrameUnscaledDeltaTime = unscaledDelta;
            Time.FrameDeltaTime = scaledDelta;
            Time.unscaledTime += unscaledDelta;
            Time.realtimeSinceStartup += unscaledDelta;
            Time.time += scaledDelta;

            SceneManager.ProcessPendingLoads();
            EngineWorld.RunStarts();

            int fixedSteps = 0;
            int maxFixedSteps = Math.Max(1, (int)Math.Ceiling(Time.maximumDeltaTime / Time.fixedDeltaTime));
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f && fixedSteps < maxFixedSteps)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.fixedUnscaledTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    EngineWorld.RunFixedUpdate();
                    CoroutineRunner.ResumeFixed();
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
                fixedSteps++;
            }
            if (fixedSteps == maxFixedSteps)
            {
                Time.fixedTime = Math.Max(Time.fixedTime, Time.time - Time.fixedDeltaTime);
            }

            Raise(BeforeUpdate);
            EngineWorld.RunUpdate();
            EngineWorld.RunInvokes();
            CoroutineRunner.ResumeAfterUpdate();
            EngineWorld.RunLateUpdate();
            Raise(AfterLateUpdate);
            CoroutineRunner.ResumeEndOfFrame();
            EngineWorld.ProcessDestroyQueue();
            s_Context.Pump();
            EngineWorld.ProcessDestroyQueue();
            HandleQuit();
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            return RunUntil(condition, maxFrames, 1f / 60f);
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames, float deltaTime)
        {
            EnsureContext();
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Step(deltaTime);
                Thread.Yield();
            }
            return condition();
        }

        public static void RunFrames(int frames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++)
            {
                Step(deltaTime);
            }
        }

        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            return EngineWorld.CreateAsset(name, components);
        }

        public static void SetFocus(bool focused)
        {
            EnsureContext();
            if (Application.isFocused == focused)
            {
                return;
            }
            Application.isFocused = focused;
            EngineWorld.Broadcast(Messages.Kind.OnApplicationFocus, focused);
        }

        public static void Reset()
        {
            EnsureContext();
            EngineWorld.ResetAll();
            CoroutineRunner.Clear();
            SceneManager.ResetAll();
            Time.ResetAll();
            Application.ResetAll();
            Resources.ClearCache();
            s_Context.Clear();
            s_QuitHandled = false;
        }

        internal static void PostToMainThread(Action action)
        {
            if (s_Context == null)
            {
                s_Context = new EngineSynchronizationContext();
            }
            s_Context.Post(_ => action(), null);
        }

        private static void EnsureContext()
        {
            if (s_Context == null)
            {
                s_Context = new EngineSynchronizationContext();
            }
            s_MainThread = Thread.CurrentThread;
            if (SynchronizationContext.Current != s_Context)
            {
                SynchronizationContext.SetSynchronizationContext(s_Context);
            }
        }

        private static void HandleQuit()
        {
            if (!Application.s_QuitRequested || s_QuitHandled)
            {
                return;
            }
            s_QuitHandled = true;
            EngineWorld.Broadcast(Messages.Kind.OnApplicationQuit, null);
            Application.RaiseQuitting();
            // the player tears the world down as it ends: each object is disabled and destroyed
            foreach (GameObject go in EngineWorld.LiveGameObjects())
            {
                if ((object)go.m_Transform.m_Parent == null)
                {
                    EngineWorld.DestroyNow(go);
                }
            }
        }

        private static void Raise(Action handler)
        {
            if (handler == null)
            {
                return;
            }
            try
            {
                handler();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    internal sealed class EngineSynchronizationContext : SynchronizationContext
    {
        private readonly Queue<KeyValuePair<SendOrPostCallback, object>> m_Queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (m_Queue)
            {
                m_Queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (EngineLoop.IsMainThread)
            {
                d(state);
                return;
            }
            using (ManualResetEventSlim done = new ManualResetEventSlim(false))
            {
                Exception error = null;
                Post(s =>
                {
                    try
                    {
                        d(s);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, state);
                done.Wait();
                if (error != null)
                {
                    throw error;
                }
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        internal void Pump()
        {
            int count;
            lock (m_Queue)
            {
                count = m_Queue.Count;
            }
            for (int i = 0; i < count; i++)
            {
                KeyValuePair<SendOrPostCallback, object> item;
                lock (m_Queue)
                {
                    if (m_Queue.Count == 0)
                    {
                        return;
                    }
                    item = m_Queue.Dequeue();
                }
                try
                {
                    item.Key(item.Value);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal void Clear()
        {
            lock (m_Queue)
            {
                m_Queue.Clear();
            }
        }
    }
}
