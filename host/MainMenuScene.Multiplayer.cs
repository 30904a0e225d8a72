using System.Collections.Generic;
using TerraScape.Gameplay;
using TerraScape.Save;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The main menu's multiplayer panel: its host tab (map presets, game settings, a saved game to load, the Steam lobby) and its join tab (the lobby list).</summary>
    public static partial class MainMenuScene
    {
        /// <summary>The multiplayer panel and its tabs, set on the main menu before it wakes; the "Multiplayer" button opens it.</summary>
        private static void BuildMultiplayer(GameObject canvas, MainMenu mainMenu, GameObject menu, SaveLoadManager saveLoadManager)
        {
            // the player prefab's data as the asset holds it: Unity stores its strings empty, never null
            TerraScape.Networking.NetworkPlayer player = TerraScape.Networking.NetworkManager._networkManager.playerPrefab.GetComponent<TerraScape.Networking.NetworkPlayer>();
            TerraScape.Networking.NetworkPlayer.NetworkPlayerData playerData = player.playerData;
            playerData.playerId = playerData.playerId ?? string.Empty;
            playerData.playerName = playerData.playerName ?? string.Empty;
            playerData.playerTitleID = playerData.playerTitleID ?? string.Empty;
            player.playerData = playerData;
            GameObject panelObject = new GameObject("MultiplayerPanel", typeof(RectTransform));
            panelObject.transform.SetParent(canvas.transform);
            panelObject.SetActive(false);
            TabPanel multiplayerPanel = panelObject.AddComponent<TabPanel>();
            RectTransform content = Child<Image>(panelObject, "content").rectTransform;
            Set(multiplayerPanel, "content", content);
            MultiplayerHostPanel hostPanel = HostPanel(content.gameObject, saveLoadManager);
            MultiplayerJoinPanel joinPanel = JoinPanel(content.gameObject);
            Set(mainMenu, "multiplayerPanel", multiplayerPanel);
            Set(mainMenu, "multiplayerHostPanel", hostPanel);
            Set(mainMenu, "multiplayerJoinPanel", joinPanel);
            Button host = Child<Button>(content.gameObject, "Host Game");
            host.onClick.AddListener(() =>
            {
                joinPanel.SetContentActive(false);
                hostPanel.RefeshSteamComponents();
                hostPanel.SetContentActiveAndSelectFirstEntry(true);
            });
            Button join = Child<Button>(content.gameObject, "Join Game");
            join.onClick.AddListener(() =>
            {
                hostPanel.SetContentActive(false);
                joinPanel.RefeshSteamComponents();
                joinPanel.SetContentActive(true);
            });
            // the host and join tabs side by side above their content; the panel takes the gamepad's selection on the first, the Back key closes it
            host.transform.localPosition = new Vector3(-100f, 300f, 0f);
            join.transform.localPosition = new Vector3(100f, 300f, 0f);
            Set(multiplayerPanel, "registerAsActive", true);
            FirstSelected(multiplayerPanel, host.gameObject);
            Set(multiplayerPanel, "backActionType", BackActionType.SetContentInactive);
            // each tab, open, and the host's lobby are the panel on top: the gamepad selects in it, and Back leaves its lobby as its Leave Lobby does and closes the panel
            foreach (Panel tab in new[] { hostPanel, Get<Panel>(hostPanel, "lobbyPanel") })
            {
                GameScene.BackEvent(tab, () =>
                {
                    hostPanel.SelectCancel();
                    multiplayerPanel.ActivateContent(false);
                });
            }
            GameScene.BackEvent(joinPanel, () =>
            {
                joinPanel.SelectCancel();
                joinPanel.ActivateContent(false);
                multiplayerPanel.ActivateContent(false);
            });
            panelObject.SetActive(true);
            Child<Button>(menu, "Multiplayer").onClick.AddListener(() => multiplayerPanel.SetContentActive(true));
        }

        private static MultiplayerHostPanel HostPanel(GameObject parent, SaveLoadManager saveLoadManager)
        {
            GameObject panelObject = new GameObject("MultiplayerHostPanel", typeof(RectTransform));
            panelObject.transform.SetParent(parent.transform);
            panelObject.SetActive(false);
            MultiplayerHostPanel panel = panelObject.AddComponent<MultiplayerHostPanel>();
            RectTransform content = Child<Image>(panelObject, "content").rectTransform;
            Set(panel, "content", content);
            MapPresetPanel presets = PresetRows(content.gameObject, "MultiplayerMapPresetPanel");
            presets.gameObject.AddComponent<CanvasGroup>();
            // the presets are the tab's own controls, not a panel registered on its own: a dialog over the tab blocks their navigation with the tab's
            Set(presets, "isSubPanel", false);
            Set(panel, "presetPanel", presets);
            MultiplayerStartPane startPane = Child<MultiplayerStartPane>(content.gameObject, "MultiplayerStartPane");
            Set(panel, "multiplayerStartPane", startPane);
            Set(panel, "saveLoadManager", saveLoadManager);
            Button load = Child<Button>(content.gameObject, "Load Game");
            SceneGlue.Label(load.gameObject, "ui_load");
            PersistentCall.Add(load, Get<LoadPanel>(saveLoadManager, "loadPanel"), nameof(LoadPanel.ShowForMultiplayer));
            Set(panel, "hostPanel", Child<Panel>(content.gameObject, "HostSettingsPanel"));
            // the lobby, hidden until a lobby is hosted: its players and its buttons, the panel on top with the gamepad on Start Game
            Panel lobbyPanel = Child<Panel>(content.gameObject, "HostLobbyPanel");
            RectTransform lobby = Child<Image>(lobbyPanel.gameObject, "content").rectTransform;
            Set(lobbyPanel, "content", lobby);
            Set(panel, "lobbyPanel", lobbyPanel);
            Set(panel, "lobbyManager", Child<LobbyManager>(lobby.gameObject, "LobbyManager"));
            Button startGame = Child<Button>(lobby.gameObject, "Start Game");
            PersistentCall.Add(startGame, panel, nameof(MultiplayerHostPanel.SelectStartGame));
            PersistentCall.Add(Child<Button>(lobby.gameObject, "Leave Lobby"), panel, nameof(MultiplayerHostPanel.SelectCancel));
            FirstSelected(lobbyPanel, startGame.gameObject);
            Set(lobbyPanel, "deactivateContentAtStart", true);
            Set(panel, "lobbyContent", new List<RectTransform> { lobby });
            Button hostOnline = Child<Button>(startPane.gameObject, "Host Online");
            Set(startPane, "hostOnlineButton", hostOnline);
            PersistentCall.Add(hostOnline, panel, nameof(MultiplayerHostPanel.SelectHostServerOnline));
            Button hostLan = Child<Button>(startPane.gameObject, "Host LAN");
            PersistentCall.Add(hostLan, panel, nameof(MultiplayerHostPanel.SelectHostServerLAN));
            // the host buttons until then
            Set(panel, "hostContent", new List<RectTransform> { (RectTransform)hostOnline.transform, (RectTransform)hostLan.transform });
            Set(panel, "deactivateContentAtStart", true);
            FirstSelected(panel, hostOnline.gameObject);
            panelObject.SetActive(true);
            // the game's settings and the host buttons one under the other at the right of the presets, the load, start and leave buttons at their right
            startPane.gameObject.AddComponent<VerticalLayoutGroup>().transform.localPosition = new Vector3(0f, 150f, 0f);
            Column(content, 300f, "Load Game");
            lobbyPanel.transform.localPosition = new Vector3(0f, -50f, 0f);
            Column(lobby, 300f, "Start Game", "Leave Lobby");
            return panel;
        }

        private static MultiplayerJoinPanel JoinPanel(GameObject parent)
        {
            GameObject panelObject = new GameObject("MultiplayerJoinPanel", typeof(RectTransform));
            panelObject.transform.SetParent(parent.transform);
            panelObject.SetActive(false);
            MultiplayerJoinPanel panel = panelObject.AddComponent<MultiplayerJoinPanel>();
            RectTransform content = Child<Image>(panelObject, "content").rectTransform;
            Set(panel, "content", content);
            // the joined lobby, hidden until a lobby is joined and once it is left: its map, its players, the button that leaves it
            Panel lobbyPanel = Child<Panel>(content.gameObject, "LobbyInteractionPanel");
            RectTransform lobby = Child<Image>(lobbyPanel.gameObject, "content").rectTransform;
            Set(lobbyPanel, "content", lobby);
            Set(lobbyPanel, "deactivateContentAtStart", true);
            Set(panel, "lobbyPanel", lobbyPanel.transform);
            Set(panel, "lobbyInteractionPanel", lobbyPanel);
            Set(panel, "multiplayerStartPane", Child<MultiplayerStartPane>(lobby.gameObject, "JoinStartPane"));
            Set(panel, "lobbyManager", Child<LobbyManager>(lobby.gameObject, "JoinLobbyManager"));
            LobbyList lobbyList = Child<LobbyList>(content.gameObject, "LobbyList");
            Set(panel, "lobbyList", lobbyList);
            GameObject entryPrefab = EngineLoop.CreatePrefab("LobbyEntry", typeof(RectTransform), typeof(LobbyEntry));
            LobbyEntry entry = entryPrefab.GetComponent<LobbyEntry>();
            Set(entry, "nameText", Child<TMPro.TextMeshProUGUI>(entryPrefab, "lobbyName"));
            Button joinButton = Child<Button>(entryPrefab, "Join");
            Set(entry, "joinButton", joinButton);
            PersistentCall.Add(joinButton, entry, nameof(LobbyEntry.OnJoinLobbyClicked));
            Set(lobbyList, "lobbyServerEntryPrefab", entry);
            PersistentCall.Add(Child<Button>(content.gameObject, "Join LAN"), panel, nameof(MultiplayerJoinPanel.SelectConnectLAN));
            Button refresh = Child<Button>(content.gameObject, "Refresh");
            PersistentCall.Add(refresh, lobbyList, nameof(LobbyList.OnSelectRefresh));
            PersistentCall.Add(Child<Button>(lobby.gameObject, "Leave Server"), panel, nameof(MultiplayerJoinPanel.LeaveServer));
            Set(panel, "deactivateContentAtStart", true);
            FirstSelected(panel, refresh.gameObject);
            panelObject.SetActive(true);
            return panel;
        }
    }
}
