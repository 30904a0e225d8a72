// Stand-in for the Unity engine's script messages: finds Awake, Start, Update, ... by name on a script type and calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Messages
    {
        internal enum Kind
        {
            Awake,
            OnEnable,
            Start,
            Update,
            LateUpdate,
            FixedUpdate,
            OnDisable,
            OnDestroy,
            OnApplicationQuit,
            OnApplicationFocus,
            OnApplicationPause,
            Count
        }

        private static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();
        private readonly MethodInfo[] m_Methods = new MethodInfo[(int)Kind.Count];

        private Messages(Type type)
        {
            for (int i = 0; i < (int)Kind.Count; i++)
            {
                Kind kind = (Kind)i;
                int parameters = kind == Kind.OnApplicationFocus || kind == Kind.OnApplicationPause ? 1 : 0;
                m_Methods[i] = Find(type, kind.ToString(), parameters);
            }
        }

        public MethodInfo Update
        {
            get { return m_Methods[(int)Kind.Update]; }
        }

        public MethodInfo LateUpdate
        {
            get { return m_Methods[(int)Kind.LateUpdate]; }
        }

        public MethodInfo FixedUpdate
        {
            get { return m_Methods[(int)Kind.FixedUpdate]; }
        }

        public static Messages For(Type type)
        {
            lock (s_Cache)
            {
                Messages messages;
                if (!s_Cache.TryGetValue(type, out messages))
                {
                    messages = new Messages(type);
                    s_Cache.Add(type, messages);
                }
                return messages;
            }
        }

        private static MethodInfo Find(Type type, string name, int parameterCount)
        {
            for (Type current = type; current != null && current != typeof(MonoBehaviour) && current != typeof(ScriptableObject) && current != typeof(Object); current = current.BaseType)
            {
                foreach (MethodInfo method in current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != name || method.IsGenericMethodDefinition || method.IsAbstract)
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length != parameterCount)
                    {
                        continue;
                    }
                    if (parameterCount == 1 && parameters[0].ParameterType != typeof(bool))
                    {
                        continue;
                    }
                    return method;
                }
            }
            return null;
        }

        public void Call(Object target, Kind kind)
        {
            Call(target, kind, null);
        }

        public void Call(Object target, Kind kind, object argument)
        {
            MethodInfo method = m_Methods[(int)kind];
            if (method == null)
            {
                return;
            }
            object result = Invoke(target, method, method.GetParameters().Length == 1 ? new object[] { argument } : null);
            if (kind == Kind.Start && result is IEnumerator routine && target is MonoBehaviour behaviour)
            {
                behaviour.StartCoroutine(routine);
            }
        }

        public static object Invoke(Object target, MethodInfo method, object[] arguments)
        {
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
                return null;
            }
        }
    }
}
