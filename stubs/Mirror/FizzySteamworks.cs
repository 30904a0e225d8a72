// Stand-in for FizzySteamworks (Mirror transport over Steam networking): a Steam user's address is its Steam ID, which the stand-in
// maps to the loopback address and the port of the setting TERRASCAPE_STEAM_PORT (else 27015), where the hosting user listens;
// a connecting user names itself by its Steam ID first, so the server reports each client's address as its Steam ID.
using System;
using Steamworks;
using UnityEngine;

namespace Mirror.FizzySteam
{
    public class FizzySteamworks : Transport
    {
        private readonly LoopbackServer server = new LoopbackServer(true);
        private readonly LoopbackClient client = new LoopbackClient();

        private static int Port
        {
            get
            {
                string setting = Environment.GetEnvironmentVariable("TERRASCAPE_STEAM_PORT");
                return !string.IsNullOrEmpty(setting) && ushort.TryParse(setting.Trim(), out ushort port) ? port : 27015;
            }
        }

        public override void ClientConnect(string address)
        {
            if (!ulong.TryParse(address, out ulong hostId) || !new CSteamID(hostId).IsValid())
            {
                Debug.LogError($"Could not parse {address} as a Steam ID.");
                OnClientDisconnected?.Invoke();
                return;
            }
            client.Connect("127.0.0.1", Port, SteamUser.GetSteamID().m_SteamID.ToString());
        }

        public override void ClientSend(ArraySegment<byte> segment, int channelId = 0)
        {
            client.Send(segment, channelId);
        }

        public override void ClientDisconnect()
        {
            client.Disconnect();
        }

        public override void ServerStart()
        {
            server.Start(Port);
        }

        public override void ServerSend(int connectionId, ArraySegment<byte> segment, int channelId = 0)
        {
            server.Send(connectionId, segment, channelId);
        }

        public override void ServerDisconnect(int connectionId)
        {
            server.Disconnect(connectionId);
        }

        public override string ServerGetClientAddress(int connectionId)
        {
            return server.Address(connectionId);
        }

        public override void ServerStop()
        {
            server.Stop();
        }

        public override void ClientEarlyUpdate()
        {
            client.Poll(this);
        }

        public override void ServerEarlyUpdate()
        {
            server.Poll(this);
        }
    }
}
