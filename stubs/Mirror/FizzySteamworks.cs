// Stand-in for FizzySteamworks (Mirror transport over Steam networking): a Steam user's address is its Steam ID, which the stand-in
// maps to the loopback address and the port of the setting TERRASCAPE_STEAM_PORT (else 27015), where the hosting user listens;
// a connecting user names itself by its Steam ID first, so the server reports each client's address as its Steam ID.
using Steamworks;
using UnityEngine;

namespace Mirror.FizzySteam
{
    public class FizzySteamworks : LoopbackTransport
    {
        public FizzySteamworks() : base(true)
        {
        }

        private protected override int ListenPort => PortSetting("TERRASCAPE_STEAM_PORT", 27015);

        public override void ClientConnect(string address)
        {
            if (!ulong.TryParse(address, out ulong hostId) || !new CSteamID(hostId).IsValid())
            {
                Debug.LogError($"Could not parse {address} as a Steam ID.");
                OnClientDisconnected?.Invoke();
                return;
            }
            // hostId only gets checked here; FizzySteamworks itself connects to that Steam user.
            client.Connect("127.0.0.1", ListenPort, SteamUser.GetSteamID().m_SteamID.ToString());
        }
    }
}
