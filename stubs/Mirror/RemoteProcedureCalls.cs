// Stand-in for Mirror's RemoteProcedureCalls (Mirror networking): the registry of Command and ClientRpc invokers by a stable 16-bit hash of the function's full name; the weaver's InvokeUserCode_* methods are found by name when first used.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    public delegate void RemoteCallDelegate(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection);

    public enum RemoteCallType
    {
        Command,
        ClientRpc
    }

    public static class RemoteProcedureCalls
    {
        private const string InvokeRpcPrefix = "InvokeUserCode_";

        private class Invoker
        {
            public Type componentType;
            public RemoteCallType callType;
            public RemoteCallDelegate function;
            public bool cmdRequiresAuthority;
            public string functionFullName;
        }

        private static readonly Dictionary<ushort, Invoker> remoteCallDelegates = new Dictionary<ushort, Invoker>();

        internal static ushort GetHash(string functionFullName)
        {
            return (ushort)(StableHash.Compute(functionFullName) & 0xFFFF);
        }

        public static ushort RegisterCommand(Type componentType, string functionFullName, RemoteCallDelegate func, bool requiresAuthority)
        {
            return Register(componentType, functionFullName, RemoteCallType.Command, func, requiresAuthority);
        }

        public static void RegisterRpc(Type componentType, string functionFullName, RemoteCallDelegate func)
        {
            Register(componentType, functionFullName, RemoteCallType.ClientRpc, func, false);
        }

        private static ushort Register(Type componentType, string functionFullName, RemoteCallType callType, RemoteCallDelegate func, bool cmdRequiresAuthority)
        {
            ushort hash = GetHash(functionFullName);
            Invoker existing;
            if (remoteCallDelegates.TryGetValue(hash, out existing))
            {
                if (existing.functionFullName != functionFullName)
                {
                    Debug.LogError($"Function {existing.componentType}.{existing.functionFullName} and {componentType}.{functionFullName} have the same hash {hash}. Please rename one of them.");
                }
                return hash;
            }
            remoteCallDelegates[hash] = new Invoker
            {
                componentType = componentType,
                callType = callType,
                function = func,
                cmdRequiresAuthority = cmdRequiresAuthority,
                functionFullName = functionFullName
            };
            return hash;
        }

        internal static bool CommandRequiresAuthority(ushort functionHash)
        {
            Invoker invoker;
            return remoteCallDelegates.TryGetValue(functionHash, out invoker) && invoker.cmdRequiresAuthority;
        }

        internal static bool Invoke(ushort functionHash, RemoteCallType callType, NetworkReader reader, NetworkBehaviour component, NetworkConnectionToClient senderConnection)
        {
            Invoker invoker;
            if (!remoteCallDelegates.TryGetValue(functionHash, out invoker) || invoker.callType != callType || !invoker.componentType.IsInstanceOfType(component))
            {
                return false;
            }
            invoker.function(component, reader, senderConnection);
            return true;
        }

        internal static bool Resolve(Type behaviourType, string functionFullName, RemoteCallType callType, bool cmdRequiresAuthority, out ushort functionHash)
        {
            functionHash = GetHash(functionFullName);
            Invoker existing;
            if (remoteCallDelegates.TryGetValue(functionHash, out existing) && existing.functionFullName == functionFullName)
            {
                return true;
            }
            MethodInfo method = FindInvokeMethod(behaviourType, functionFullName);
            if (method == null)
            {
                Debug.LogError($"No {InvokeRpcPrefix} method found on {behaviourType} for {callType} {functionFullName}.");
                return false;
            }
            RemoteCallDelegate function = (RemoteCallDelegate)Delegate.CreateDelegate(typeof(RemoteCallDelegate), method, false);
            if (function == null)
            {
                Debug.LogError($"{method.DeclaringType}.{method.Name} does not have the signature of a RemoteCallDelegate.");
                return false;
            }
            Register(method.DeclaringType, functionFullName, callType, function, cmdRequiresAuthority);
            return remoteCallDelegates[functionHash].functionFullName == functionFullName;
        }

        private static MethodInfo FindInvokeMethod(Type behaviourType, string functionFullName)
        {
            int start = functionFullName.IndexOf("::", StringComparison.Ordinal);
            start = start < 0 ? functionFullName.LastIndexOf(' ') + 1 : start + 2;
            int open = functionFullName.IndexOf('(', start);
            int close = functionFullName.LastIndexOf(')');
            string methodName = open < 0 ? functionFullName.Substring(start) : functionFullName.Substring(start, open - start);
            string prefix = InvokeRpcPrefix + methodName;
            string exactName = prefix;
            if (open >= 0 && close > open + 1)
            {
                foreach (string parameter in SplitParameters(functionFullName.Substring(open + 1, close - open - 1)))
                {
                    exactName += "__" + ShortTypeName(parameter);
                }
            }

            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = behaviourType; type != null && type != typeof(NetworkBehaviour); type = type.BaseType)
            {
                MethodInfo exact = type.GetMethod(exactName, flags);
                if (exact != null)
                {
                    return exact;
                }
                MethodInfo candidate = null;
                int count = 0;
                foreach (MethodInfo method in type.GetMethods(flags))
                {
                    if (method.Name == prefix || method.Name.StartsWith(prefix + "__", StringComparison.Ordinal))
                    {
                        candidate = method;
                        count++;
                    }
                }
                if (count == 1)
                {
                    return candidate;
                }
            }
            return null;
        }

        private static List<string> SplitParameters(string parameters)
        {
            List<string> result = new List<string>();
            int depth = 0;
            int start = 0;
            for (int i = 0; i < parameters.Length; i++)
            {
                char c = parameters[i];
                if (c == '<')
                {
                    depth++;
                }
                else if (c == '>')
                {
                    depth--;
                }
                else if (c == ',' && depth == 0)
                {
                    result.Add(parameters.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            result.Add(parameters.Substring(start).Trim());
            return result;
        }

        private static string ShortTypeName(string fullName)
        {
            int generic = fullName.IndexOfAny(new[] { '<', '`' });
            string name = generic >= 0 ? fullName.Substring(0, generic) : fullName;
            int separator = name.LastIndexOfAny(new[] { '.', '/', '+' });
            return separator >= 0 ? name.Substring(separator + 1) : name;
        }
    }
}
