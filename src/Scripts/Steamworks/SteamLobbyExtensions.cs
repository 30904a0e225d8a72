using Steamworks;
using System;
using TerraScape.Gameplay;
using UnityEngine;

namespace Terrascape.Steamworks
{
    /// <summary>
    /// Reads the state of a Steam lobby from the lobby data that SteamLobby writes.
    /// </summary>
    public static class SteamLobbyExtensions
    {
        /// <summary>
        /// A lobby hosted by TerraScape: it carries the host's address.
        /// </summary>
        public static bool IsValidTerrascapeLobby(this CSteamID lobbyId)
        {
            return lobbyId.IsValid() && !string.IsNullOrEmpty(SteamMatchmaking.GetLobbyData(lobbyId, SteamLobby.hostAdressKey));
        }

        public static bool IsJoinableTerrascapeLobby(this CSteamID lobbyId)
        {
            return lobbyId.IsValidTerrascapeLobby()
                && lobbyId.HasSameGameVersion()
                && !lobbyId.IsFullTerrascapeLobby()
                && !lobbyId.IsRunningTerrascapeLobby()
                && (!lobbyId.IsWaitingerrascapeLobby() || lobbyId.IsWaitingerrascapeLobbyForUser());
        }

        public static bool HasSameGameVersion(this CSteamID lobbyId)
        {
            return SteamMatchmaking.GetLobbyData(lobbyId, SteamLobby.versionKey) == Application.version;
        }

        public static bool IsFullTerrascapeLobby(this CSteamID lobbyId)
        {
            return SteamMatchmaking.GetNumLobbyMembers(lobbyId) >= TerraScape.Networking.NetworkManager._networkManager.maxConnections;
        }

        /// <summary>
        /// The game of the lobby has started and takes no one in.
        /// </summary>
        public static bool IsRunningTerrascapeLobby(this CSteamID lobbyId)
        {
            return SteamMatchmaking.GetLobbyData(lobbyId, SteamLobby.gameStatusKey) == SteamLobby.gameStatusRunning;
        }

        /// <summary>
        /// The lobby takes only certain users: those who dropped out of its running game, or the players of the loaded game.
        /// </summary>
        public static bool IsWaitingerrascapeLobby(this CSteamID lobbyId)
        {
            string gameStatus = SteamMatchmaking.GetLobbyData(lobbyId, SteamLobby.gameStatusKey);
            return gameStatus == SteamLobby.gameStatusWaitingAfterDisconnect || gameStatus == SteamLobby.gameStatusLoadedMPLobby;
        }

        /// <summary>
        /// The lobby waits for the local user.
        /// </summary>
        public static bool IsWaitingerrascapeLobbyForUser(this CSteamID lobbyId)
        {
            string gameStatus = SteamMatchmaking.GetLobbyData(lobbyId, SteamLobby.gameStatusKey);
            string userIds;
            if (gameStatus == SteamLobby.gameStatusWaitingAfterDisconnect)
            {
                userIds = SteamMatchmaking.GetLobbyData(lobbyId, SteamLobby.disconnectedUsersKey);
            }
            else if (gameStatus == SteamLobby.gameStatusLoadedMPLobby)
            {
                userIds = SteamMatchmaking.GetLobbyData(lobbyId, SteamLobby.multiplayerUsersKey);
            }
            else
            {
                return false;
            }

            string userId = SteamUser.GetSteamID().m_SteamID.ToString();
            return Array.IndexOf(userIds.Split(' '), userId) >= 0;
        }

        public static GameMode GetMultiplayerGameMode(this CSteamID lobbyId)
        {
            string gameMode = SteamMatchmaking.GetLobbyData(lobbyId, SteamLobby.gameModeKey);
            return Enum.TryParse(gameMode, out GameMode mode) ? mode : GameMode.MultiplayerVS;
        }
    }
}
