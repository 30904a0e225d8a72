/*
 * Keeps the in-lobby player list and the lobby header in step with networking and Steam.
 * Initialize subscribes to NetworkManager's player-data and player-stopped events and, under
 * Steam, to current-lobby updates, and Uninit removes these subscriptions. Entries are keyed by
 * playerId: live data updates or creates an entry, and saved players can first appear as dummy
 * entries. When a player stops, an entry that began as a dummy goes back to dummy state, and any
 * other entry is destroyed. The header shows the Steam lobby name and mode, or a fixed LAN label
 * with the mode.
 */
using System;
using System.Collections.Generic;
using TerraScape.Networking;
using UnityEngine;
using Terrascape.Steamworks;
using Steamworks;
using TerraScape.Loca;
using Mirror;
using TMPro;
using UnityEngine.UI;
using NetworkManager = TerraScape.Networking.NetworkManager;

namespace TerraScape.UI
{
    public class LobbyManager : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI lobbyName;
        [SerializeField] LobbyPlayerEntry lobbyPlayerEntryPrefab;
        [SerializeField] RectTransform lobbyPlayerListContent;

        [SerializeField] public GameObject mpModeVS;
        [SerializeField] public GameObject mpModeCoop;

        /// <summary>
        /// One entry per playerId: every creation path first searches this list by id.
        /// </summary>
        List<LobbyPlayerEntry> connectedPlayerEntries = new List<LobbyPlayerEntry>();

        /// <summary>
        /// Each handler is removed before it is added, so calling Initialize again does not
        /// register it twice and run it twice per event.
        /// </summary>
        public void Initialize()
        {
            NetworkManager._networkManager.onClientPlayerDataChanged -= CreateOrUpdatePlayer;
            NetworkManager._networkManager.onClientPlayerDataChanged += CreateOrUpdatePlayer;

            NetworkManager._networkManager.onPlayerStopped -= RemovePlayerEntry;
            NetworkManager._networkManager.onPlayerStopped += RemovePlayerEntry;

            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                SteamLobby.onCurrentLobbyDataUpdated -= UpdateLobbyData;
                SteamLobby.onCurrentLobbyDataUpdated += UpdateLobbyData;
            }
        }

        public void Uninit()
        {
            NetworkManager._networkManager.onClientPlayerDataChanged -= CreateOrUpdatePlayer;
            NetworkManager._networkManager.onPlayerStopped -= RemovePlayerEntry;

            SteamLobby.onCurrentLobbyDataUpdated -= UpdateLobbyData;
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// Returns early on an empty id or when no content rect is assigned. Otherwise the first
        /// entry with a matching id, dummy or live, gets the new data, and only an unknown id
        /// creates a new entry.
        /// </summary>
        public void CreateOrUpdatePlayer(NetworkPlayer.NetworkPlayerData playerData)
        {
            if (string.IsNullOrEmpty(playerData.playerId) || lobbyPlayerListContent == null) return;

            //Existing connection? Update player
            for (int i = 0; i < connectedPlayerEntries.Count; i++)
            {
                if (connectedPlayerEntries[i] != null)
                {
                    if (playerData.playerId.Equals(connectedPlayerEntries[i].playerId))
                    {
                        // activeHost tells whether this machine runs as host, not whether the
                        // listed player is the host; isSelf is false until a local player exists.
                        bool isHost = NetworkClient.activeHost;
                        bool isSelf = NetworkManager._networkManager.localPlayer != null ? playerData.playerId == NetworkManager._networkManager.localPlayer.GetPlayerId() : false;

                        connectedPlayerEntries[i].SetData(playerData, isHost, isSelf, KickPlayer);

                        return;
                    }
                }
            }

            //New connection? Create entry
            CreatePlayer(playerData);
        }

        /// <summary>
        /// Computes the same host and self flags as the update path, so new and existing entries
        /// show identical controls, with KickPlayer as the kick callback.
        /// </summary>
        void CreatePlayer(NetworkPlayer.NetworkPlayerData playerData)
        {
            bool isHost = NetworkClient.activeHost;
            bool isSelf = NetworkManager._networkManager.localPlayer != null ? playerData.playerId == NetworkManager._networkManager.localPlayer.GetPlayerId() : false;

            LobbyPlayerEntry playerEntry = Instantiate(lobbyPlayerEntryPrefab, lobbyPlayerListContent);
            playerEntry.SetData(playerData, isHost, isSelf, KickPlayer);

            connectedPlayerEntries.Add(playerEntry);
        }

        /// <summary>
        /// Need to call at least once per system using the this script!
        /// Call for eg when loading save, to create dummy players until they join again
        /// </summary>
        /// <param name="basicPlayerData"></param>
        public void TryCreateDummyPlayer(BasicPlayerData basicPlayerData)
        {
            TryCreateDummyPlayer(basicPlayerData.id, basicPlayerData.name);
        }

        /// <summary>
        /// Need to call at least once per system using the this script!
        /// Call for eg when loading save, to create dummy players until they join again
        /// </summary>
        /// <param name="playerId"></param>
        /// <param name="playerName"></param>
        public void TryCreateDummyPlayer(string playerId, string playerName)
        {
            if (string.IsNullOrEmpty(playerId) || lobbyPlayerListContent == null) return;

            //Existing player? Return
            for (int i = 0; i < connectedPlayerEntries.Count; i++)
            {
                if (connectedPlayerEntries[i] != null)
                {
                    if (playerId.Equals(connectedPlayerEntries[i].playerId))
                    {
                        return;
                    }
                }
            }

            //New player? Create dummy
            CreateDummyPlayer(playerId, playerName);
        }

        void CreateDummyPlayer(string playerId, string steamName)
        {
            LobbyPlayerEntry playerEntry = Instantiate(lobbyPlayerEntryPrefab, lobbyPlayerListContent);
            playerEntry.SetDummyData(playerId, steamName);

            connectedPlayerEntries.Add(playerEntry);
        }

        /// <summary>
        /// Only forwards to NetworkManager; the entry list is not changed here.
        /// </summary>
        public void KickPlayer(string playerId)
        {
            NetworkManager._networkManager.RemovePlayerById(playerId);
        }

        /// <summary>
        /// A null player is ignored. While hostPlayer is set, the entry whose id matches the host's
        /// is kept, and with no hostPlayer every stopped player is removed.
        /// </summary>
        public void RemovePlayerEntry(NetworkPlayer player)
        {
            //Only if all players stopped, the host player is null
            if (player != null)
            {
                if (NetworkManager._networkManager.hostPlayer != null && player.GetPlayerId() == NetworkManager._networkManager.hostPlayer.GetPlayerId())
                {
                    return;
                }

                RemovePlayerCompletelyOrToDummy(player.playerData.playerId);
            }
        }

        /// <summary>
        /// The first entry with the id wins. Entries created as dummies return to dummy state so
        /// saved players stay listed, other entries are destroyed, and an unknown id does nothing.
        /// </summary>
        public void RemovePlayerCompletelyOrToDummy(string playerId)
        {
            if (string.IsNullOrEmpty(playerId)) return;

            LobbyPlayerEntry player = null;
            foreach (var npd in connectedPlayerEntries)
            {
                if (playerId.Equals(npd.playerId))
                {
                    player = npd;
                    break;
                }
            }

            // The list is changed only after the loop has ended, because removing from a List
            // during foreach throws.
            if (player != null)
            {
                if (player.hasBeenCreatedAsDummy)
                {
                    player.SetToDummy();
                }
                else
                {
                    Destroy(player.gameObject);
                    connectedPlayerEntries.Remove(player);
                }
            }
        }

        /// <summary>
        /// Destroys and unlists the matching entry whether or not it began as a dummy.
        /// </summary>
        void RemovePlayer(string playerId)
        {
            if (string.IsNullOrEmpty(playerId)) return;

            LobbyPlayerEntry player = null;
            foreach (var npd in connectedPlayerEntries)
            {
                if (playerId.Equals(npd.playerId))
                {
                    player = npd;
                    break;
                }
            }

            if (player != null)
            {
                Destroy(player.gameObject);
                connectedPlayerEntries.Remove(player);
            }
        }

        /// <summary>
        /// Turns the matching entry into a dummy without removing it, even if it was never created
        /// as one.
        /// </summary>
        void RemovePlayerToDummy(string playerId)
        {
            if (string.IsNullOrEmpty(playerId)) return;

            LobbyPlayerEntry player = null;
            foreach (var npd in connectedPlayerEntries)
            {
                if (playerId.Equals(npd.playerId))
                {
                    player = npd;
                    break;
                }
            }

            if (player != null)
            {
                player.SetToDummy();
            }
        }

        /// <summary>
        /// Dummy entries are destroyed as well; the list is cleared after the loop instead of being
        /// edited inside it.
        /// </summary>
        public void RemoveAllPlayers()
        {
            foreach (var np in connectedPlayerEntries)
            {
                Destroy(np.gameObject);
            }
            connectedPlayerEntries.Clear();
        }

        public void UpdateLobbyName(string lobbyName)
        {
            this.lobbyName.text = lobbyName;
        }

        /// <summary>
        /// The header always gets the literal "LAN Lobby". Each mode indicator is shown only for
        /// its own mode, so any other mode hides both, and an unassigned indicator is skipped.
        /// </summary>
        public void UpdateData(Gameplay.GameMode gameMode)
        {
            string localization = "LAN Lobby";
            lobbyName.text = localization;

            if (mpModeVS != null)
            {
                mpModeVS.SetActive(gameMode == Gameplay.GameMode.MultiplayerVS);
            }
            if (mpModeCoop != null)
            {
                mpModeCoop.SetActive(gameMode == Gameplay.GameMode.MultiplayerCoop);
            }
        }

        /// <summary>
        /// An invalid id leaves the header as it was. The name comes from the lobby's "LobbyName"
        /// metadata, and the mode indicators follow the same rule as the LAN path.
        /// </summary>
        public void UpdateLobbyData(CSteamID lobbyId)
        {
            if (lobbyId.IsValid())
            {
                string lobbyName = SteamMatchmaking.GetLobbyData(lobbyId, "LobbyName");
                this.lobbyName.text = lobbyName;

                Gameplay.GameMode mode = lobbyId.GetMultiplayerGameMode();
                if (mpModeVS != null)
                {
                    mpModeVS.SetActive(mode == Gameplay.GameMode.MultiplayerVS);
                }
                if (mpModeCoop != null)
                {
                    mpModeCoop.SetActive(mode == Gameplay.GameMode.MultiplayerCoop);
                }
            }
        }
    }
}
