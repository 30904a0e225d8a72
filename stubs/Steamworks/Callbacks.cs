// Stand-in for Steamworks.NET's Callback<T> and CallResult<T> (Steamworks.NET): handlers that SteamAPI.RunCallbacks calls.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    internal interface ISteamCallResult
    {
        void Deliver(object data, bool ioFailure);
    }

    internal interface ISteamCallback
    {
        Type DataType { get; }
        void Deliver(object data);
    }

    public sealed class Callback<T> : ISteamCallback where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate func;

        private Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            SteamDispatcher.Register(callback);
            return callback;
        }

        Type ISteamCallback.DataType => typeof(T);

        void ISteamCallback.Deliver(object data)
        {
            func?.Invoke((T)data);
        }
    }

    public sealed class CallResult<T> : ISteamCallResult where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate func;
        private SteamAPICall_t call = SteamAPICall_t.Invalid;

        public CallResult(APIDispatchDelegate func = null)
        {
            this.func = func;
        }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                this.func = func;
            }
            SteamDispatcher.SetResult(call, null);
            call = hAPICall;
            SteamDispatcher.SetResult(call, this);
        }

        void ISteamCallResult.Deliver(object data, bool ioFailure)
        {
            call = SteamAPICall_t.Invalid;
            func?.Invoke((T)data, ioFailure);
        }
    }

    internal static class SteamDispatcher
    {
        private struct Pending
        {
            public ulong call;
            public object data;
        }

        private static readonly object gate = new object();
        private static readonly List<Pending> queue = new List<Pending>();
        private static readonly Dictionary<ulong, ISteamCallResult> results = new Dictionary<ulong, ISteamCallResult>();
        private static readonly List<WeakReference<ISteamCallback>> callbacks = new List<WeakReference<ISteamCallback>>();
        private static ulong lastCall;

        internal static void Post<T>(T data) where T : struct
        {
            lock (gate)
            {
                queue.Add(new Pending { call = 0, data = data });
            }
        }

        internal static SteamAPICall_t PostCallResult<T>(T data) where T : struct
        {
            lock (gate)
            {
                ulong call = ++lastCall;
                queue.Add(new Pending { call = call, data = data });
                return new SteamAPICall_t(call);
            }
        }

        internal static void Register(ISteamCallback callback)
        {
            lock (gate)
            {
                callbacks.Add(new WeakReference<ISteamCallback>(callback));
            }
        }

        internal static void SetResult(SteamAPICall_t call, ISteamCallResult result)
        {
            if (call.m_SteamAPICall == 0)
            {
                return;
            }
            lock (gate)
            {
                if (result == null)
                {
                    results.Remove(call.m_SteamAPICall);
                }
                else
                {
                    results[call.m_SteamAPICall] = result;
                }
            }
        }

        internal static void Run()
        {
            Pending[] due;
            lock (gate)
            {
                due = queue.ToArray();
                queue.Clear();
            }
            foreach (Pending pending in due)
            {
                ISteamCallResult result = null;
                List<ISteamCallback> targets = new List<ISteamCallback>();
                lock (gate)
                {
                    if (pending.call != 0 && results.TryGetValue(pending.call, out result))
                    {
                        results.Remove(pending.call);
                    }
                    callbacks.RemoveAll(w => !w.TryGetTarget(out _));
                    foreach (WeakReference<ISteamCallback> weak in callbacks)
                    {
                        if (weak.TryGetTarget(out ISteamCallback callback) && callback.DataType == pending.data.GetType())
                        {
                            targets.Add(callback);
                        }
                    }
                }
                result?.Deliver(pending.data, false);
                foreach (ISteamCallback callback in targets)
                {
                    callback.Deliver(pending.data);
                }
            }
        }

        internal static void Clear()
        {
            lock (gate)
            {
                queue.Clear();
                results.Clear();
                callbacks.Clear();
            }
        }
    }
}
