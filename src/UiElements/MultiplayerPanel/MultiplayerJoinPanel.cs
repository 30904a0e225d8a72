/*
 * Drives the multiplayer join screen. Picking a Steam lobby in the lobby list, or entering a LAN
 * address through two chained dialogs, leads to OnJoined, which swaps the list for the lobby view
 * and shows a connecting status. Game settings arrive through UpdateGameData, which fills the
 * start pane, swaps the connecting status for map details, adds placeholder players and passes the
 * map fields to the caller's callback. Cancel restores the lobby list and stops networking; it is
 * reached from SelectCancel, or from PlayerRemoved when the local client-only player stops.
 * Initialize subscribes to the network manager's player-stopped event and OnDestroy unsubscribes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Networking;
using TerraScape.Settings;
using Terrascape.Steamworks;
using TerraScape.Utilities;
using DG.Tweening;
using System.Collections.Generic;
using Steamworks;

namespace TerraScape.UI
{
    public class MultiplayerJoinPanel : TabPanel
    {
        [SerializeField] private string joinLanNameHeadingLoca = "ui_multiplayer_join_lan";
        [SerializeField] private string joinLanNameTextLoca = "ui_multiplayer_name";
        [SerializeField] private string joinLanIpTextLoca = "ui_multiplayer_ip";
        [SerializeField] private string dialogPositiveLoca = "ui_okay";
        [SerializeField] private string dialogNegativeLoca = "ui_cancel";

        [Header("Steam Oflline")]
        [SerializeField] private List<GameObject> showWhenSteamOffline = new List<GameObject>();
        [SerializeField] private List<GameObject> hideWhenSteamOffline = new List<GameObject>();
        [SerializeField] private List<Button> disableWhenSteamOffline = new List<Button>();

        [SerializeField] private LobbyList lobbyList;
        [SerializeField] private RectTransform lobbyPanel;
        [SerializeField] private Panel lobbyInteractionPanel;
        [SerializeField] private LobbyManager lobbyManager;
        [SerializeField] private MultiplayerStartPane multiplayerStartPane;
        [SerializeField] private GameObject connectingStatusPanel;
        [SerializeField] private GameObject mapDetailsPanel;


        private Action<MapSize, MapShape, LandscapeType, string, Image> onUpdateGameData;

        public void Initialize(Action<MapSize, MapShape, LandscapeType, string, Image> onUpdateGameData)
        {
            // The lobby list calls JoinServerSteam with the id of the lobby that was picked.
            this.lobbyList.Initialize(JoinServerSteam);
            this.lobbyManager.Initialize();
            this.onUpdateGameData = onUpdateGameData;
            // Paired with the unsubscribe in OnDestroy, so the network manager does not keep
            // calling into a destroyed panel.
            NetworkManager._networkManager.onPlayerStopped += PlayerRemoved;
        }

        protected override void OnDestroy()
        {
            NetworkManager._networkManager.onPlayerStopped -= PlayerRemoved;
            this.lobbyManager.Uninit();
            base.OnDestroy();
        }


        public void RefeshSteamComponents()
        {
            // True when the Steam lobby is disabled, Steam is not initialized, or this is not a
            // Steam project. In that case the offline-only objects show, and the Steam objects and
            // buttons are hidden or disabled.
            var showSteam = SteamLobby.DisableSteamLobby || !SteamManager.Initialized || !SteamManager.IsSteamProject;
            foreach (var go in showWhenSteamOffline)
            {
                go.SetActive(showSteam);
            }
            foreach (var go in hideWhenSteamOffline)
            {
                go.SetActive(!showSteam);
            }

            foreach (var button in disableWhenSteamOffline)
            {
                button.interactable = !showSteam;
            }
            Helper.ForceRebuildLayout(lobbyList.ClientLobbyServerListContent);
        }

        /// <summary>
        /// The name is stored only on Positive, and only then does the address dialog open. An
        /// address that FormatUri rejects ends the flow with no join attempt and no message.
        /// </summary>
        public void SelectConnectLAN()
        {
            DialogPanel.Instance.ShowInputDialog(joinLanNameHeadingLoca, joinLanNameTextLoca,
                dialogNegativeLoca, dialogPositiveLoca,
                (option, name) =>
                {
                    if (option == DialogOption.Positive)
                    {
                        NetworkPlayer.SetPlayerNameFromPlayerPrefs(name);
                        DialogPanel.Instance.ShowInputDialog(joinLanNameHeadingLoca, joinLanIpTextLoca,
                            dialogNegativeLoca, dialogPositiveLoca,
                            (ipOption, uri) =>
                            {
                                if (ipOption == DialogOption.Positive)
                                {
                                    var formatUri = FormatUri(uri);
                                    if (formatUri != null)
                                    {
                                        JoinServerLAN(formatUri);
                                    }
                                }
                            },
                            true, "");
                    }
                },
                true, NetworkPlayer.GetPlayerNameFromPlayerPrefs());
        }

        private Uri FormatUri(string uri)
        {
            string addition = NetworkManager._networkManager.UriSheme;

            if (!string.IsNullOrEmpty(uri) && !string.IsNullOrWhiteSpace(uri))
            {
                if (uri.StartsWith("http://"))
                {
                    uri = uri.Replace("http://", addition);
                }
                else if (!uri.StartsWith(addition))
                {
                    uri = addition + uri;
                }

                uri = uri.Replace(",", ".");

                if (Uri.IsWellFormedUriString(uri, UriKind.Absolute))
                {
                    Uri link = null;

                    // The bool result is not checked. If creation fails, link stays null and null
                    // is returned.
                    Uri.TryCreate(uri, UriKind.Absolute, out link);
                    return link;
                }
            }

            return null;
        }

        private void JoinServerLAN(Uri uri)
        {
            Debug.LogFormat("JOIN SERVER LAN... {0}", uri);

            // The plain transport is selected before StartClient so that the client connects
            // without Steamworks. The lobby data starts with GameMode.Free.
            NetworkManager._networkManager.UseSteamworksTransport = false;
            NetworkManager._networkManager.StartClient(uri);

            lobbyManager.UpdateData(GameMode.Free);

            OnJoined();
        }

        public void JoinServerSteam(CSteamID lobbyId)
        {
            Debug.Log("JOIN SERVER STEAM...");

            // The transport flag is set even without Steam, but the lobby is joined only in an
            // initialized Steam project. The UI moves to the lobby view either way.
            NetworkManager._networkManager.UseSteamworksTransport = true;
            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                SteamLobby._steamLobby.JoinLobby(lobbyId);
            }
            OnJoined();
        }

        private void OnJoined()
        {
            // Both panels are optional. The connecting status is toggled only when both are
            // assigned.
            if (connectingStatusPanel != null && mapDetailsPanel != null)
            {
                connectingStatusPanel.SetActive(true);
                mapDetailsPanel.SetActive(false);
            }
            lobbyList.gameObject.SetActive(false);
            lobbyPanel.gameObject.SetActive(true);
            lobbyInteractionPanel.SetContentActive(true);
            RebuildLayout();
        }

        public void LeaveServer()
        {
            Debug.Log("LEAVE SERVER...");
            NetworkManager._networkManager.StopClient();
        }

        public void UpdateGameData(MapSize mapSize, MapShape mapShape, LandscapeType landshape, string seed, int customMultiplayerMapGoal,
            MultiplayerTargetScoreType targetScoreType, MultiplayerGameSpeedType gameSpeedType, GameMode mpGameMode, bool legendariesEnabled,
            List<BasicPlayerData> basicPlayerDatas)
        {
            // The start pane is initialized with every callback null before it is filled with the
            // received settings.
            this.multiplayerStartPane.Intitialize(null, null, null, null, null, null, null);
            this.multiplayerStartPane.UpdateGameData(mapSize, mapShape, landshape, seed, customMultiplayerMapGoal,
           targetScoreType, gameSpeedType, mpGameMode, legendariesEnabled);
            if (connectingStatusPanel != null && mapDetailsPanel != null)
            {
                connectingStatusPanel.SetActive(false);
                mapDetailsPanel.SetActive(true);
            }
            // A null player list skips placeholder creation. Otherwise each entry is passed to
            // TryCreateDummyPlayer.
            if(basicPlayerDatas != null)
            {
                for(int i = 0; i < basicPlayerDatas.Count; i++)
                {
                    lobbyManager.TryCreateDummyPlayer(basicPlayerDatas[i]);
                }
            }
            // Only the map size, shape, landscape and seed go to the caller. Goal, speed, mode and
            // legendaries stay in the start pane.
            onUpdateGameData?.Invoke(mapSize, mapShape, landshape, seed, multiplayerStartPane.mapPreviewImage);
            RebuildLayoutAtEndOfFrame();
        }

        public void PlayerRemoved(NetworkPlayer player)
        {
            Debug.LogFormat("PLAYER REMOVED");
            // Reacts only when the stopped player is this machine's own client-only player. Stops
            // of remote players, or of the host's own player, are ignored. After Cancel, the join
            // panel found through UiManager is shown again.
            if (player.isLocalPlayer && player.isClientOnly)
            {
                Cancel();
                if (UiManager.TryGetPanel<MultiplayerJoinPanel>(out var panel))
                {
                    panel.SetContentActive(true);
                }
            }
        }

        public void Cancel()
        {
            lobbyInteractionPanel.SetContentActive(false);
            ActivateContent(true);
            if (lobbyList != null)
            {
                lobbyList.gameObject.SetActive(true);
            }
            // The Steam lobby is left only in an initialized Steam project, while the network
            // manager is stopped unconditionally.
            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                SteamLobby._steamLobby.LeaveLobby();
            }
            NetworkManager._networkManager.Stop();
        }

        public void SelectCancel()
        {
            Cancel();
        }
    }
}
