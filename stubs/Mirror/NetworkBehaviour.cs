// Stand-in for Mirror's NetworkBehaviour (Mirror networking): the base of networked components; state comes from the NetworkIdentity, Commands and ClientRpcs go out as messages, SyncVar setters mark dirty and run hooks on the host; the [SyncVar] fields go to remote clients with the spawn and after each change.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        private NetworkIdentity identity;
        private ulong syncVarHookGuard;

        public NetworkIdentity netIdentity
        {
            get
            {
                if (ReferenceEquals(identity, null))
                {
                    NetworkIdentity found = GetComponent<NetworkIdentity>();
                    if (found == null)
                    {
                        found = GetComponentInParent<NetworkIdentity>();
                    }
                    identity = found == null ? null : found;
                }
                return identity;
            }
        }

        public bool isServer { get { NetworkIdentity id = netIdentity; return !ReferenceEquals(id, null) && id.isServer; } }
        public bool isClient { get { NetworkIdentity id = netIdentity; return !ReferenceEquals(id, null) && id.isClient; } }
        public bool isLocalPlayer { get { NetworkIdentity id = netIdentity; return !ReferenceEquals(id, null) && id.isLocalPlayer; } }
        public bool isServerOnly { get { return isServer && !isClient; } }
        public bool isClientOnly { get { return isClient && !isServer; } }
        public bool isOwned { get { NetworkIdentity id = netIdentity; return !ReferenceEquals(id, null) && id.isOwned; } }
        public uint netId { get { NetworkIdentity id = netIdentity; return !ReferenceEquals(id, null) ? id.netId : 0; } }
        public NetworkConnection connectionToServer { get { NetworkIdentity id = netIdentity; return !ReferenceEquals(id, null) ? id.connectionToServer : null; } }
        public NetworkConnectionToClient connectionToClient { get { NetworkIdentity id = netIdentity; return !ReferenceEquals(id, null) ? id.connectionToClient : null; } }

        public byte ComponentIndex
        {
            get
            {
                NetworkIdentity id = netIdentity;
                int index = !ReferenceEquals(id, null) ? Array.IndexOf(id.NetworkBehaviours, this) : -1;
                return index < 0 ? (byte)0 : (byte)index;
            }
        }

        public ulong syncVarDirtyBits { get; private set; }

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStopLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }

        public void SetSyncVarDirtyBit(ulong dirtyBit)
        {
            syncVarDirtyBits |= dirtyBit;
        }

        private static readonly Dictionary<Type, FieldInfo[]> syncVarFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly MethodInfo writeMethod = typeof(NetworkWriter).GetMethod(nameof(NetworkWriter.Write));
        private static readonly MethodInfo readMethod = typeof(NetworkReader).GetMethod(nameof(NetworkReader.Read));

        /// <summary>The [SyncVar] fields of the behaviour's class and its bases, in an order that every process of the game shares.</summary>
        internal static FieldInfo[] SyncVarFields(Type type)
        {
            FieldInfo[] fields;
            if (!syncVarFields.TryGetValue(type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                List<Type> chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                foreach (Type t in chain)
                {
                    List<FieldInfo> own = new List<FieldInfo>();
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsDefined(typeof(SyncVarAttribute), true))
                        {
                            own.Add(field);
                        }
                    }
                    own.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
                    list.AddRange(own);
                }
                fields = list.ToArray();
                syncVarFields[type] = fields;
            }
            return fields;
        }

        internal bool HasSyncVars
        {
            get { return SyncVarFields(GetType()).Length > 0; }
        }

        internal void ClearAllDirtyBits()
        {
            syncVarDirtyBits = 0;
        }

        internal void SerializeSyncVars(NetworkWriter writer)
        {
            foreach (FieldInfo field in SyncVarFields(GetType()))
            {
                writeMethod.MakeGenericMethod(field.FieldType).Invoke(writer, new[] { field.GetValue(this) });
            }
        }

        /// <summary>Sets the fields from the server's values and runs the hook of each one that changed, as on a client.</summary>
        internal void DeserializeSyncVars(NetworkReader reader)
        {
            foreach (FieldInfo field in SyncVarFields(GetType()))
            {
                object value = readMethod.MakeGenericMethod(field.FieldType).Invoke(reader, null);
                object old = field.GetValue(this);
                field.SetValue(this, value);
                string hook = field.GetCustomAttribute<SyncVarAttribute>(true).hook;
                if (!string.IsNullOrEmpty(hook) && !Equals(old, value))
                {
                    MethodInfo method = null;
                    for (Type t = GetType(); t != null && method == null; t = t.BaseType)
                    {
                        method = t.GetMethod(hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { field.FieldType, field.FieldType }, null);
                    }
                    if (method != null)
                    {
                        try
                        {
                            method.Invoke(this, new[] { old, value });
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException ?? e);
                        }
                    }
                }
            }
        }

        public void GeneratedSyncVarSetter<T>(T value, ref T field, ulong dirtyBit, Action<T, T> OnChanged)
        {
            if (EqualityComparer<T>.Default.Equals(value, field))
            {
                return;
            }
            T oldValue = field;
            field = value;
            SetSyncVarDirtyBit(dirtyBit);
            if (OnChanged != null && NetworkServer.activeHost && (syncVarHookGuard & dirtyBit) == 0)
            {
                syncVarHookGuard |= dirtyBit;
                try
                {
                    OnChanged(oldValue, value);
                }
                finally
                {
                    syncVarHookGuard &= ~dirtyBit;
                }
            }
        }

        protected void SendCommandInternal(string functionFullName, NetworkWriter writer, int channelId, bool requiresAuthority = true)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError($"Command {functionFullName} called on {name} without an active client.");
                return;
            }
            if (!NetworkClient.ready)
            {
                Debug.LogWarning($"Command {functionFullName} called on {name} while NetworkClient is not ready.\nThis may be ignored if client intentionally set NotReady.");
                return;
            }
            if (requiresAuthority && !isLocalPlayer && !isOwned)
            {
                Debug.LogWarning($"Command {functionFullName} called on {name} without authority.");
                return;
            }
            if (NetworkClient.connection == null)
            {
                Debug.LogError("Send command attempted with no client running.");
                return;
            }
            ushort functionHash;
            if (!RemoteProcedureCalls.Resolve(GetType(), functionFullName, RemoteCallType.Command, requiresAuthority, out functionHash))
            {
                return;
            }
            CommandMessage message = new CommandMessage
            {
                netId = netId,
                componentIndex = ComponentIndex,
                functionHash = functionHash,
                payload = writer.ToArraySegment()
            };
            NetworkClient.connection.Send(message, channelId);
        }

        protected void SendRPCInternal(string functionFullName, NetworkWriter writer, int channelId, bool includeOwner)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError($"RPC Function {functionFullName} called without an active server.");
                return;
            }
            if (!isServer)
            {
                Debug.LogWarning($"ClientRpc {functionFullName} called on un-spawned object: {name}");
                return;
            }
            ushort functionHash;
            if (!RemoteProcedureCalls.Resolve(GetType(), functionFullName, RemoteCallType.ClientRpc, false, out functionHash))
            {
                return;
            }
            RpcMessage message = new RpcMessage
            {
                netId = netId,
                componentIndex = ComponentIndex,
                functionHash = functionHash,
                payload = writer.ToArraySegment()
            };
            NetworkConnectionToClient owner = connectionToClient;
            foreach (NetworkConnectionToClient conn in new List<NetworkConnectionToClient>(NetworkServer.connections.Values))
            {
                if (conn.isReady && (includeOwner || !ReferenceEquals(conn, owner)))
                {
                    conn.Send(message, channelId);
                }
            }
        }

        protected void SendTargetRPCInternal(NetworkConnection conn, string functionFullName, NetworkWriter writer, int channelId)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError($"TargetRPC {functionFullName} was called on {name} when server not active.");
                return;
            }
            if (!isServer)
            {
                Debug.LogWarning($"TargetRpc {functionFullName} called on {name} but that object has not been spawned or has been unspawned.");
                return;
            }
            NetworkConnectionToClient target = conn as NetworkConnectionToClient;
            if (target == null)
            {
                target = conn is LocalConnectionToServer local ? local.connectionToClient : connectionToClient;
            }
            if (target == null)
            {
                Debug.LogError($"TargetRPC {functionFullName} can't be sent because it was given a null connection.");
                return;
            }
            ushort functionHash;
            if (!RemoteProcedureCalls.Resolve(GetType(), functionFullName, RemoteCallType.ClientRpc, false, out functionHash))
            {
                return;
            }
            target.Send(new RpcMessage
            {
                netId = netId,
                componentIndex = ComponentIndex,
                functionHash = functionHash,
                payload = writer.ToArraySegment()
            }, channelId);
        }
    }
}
