/*
 * Runs the lifecycle of a networked player object under Mirror, which runs on both server and
 * clients. When the local player starts, it registers itself with the shared NetworkManager
 * singleton, fills playerData from stored prefs, Steam and meta-progression, and, on the host,
 * publishes the unlocked-objective list through a synced field. Start and stop callbacks log, fire
 * events and register or remove the player in the manager. On the server a once-per-second timer
 * calls UpdateData.
 */
using Mirror;
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Objectives;
using Terrascape.Steamworks;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TerraScape.Networking
{
    public partial class NetworkPlayer : NetworkBehaviour
    {
        /// <summary>
        /// Synced to clients and watched by HostMetaUnlockIDsChangedHook. The shown code fills it
        /// only on the host, in OnStartLocalPlayer, by assigning a whole new list.
        /// </summary>
        [SyncVar(hook = nameof(HostMetaUnlockIDsChangedHook))]
        public List<ObjectiveData>                hostMetaUnlockedObjectives = new List<ObjectiveData>();

        [SerializeField] private List<BuildingStack>        currentSelectableBuildings = new List<BuildingStack>();
        [SerializeField] private List<CardStack>            currentSelectableExtraCards = new List<CardStack>();
        [SerializeField] private List<DeckType>             currentSelectableDecks = new List<DeckType>();
        [SerializeField] private List<CardStack>            currentSelectableExtraCardStacks = new List<CardStack>();

        [SerializeField]
        private List<DeckLevel> deckLevels = new List<DeckLevel>();
        [SerializeField]
        private List<DeckType> guaranteedDecks = new List<DeckType>();
        [SerializeField]
        private List<DeckType> unlockedDecks = new List<DeckType>();
        [SerializeField]
        private List<BuildingType> newlyUnlockedBuildings = new List<BuildingType>();
        [SerializeField]
        private List<DeckType> newlyUnlockedDecks = new List<DeckType>();
        [SerializeField]
        private List<BuildingType> allUnlockedBuildings = new List<BuildingType>();
        private List<BuildingType> unlockedBuildingsByMB = new List<BuildingType>();
        [SerializeField]
        private List<BuildingType> allPlacedBuildings = new List<BuildingType>();
        [SerializeField]
        private List<MergedBuildingType> additionalUnlockedMergedBuildings = new List<MergedBuildingType>();
        [SerializeField]
        private List<NotificationEntryData> notificationEntryDatas = new List<NotificationEntryData>();
        [SerializeField]
        private List<Deterministics> deckDeterministics = new List<Deterministics>();
        [SerializeField]
        private List<Deterministics> deckBudgetDeterministics = new List<Deterministics>();
        [SerializeField]
        private List<Deterministics> buildingDeterministics = new List<Deterministics>();
        [SerializeField]
        private List<Deterministics> extraCategoryDeterministics = new List<Deterministics>();
        [SerializeField]
        private List<Deterministics> extraDeterministics = new List<Deterministics>();
        [SerializeField]
        private string pteranodon = "";
        [SerializeField]
        private List<ObjectiveData> objectives = new List<ObjectiveData>();
        [SerializeField]
        private bool dontDestroyOnLoad = true;

        #region Client Calls
        /// <summary>
        /// Forwards the reconnecting player's Steam name to OnSetClientPlayerReconnecting.
        /// </summary>
        public void UserCode_SetClientPlayerReconnecting__String(string steamName)
        {
            OnSetClientPlayerReconnecting(steamName);
        }
        #endregion
        #region Client Methods
        public override void OnStartClient()
        {
            Debug.LogFormat("NETWORK PLAYER: OnStartClient [displayName = {0}, playerId = {1}]", playerData.displayName, playerData.playerId);
            base.OnStartClient();
            // Fires after base setup so listeners receive a fully started player.
            onClientStarted?.Invoke(this);
        }

        public override void OnStartLocalPlayer()
        {
            // Registered before any branch, so the manager knows the local player even when Steam
            // is not available.
            NetworkManager._networkManager.localPlayer = this;

            // Only the client running inside the host process becomes hostPlayer.
            if (NetworkClient.activeHost)
            {
                NetworkManager._networkManager.hostPlayer = this;
            }

            string myname = GetPlayerNameFromPlayerPrefs();
            // Stays 0 when Steam is not initialized or this is not a Steam project.
            ulong mySteamID = 0;
            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                mySteamID = Steamworks.SteamUser.GetSteamID().m_SteamID;
                // A name saved in PlayerPrefs takes precedence over the Steam persona name. The
                // Steam name is used only when no saved name exists.
                if (string.IsNullOrEmpty(myname))
                {
                    var steamname = Steamworks.SteamFriends.GetPersonaName();
                    // An empty name or the literal "[unknown]" is rejected and not saved, so a
                    // later start tries Steam again.
                    if (!string.IsNullOrEmpty(steamname) && !steamname.Equals("[unknown]"))
                    {
                        SetPlayerNameFromPlayerPrefs(steamname);
                        myname = steamname;
                    }
                }
            }

            playerData.playerName = myname;
            playerData.steamId = mySteamID;
            playerData.metaBannerData = MetaProgression.GetPlayerProfileData().BannerData;
            playerData.playerTitleID = MetaProgression.GetPlayerProfileData().GetCurrentTitle().LocaID;
            // Called once, after all four fields are set, so handlers see the complete data.
            OnPlayerDataChanged(playerData);

            Debug.LogFormat("NETWORK PLAYER: OnStartLocalPlayer [displayName = {0}, playerName = {1} playerId = {2}]", playerData.displayName, playerData.playerName, playerData.playerId);

            // The host's own completed Unlock objectives become the list every client receives.
            if (GetPlayerIsHost()) {
                NetworkhostMetaUnlockedObjectives = MetaProgression.GetCompletedObjectivesByType(ObjectiveType.Unlock);
                // Applied directly on the host as well as sent through the synced field.
                UpdateHostMetaUnlockIDs(hostMetaUnlockedObjectives);
            }

            // Base call and event come last, so listeners on the local player see a registered
            // player with its name and unlocks already set.
            base.OnStartLocalPlayer();
            onLocalPlayerStarted?.Invoke(this);
        }

        public override void OnStartServer()
        {
            Debug.LogFormat("NETWORK PLAYER: OnStartServer [displayName = {0}, playerId = {1}]", playerData.displayName, playerData.playerId);
            base.OnStartServer();
            // Schedules UpdateData every second, starting one second after the server starts.
            InvokeRepeating(nameof(UpdateData), 1f, 1f);
        }

        public override void OnStopServer()
        {
            Debug.LogFormat("NETWORK PLAYER: OnStopServer [displayName = {0}, playerId = {1}]", playerData.displayName, playerData.playerId);
            // Removes this player from the manager's list using its playerId, before base cleanup
            // runs.
            NetworkManager._networkManager.RemovePlayerById(playerData.playerId);
            base.OnStopServer();
        }

        public override void OnStopClient()
        {
            Debug.LogFormat("NETWORK PLAYER: OnStopClient [displayName = {0}, playerId = {1}]", playerData.playerName, playerData.playerId);
            onClientStopped?.Invoke(this);
            // The event fires before the manager is told, so listeners still see the player while
            // it is registered.
            NetworkManager._networkManager.OnClientStopped(this);
            base.OnStopClient();
        }
        #endregion
        /// <summary>
        /// Server-only, and called by the repeating timer set in OnStartServer. It returns at once
        /// when the server is no longer active.
        /// </summary>
        [ServerCallback]
        private void UpdateData()
        {
            if (!NetworkServer.active)
            {
                return;
            }
        }

    }
}
