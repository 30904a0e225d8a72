// Stand-in for Mirror's NetworkBehaviour (Mirror networking): the base of networked components; state comes from the NetworkIdentity, Commands and ClientRpcs go out as messages, SyncVar setters mark dirty and run hooks on the host.
using System;
using System.Collections.Generic;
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
