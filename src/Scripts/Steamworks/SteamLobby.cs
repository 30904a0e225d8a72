/*
 * Manages Steam matchmaking lobbies for the game: it creates, joins, leaves, invites to and lists
 * lobbies, and stores lobby state as Steam key/value lobby data. Static fields hold the current
 * lobby id, name, game mode and user ids, which both the static setters and the instance methods
 * share. Hosting saves these values first and then calls the asynchronous CreateLobby;
 * OnLobbyCreated starts the Mirror host and writes the saved values into the new lobby. Joining
 * goes through JoinLobby, and then OnLobbyEntered reads the host address from the lobby data and
 * starts the client. Join requests arriving through Steam wait for the lobby's data before
 * joining. On the host, the status and disconnected-users keys track waiting for and ending
 * reconnects.
 */
using Mirror;
using Steamworks;
using System;
using System.Collections.Generic;
using TerraScape.Gameplay;
using UnityEngine;

namespace Terrascape.Steamworks
{
    /// <summary>
    /// 
    /// Docs:  https://partner.steamgames.com/doc/features/multiplayer/matchmaking
    /// Docs:  https://steamworks.github.io/matchmaking/
    /// 
    /// </summary>
    public class SteamLobby : MonoBehaviour
    {
        // Variables
        public static SteamLobby _steamLobby;
        /// <summary>
        /// Inspector flag exposed only through the static DisableSteamLobby; this class does not
        /// read it anywhere else.
        /// </summary>
        [SerializeField] bool disableSteamLobby = default;
        /// <summary>
        /// Lobby data keys. This class writes and reads lobby data under these exact strings, so
        /// changing a key's text stops it from matching lobbies that were written with the old
        /// text.
        /// </summary>
        public const string hostAdressKey = "HostAdress";
        public const string nameKey = "LobbyName";
        public const string gameModeKey = "MultiplayerGameMode";
        public const string versionKey = "GameVersion";
        public const string gameStatusKey = "GameStatus";
        /// <summary>
        /// Values stored under gameStatusKey. They are static fields rather than const, so
        /// comparisons against lobby data use whatever these fields hold at that moment.
        /// </summary>
        public static string gameStatusRunning = "GameRunning";
        public static string gameStatusWaitingAfterDisconnect = "GameWaitingAfterDisconnect";
        public const string disconnectedUsersKey = "DisconnectedUsers";
        public const string multiplayerUsersKey = "MPUsers";
        public static string gameStatusLoadedMPLobby = "LoadedMPLobby";
        /// <summary>
        /// Dereferences the instance stored in Awake; reading this before any SteamLobby has run
        /// Awake throws a NullReferenceException.
        /// </summary>
        public static bool DisableSteamLobby => _steamLobby.disableSteamLobby;
        static string defaultLobbyNameAppendix = "'s Lobby";
        /// <summary>
        /// Recomputed on every read: with Steam running, the persona name plus the appendix, so a
        /// persona "Player" gives "Player's Lobby"; without Steam, the plain "Lobby".
        /// </summary>
        public static string defaultLobbyName => SteamManager.Initialized && SteamManager.IsSteamProject ? $"{SteamFriends.GetPersonaName()}{defaultLobbyNameAppendix}" : "Lobby";
        /// <summary>
        /// Holds the name for the next or current lobby; the setters only change it when the
        /// resolved name differs, and OnLobbyCreated falls back to defaultLobbyName when it is null
        /// or empty.
        /// </summary>
        public static string customLobbyName { get; private set; }
        /// <summary>
        /// The Steam CSteamID of the current lobby (if any).
        /// </summary>
        public static CSteamID steamLobbyId { get; private set; }

        // GameMode
        public static GameMode multiplayerGameMode = GameMode.MultiplayerVS;

        // Multiplayer users
        public static List<ulong> multiplayerUserIds = null;

        // Datastructure for all seen lobbies (no current member)
        public static List<CSteamID> steamLobbyIds = new List<CSteamID>();

        // CSteamID callbacks
        public static Action<LobbyMatchList_t> onLobbyDataGet = null;
        /// <summary>
        /// Fires for every lobby data update, including lobbies found by searches and friend
        /// lookups; JoinLobbyOnRequest subscribes to it temporarily.
        /// </summary>
        public static Action<CSteamID> onLobbyDataUpdated = null;
        /// <summary>
        /// Fires only when the update concerns steamLobbyId, after onLobbyDataUpdated has fired for
        /// the same lobby.
        /// </summary>
        public static Action<CSteamID> onCurrentLobbyDataUpdated = null;
        public static Action<CSteamID> onCurrentLobbyChatUpdated = null;
        /// <summary>
        /// Raised from OnJoinLobbyFromOutside only when the lobby passes the joinable check.
        /// </summary>
        public static Action<CSteamID> onJoinLobbyFromOutside = null;
        /// <summary>
        /// Rejection events raised by JoinLobby and OnJoinLobbyFromOutside. The checks run in a
        /// fixed order (version, full, running, waiting), and only the first failing reason fires.
        /// </summary>
        public static Action onGameVersionIssue = null;
        public static Action onGameFullIssue = null;
        public static Action onGameRunningIssue = null;
        /// <summary>
        /// Arguments are the remote peer's 64-bit id, that same id as a CSteamID, and the current
        /// lobby id at the time of the callback.
        /// </summary>
        public static Action<ulong, CSteamID, CSteamID> onPlayerDisconnectedUnexpectedly = null;

        // Steam callbacks
        protected Callback<LobbyCreated_t> lobbyCreated = default;
        /// <summary>
        /// Callback handles are kept in fields so that the registrations made in Start stay alive
        /// for the lifetime of this object.
        /// </summary>
        protected Callback<LobbyEnter_t> lobbyEntered = default;
        protected Callback<LobbyInvite_t> lobbyInvited = default;
        protected Callback<LobbyMatchList_t> lobbyListGet = default;
        protected Callback<LobbyDataUpdate_t> lobbyDataUpdated = default;
        protected Callback<LobbyChatUpdate_t> lobbyChatUpdated = default;
        protected Callback<GameLobbyJoinRequested_t> lobbyJoinRequested = default;
        protected Callback<SteamNetConnectionStatusChangedCallback_t> connectionStatusChanged = default;

        // Instance
        void Awake()
        {
            // Only the first instance becomes the singleton. Later instances are not stored, but
            // they still run Start and register their own callbacks.
            if (_steamLobby == null)
            {
                _steamLobby = this;
            }
        }

        void Start()
        {
            // If Steam is not initialized, no callbacks are registered, so lobby creation, entry
            // and list results never reach this class.
            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                lobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
                lobbyEntered = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
                lobbyInvited = Callback<LobbyInvite_t>.Create(OnLobbyInvited);
                lobbyListGet = Callback<LobbyMatchList_t>.Create(OnLobbyListGet);
                lobbyDataUpdated = Callback<LobbyDataUpdate_t>.Create(OnLobbyDataUpdated);
                lobbyChatUpdated = Callback<LobbyChatUpdate_t>.Create(OnLobbyChatUpdated);
                lobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnLobbyJoinRequested);
                connectionStatusChanged = Callback<SteamNetConnectionStatusChangedCallback_t>.Create(OnConnectionStatusChanged);

                // The instance handler subscribes to the static event here; OnDestroy removes it
                // so that a destroyed instance is no longer invoked.
                onPlayerDisconnectedUnexpectedly += OnPlayerDisconnectedUnexpectedly;
            }
        }

        void OnDestroy()
        {
            onPlayerDisconnectedUnexpectedly -= OnPlayerDisconnectedUnexpectedly;
        }

        /// <summary>
        /// Null or empty input is resolved to defaultLobbyName before the comparison, so passing
        /// null while the name is already the default does nothing. With a current lobby, the
        /// overload pushes the name to Steam; otherwise the name is only stored for OnLobbyCreated
        /// to publish.
        /// </summary>
        public static void SetCustomLobbyName(string lobbyName)
        {
            string customLobbyName = string.IsNullOrEmpty(lobbyName) ? defaultLobbyName : lobbyName;

            if (!customLobbyName.Equals(SteamLobby.customLobbyName))
            {
                if (steamLobbyId.IsValidTerrascapeLobby())
                {
                    SetCustomLobbyName(steamLobbyId, customLobbyName);
                }
                else
                {
                    SteamLobby.customLobbyName = customLobbyName;
                }
            }
        }

        /// <summary>
        /// Changes the static name and the name key only when the resolved name differs from the
        /// stored one; the log line reads the value back from Steam.
        /// </summary>
        public static void SetCustomLobbyName(CSteamID lobbyId, string lobbyName)
        {
            if (lobbyId.IsValidTerrascapeLobby())
            {
                string customLobbyName = string.IsNullOrEmpty(lobbyName) ? defaultLobbyName : lobbyName;

                if (!customLobbyName.Equals(SteamLobby.customLobbyName))
                {
                    SteamLobby.customLobbyName = customLobbyName;
                    SteamMatchmaking.SetLobbyData(steamLobbyId, nameKey, SteamLobby.customLobbyName);
                    Debug.LogFormat("STEAM: SetCustomLobbyName (rename): {0}", SteamMatchmaking.GetLobbyData(steamLobbyId, nameKey));
                }
            }
        }

        /// <summary>
        /// The mode is stored even when there is no lobby, so that OnLobbyCreated can publish it
        /// once the lobby exists.
        /// </summary>
        public static void SetMultiplayerGameMode(GameMode multiplayerGameMode)
        {
            SteamLobby.multiplayerGameMode = multiplayerGameMode;

            if (steamLobbyId.IsValidTerrascapeLobby())
            {
                SetMultiplayerGameMode(steamLobbyId, SteamLobby.multiplayerGameMode);
            }
        }

        public static void SetMultiplayerGameMode(CSteamID lobbyId, GameMode multiplayerGameMode)
        {
            if (steamLobbyId.IsValidTerrascapeLobby())
            {
                SteamLobby.multiplayerGameMode = multiplayerGameMode;
                // The mode is written as its enum name, so GameMode.MultiplayerVS is stored as the
                // text "MultiplayerVS".
                SteamMatchmaking.SetLobbyData(steamLobbyId, gameModeKey, SteamLobby.multiplayerGameMode.ToString());
                Debug.LogFormat("STEAM: SetMultiplayerGameMode: {0}", SteamMatchmaking.GetLobbyData(steamLobbyId, gameModeKey));
            }
        }

        /// <summary>
        /// Reduces the player records to their Steam ids. A null or empty list sets
        /// multiplayerUserIds to null rather than to an empty list; the lobby-data writer treats
        /// null as "delete the keys".
        /// </summary>
        public static void SetMultiplayerUsers(List<PlayerData> players)
        {
            if ((players != null) && (players.Count > 0))
            {
                List<ulong> userIds = new List<ulong>();

                for (int i = 0; i < players.Count; i++)
                {
                    userIds.Add(players[i].steamId);
                }

                multiplayerUserIds = userIds;
            }
            else
            {
                multiplayerUserIds = null;
            }

            if (steamLobbyId.IsValidTerrascapeLobby())
            {
                SetMultiplayerUserIds(steamLobbyId, multiplayerUserIds);
            }
        }

        /// <summary>
        /// A non-empty list is stored by reference, so later changes the caller makes to it also
        /// appear in multiplayerUserIds.
        /// </summary>
        public static void SetMultiplayerUserIds(List<ulong> playerIds)
        {
            if ((playerIds != null) && (playerIds.Count > 0))
            {
                multiplayerUserIds = playerIds;
            }
            else
            {
                multiplayerUserIds = null;
            }

            if (steamLobbyId.IsValidTerrascapeLobby())
            {
                SetMultiplayerUserIds(steamLobbyId, multiplayerUserIds);
            }
        }

        public static void SetMultiplayerUserIds(CSteamID lobbyId, List<ulong> playerIds)
        {
            if (lobbyId.IsValidTerrascapeLobby())
            {
                if ((playerIds != null) && (playerIds.Count > 0))
                {
                    multiplayerUserIds = playerIds;

                    // Ids are joined with single spaces, so [111, 222] becomes "111 222", and the
                    // status is set to gameStatusLoadedMPLobby at the same time. With no ids, both
                    // the users key and the status key are deleted.
                    string lobbyIds = "";

                    for (int i = 0; i < playerIds.Count; i++)
                    {
                        if (i > 0) lobbyIds += " ";
                        lobbyIds += playerIds[i].ToString();
                    }

                    SteamMatchmaking.SetLobbyData(steamLobbyId, multiplayerUsersKey, lobbyIds);
                    SteamMatchmaking.SetLobbyData(steamLobbyId, gameStatusKey, gameStatusLoadedMPLobby);
                }
                else
                {
                    multiplayerUserIds = null;
                    SteamMatchmaking.DeleteLobbyData(steamLobbyId, multiplayerUsersKey);
                    SteamMatchmaking.DeleteLobbyData(steamLobbyId, gameStatusKey);
                }

                Debug.LogFormat("STEAM: SetMultiplayerUsers: {0}", SteamMatchmaking.GetLobbyData(steamLobbyId, multiplayerUsersKey));
            }
        }

        /// <summary>
        /// Passes steamLobbyId through without a lobby check, so the call still reaches Steam when
        /// the id is Nil.
        /// </summary>
        public static void SetLobbyJoinable(bool joinable)
        {
            SetLobbyJoinable(steamLobbyId, joinable);
        }

        public static void SetLobbyJoinable(CSteamID lobbyId, bool joinable)
        {
            SteamMatchmaking.SetLobbyJoinable(lobbyId, joinable);
        }

        /// <summary>
        /// Scans the process arguments for "+connect_lobby &lt;id&gt;", matching the flag
        /// case-insensitively. The loop stops one before the last argument so that
        /// commandLineArgs[i + 1] always exists. Because _steamLobby is used, this needs a
        /// SteamLobby to have run Awake.
        /// </summary>
        public static void CheckSteamLauchParams()
        {
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            if (commandLineArgs.Length >= 2)
            {
                for (int i = 0; i < commandLineArgs.Length - 1; i++)
                {
                    if (commandLineArgs[i].ToLower() == "+connect_lobby")
                    {
                        // A missing, non-numeric or zero id ends the scan without joining; lobbyId
                        // is a ulong, so "<= 0" only matches 0.
                        if (!ulong.TryParse(commandLineArgs[i + 1], out ulong lobbyId) || lobbyId <= 0)
                        {
                            break;
                        }

                        CSteamID joinLobbyId = new CSteamID(lobbyId);
                        _steamLobby.JoinLobby(joinLobbyId);
                        // The lobby checks run a second time here, so the UI is told whether the
                        // join went ahead or why it was refused.
                        _steamLobby.OnJoinLobbyFromOutside(joinLobbyId);

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same check order as JoinLobby. A joinable lobby raises onJoinLobbyFromOutside;
        /// otherwise the first failing reason picks one issue event, and a lobby that matches none
        /// of the checks raises nothing. A waiting lobby that is not waiting for this user is
        /// reported as running.
        /// </summary>
        void OnJoinLobbyFromOutside(CSteamID lobbyId)
        {
            if (lobbyId.IsJoinableTerrascapeLobby())
            {
                onJoinLobbyFromOutside?.Invoke(lobbyId);
            }
            else if (!lobbyId.HasSameGameVersion())
            {
                onGameVersionIssue?.Invoke();
            }
            else if (lobbyId.IsFullTerrascapeLobby())
            {
                onGameFullIssue?.Invoke();
            }
            else if (lobbyId.IsRunningTerrascapeLobby())
            {
                onGameRunningIssue?.Invoke();
            }
            else if (lobbyId.IsWaitingerrascapeLobby() && !lobbyId.IsWaitingerrascapeLobbyForUser())
            {
                onGameRunningIssue?.Invoke();
            }
        }

        // Lobby API
        public void HostLobby(GameMode multiplayerGameMode, bool friendsOnly = false, string customLobbyName = null)
        {
            // Maps the bool to a lobby type: true gives FriendsOnly and false gives Public.
            HostLobby(multiplayerGameMode, friendsOnly ? ELobbyType.k_ELobbyTypeFriendsOnly : ELobbyType.k_ELobbyTypePublic, customLobbyName);
        }

        /// <summary>
        /// The name, mode and a cleared user list are stored before the asynchronous CreateLobby,
        /// because OnLobbyCreated reads these statics to fill in the lobby. The member limit is 99
        /// unless setMaxConnections is set, in which case the network manager's maxConnections is
        /// used.
        /// </summary>
        public void HostLobby(GameMode multiplayerGameMode, ELobbyType lobbyType = ELobbyType.k_ELobbyTypeFriendsOnly, string customLobbyName = null, bool setMaxConnections = false)
        {
            Debug.LogFormat("STEAM: HostLobby (name: {0}, mode: {1}, maxConnections: {2})", customLobbyName, multiplayerGameMode, setMaxConnections ? TerraScape.Networking.NetworkManager._networkManager.maxConnections : 99);

            // If a lobby is still current, this renames that existing lobby as well as storing the
            // name for the new one.
            SetCustomLobbyName(customLobbyName);
            SetMultiplayerGameMode(multiplayerGameMode);
            SetMultiplayerUsers(null);

            if (!setMaxConnections)
            {
                SteamMatchmaking.CreateLobby(lobbyType, 99);
            }
            else
            {
                SteamMatchmaking.CreateLobby(lobbyType, TerraScape.Networking.NetworkManager._networkManager.maxConnections);
            }
        }

        public void HostLobby(GameMode multiplayerGameMode, List<PlayerData> players, bool friendsOnly = false, string customLobbyName = null)
        {
            HostLobby(multiplayerGameMode, players, friendsOnly ? ELobbyType.k_ELobbyTypeFriendsOnly : ELobbyType.k_ELobbyTypePublic, customLobbyName);
        }

        /// <summary>
        /// players must be non-null because its Count is read directly; that count becomes the
        /// member limit, so four players create a lobby of at most four members.
        /// </summary>
        public void HostLobby(GameMode multiplayerGameMode, List<PlayerData> players, ELobbyType lobbyType = ELobbyType.k_ELobbyTypeFriendsOnly, string customLobbyName = null)
        {
            Debug.LogFormat("STEAM: HostLobby with MP users (name: {0}, mode: {1}, maxConnections: {2})", 
                customLobbyName, multiplayerGameMode, players.Count);

            SetCustomLobbyName(customLobbyName);
            SetMultiplayerGameMode(multiplayerGameMode);
            SetMultiplayerUsers(players);

            SteamMatchmaking.CreateLobby(lobbyType, players.Count);
        }

        /// <summary>
        /// The current lobby is left first, which resets steamLobbyId to Nil; it is set again only
        /// when OnLobbyEntered runs for the new lobby.
        /// </summary>
        public void JoinLobby(CSteamID lobbyId)
        {
            if (lobbyId.IsJoinableTerrascapeLobby())
            {
                Debug.LogFormat("STEAM: JoinLobby {0}", lobbyId);
                LeaveLobby();
                SteamMatchmaking.JoinLobby(lobbyId);
            }
            else if (!lobbyId.HasSameGameVersion())
            {
                onGameVersionIssue?.Invoke();
            }
            else if (lobbyId.IsFullTerrascapeLobby())
            {
                onGameFullIssue?.Invoke();
            }
            else if (lobbyId.IsRunningTerrascapeLobby())
            {
                onGameRunningIssue?.Invoke();
            }
            else if (lobbyId.IsWaitingerrascapeLobby() && !lobbyId.IsWaitingerrascapeLobbyForUser())
            {
                onGameRunningIssue?.Invoke();
            }
        }

        public void LeaveLobby()
        {
            LeaveLobby(steamLobbyId);
        }

        /// <summary>
        /// Nil or invalid ids are ignored, so repeated calls are harmless. steamLobbyId is reset to
        /// Nil even when a different lobby id is passed in.
        /// </summary>
        public void LeaveLobby(CSteamID lobbyId)
        {
            if (lobbyId.IsValid())
            {
                Debug.LogFormat("STEAM: LeaveLobby {0}", lobbyId);
                SteamMatchmaking.LeaveLobby(lobbyId);
                steamLobbyId = CSteamID.Nil;
            }
        }

        /// <summary>
        /// No lobby or user check is made; the request goes straight to Steam.
        /// </summary>
        public void InviteUserToLobby(CSteamID lobbyId, CSteamID userId)
        {
            Debug.LogFormat("STEAM: InviteUserToLobby {0} {1}", userId, lobbyId);
            SteamMatchmaking.InviteUserToLobby(lobbyId, userId);
        }

        /// <summary>
        ///   Search button
        /// </summary>
        /// <param name="worldwide"></param>
        public void GetPublicLobbies(bool worldwide = true)
        {
            Debug.LogFormat("STEAM: GetPublicLobbies (worldwide: {0})", worldwide);

            if (worldwide)
            {
                SteamMatchmaking.AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter.k_ELobbyDistanceFilterWorldwide);
            }

            SteamMatchmaking.RequestLobbyList();
        }

        /// <summary>
        /// Requests data for the lobby of each immediate friend who is in a game. The answers
        /// arrive through OnLobbyDataUpdated; the local list is only used for the logged count.
        /// </summary>
        public void GetFriendsLobbies()
        {
            List<CSteamID> friendLobbies = new List<CSteamID>();

            int friendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);

            for (int i = 0; i < friendCount; i++)
            {
                CSteamID sid = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);

                if (SteamFriends.GetFriendGamePlayed(sid, out FriendGameInfo_t friendGameInfo))
                {
                    if (friendGameInfo.m_steamIDLobby.IsValid())
                    {
                        CSteamID lobbyId = friendGameInfo.m_steamIDLobby;
                        SteamMatchmaking.RequestLobbyData(lobbyId);
                        friendLobbies.Add(lobbyId);
                    }
                }
            }

            Debug.LogFormat("STEAM: GetFriendsLobbies: {0}", friendLobbies.Count);
        }

        /// <summary>
        /// Friend lobbies surface one at a time through onLobbyDataUpdated, and the public search
        /// through onLobbyDataGet, so steamLobbyIds holds only the search results.
        /// </summary>
        public void GetAllLobbies()
        {
            Debug.LogFormat("STEAM: GetAllLobbies");

            int friendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);

            for (int i = 0; i < friendCount; i++)
            {
                CSteamID sid = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);

                if (SteamFriends.GetFriendGamePlayed(sid, out var friendGameInfo))
                {
                    if (friendGameInfo.m_steamIDLobby.IsValid())
                    {
                        SteamMatchmaking.RequestLobbyData(friendGameInfo.m_steamIDLobby);
                    }
                }
            }

            SteamMatchmaking.RequestLobbyList();
        }

        // Callback methods

        private void OnLobbyCreated(LobbyCreated_t result)
        {
            Debug.LogFormat("STEAM: OnLobbyCreated...");

            // On failure nothing is stored and no event is raised; steamLobbyId keeps its previous
            // value.
            if (result.m_eResult != EResult.k_EResultOK)
            {
                return;
            }

            // Host that automatically starts a new server playing that lobby
            if (!TerraScape.Networking.NetworkManager._networkManager.isNetworkActive)
            {
                // The Mirror host is started only when networking is not already active, so a
                // lobby created while a server is running reuses that server.
                TerraScape.Networking.NetworkManager._networkManager.StartHost();
            }

            steamLobbyId = new CSteamID(result.m_ulSteamIDLobby);

            // The host address is the creator's Steam id as decimal text; OnLobbyEntered gives
            // this string to the network manager as networkAddress.
            SteamMatchmaking.SetLobbyData(steamLobbyId, hostAdressKey, SteamUser.GetSteamID().ToString());
            string gameVersion = Application.version;
            SteamMatchmaking.SetLobbyData(steamLobbyId, versionKey, gameVersion);

            // This assigns the static property, so the default name also remains stored for later
            // comparisons in SetCustomLobbyName.
            if (string.IsNullOrEmpty(customLobbyName))
            {
                customLobbyName = defaultLobbyName;
            }

            SteamMatchmaking.SetLobbyData(steamLobbyId, nameKey, customLobbyName);

            // multiplayer mode
            SteamMatchmaking.SetLobbyData(steamLobbyId, gameModeKey, multiplayerGameMode.ToString());

            // multiplayerUserIds
            if ((multiplayerUserIds != null) && (multiplayerUserIds.Count > 0))
            {
                string lobbyIds = "";

                for (int i = 0; i < multiplayerUserIds.Count; i++)
                {
                    if (i > 0) lobbyIds += " ";
                    lobbyIds += multiplayerUserIds[i].ToString();
                }

                SteamMatchmaking.SetLobbyData(steamLobbyId, multiplayerUsersKey, lobbyIds);
                SteamMatchmaking.SetLobbyData(steamLobbyId, gameStatusKey, gameStatusLoadedMPLobby);
            }
            else
            {
                SteamMatchmaking.DeleteLobbyData(steamLobbyId, gameStatusKey);
            }

            Debug.LogFormat("STEAM: OnLobbyCreated: {0}", SteamMatchmaking.GetLobbyData(steamLobbyId, nameKey));
        }


        /// <summary>
        /// Id from the most recent join request; only a data update for this exact id starts the
        /// join.
        /// </summary>
        private CSteamID requestedLobbyId = CSteamID.Nil;

        /// <summary>
        /// The join is deferred until the lobby's data arrives, because the join checks read lobby
        /// data. Removing the handler before adding it keeps a single subscription when several
        /// requests arrive; a newer request replaces requestedLobbyId.
        /// </summary>
        private void OnLobbyJoinRequested(GameLobbyJoinRequested_t result)
        {
            CSteamID lobbyId = result.m_steamIDLobby;
            requestedLobbyId = lobbyId;
            onLobbyDataUpdated -= JoinLobbyOnRequest;
            onLobbyDataUpdated += JoinLobbyOnRequest;
            SteamMatchmaking.RequestLobbyData(lobbyId);
            // RequestLobbyData is asynchronous, so the name read here may still be empty.
            Debug.LogFormat("STEAM: OnLobbyJoinRequested {0}", SteamMatchmaking.GetLobbyData(lobbyId, nameKey));
        }

        private void JoinLobbyOnRequest(CSteamID joinLobbyId)
        {
            // Updates for other lobbies, such as search results, are ignored and the handler stays
            // subscribed. A matching update unsubscribes first, so the join runs only once.
            if (joinLobbyId != requestedLobbyId) return;
            onLobbyDataUpdated -= JoinLobbyOnRequest;
            JoinLobby(joinLobbyId);
            OnJoinLobbyFromOutside(joinLobbyId);
            Debug.LogFormat("STEAM: JoinLobbyOnRequest {0}", SteamMatchmaking.GetLobbyData(joinLobbyId, nameKey));
        }

        void OnLobbyEntered(LobbyEnter_t result)
        {
            Debug.LogFormat("STEAM: OnLobbyEntered...");

            // On the host the server is already active from OnLobbyCreated, so entering its own
            // lobby must not start a client or overwrite networkAddress.
            if (NetworkServer.active)
            {
                return;
            }

            steamLobbyId = new CSteamID(result.m_ulSteamIDLobby);

            string hostAddress = SteamMatchmaking.GetLobbyData(steamLobbyId, hostAdressKey);
            TerraScape.Networking.NetworkManager._networkManager.networkAddress = hostAddress;
            TerraScape.Networking.NetworkManager._networkManager.StartClient();

            Debug.LogFormat("STEAM: OnLobbyEntered: {0}", SteamMatchmaking.GetLobbyData(steamLobbyId, nameKey));
        }

        void OnLobbyListGet(LobbyMatchList_t result)
        {
            Debug.LogFormat("STEAM: OnLobbyListGet: {0}", result.m_nLobbiesMatching);

            // The list is cleared on each result so it reflects only the latest search.
            steamLobbyIds.Clear();

            for (int i = 0; i < result.m_nLobbiesMatching; i++)
            {
                CSteamID lobbyId = SteamMatchmaking.GetLobbyByIndex(i);
                steamLobbyIds.Add(lobbyId);
                // Requests each lobby's data so that names and keys arrive later through
                // OnLobbyDataUpdated; onLobbyDataGet can fire before any of that data has arrived.
                SteamMatchmaking.RequestLobbyData(lobbyId);
            }

            onLobbyDataGet?.Invoke(result);
        }

        void OnLobbyDataUpdated(LobbyDataUpdate_t result)
        {
            CSteamID lobbyId = new CSteamID(result.m_ulSteamIDLobby);
            Debug.LogFormat("STEAM: OnLobbyDataUpdated: {0}", SteamMatchmaking.GetLobbyData(lobbyId, nameKey));

            onLobbyDataUpdated?.Invoke(lobbyId);

            if (lobbyId == steamLobbyId)
            {
                onCurrentLobbyDataUpdated?.Invoke(lobbyId);
            }
        }

        void OnLobbyChatUpdated(LobbyChatUpdate_t result)
        {
            CSteamID lobbyId = new CSteamID(result.m_ulSteamIDLobby);
            Debug.LogFormat("STEAM: OnLobbyChatUpdated: {0} {1}", result.m_ulSteamIDUserChanged, result.m_rgfChatMemberStateChange);

            // Despite its name, state holds the changed user's persona name and is used only in
            // the log lines.
            string state = SteamFriends.GetFriendPersonaName(new CSteamID(result.m_ulSteamIDUserChanged));

            // Member changes in lobbies other than the current one are ignored entirely, with no
            // log and no event.
            if (lobbyId == steamLobbyId)
            {
                // The flag field is compared as a whole value, so a value that combines several
                // flags matches no case; only the event below fires for it.
                switch (result.m_rgfChatMemberStateChange)
                {
                    case (uint)EChatMemberStateChange.k_EChatMemberStateChangeEntered:
                        Debug.LogFormat("User {0}/{1} has joined or is joining the lobby.", state, result.m_ulSteamIDUserChanged);
                        break;
                    case (uint)EChatMemberStateChange.k_EChatMemberStateChangeLeft:
                        Debug.LogFormat("User {0}/{1} has left or is leaving the lobby.", state, result.m_ulSteamIDUserChanged);
                        break;
                    case (uint)EChatMemberStateChange.k_EChatMemberStateChangeDisconnected:
                        Debug.LogFormat("User {0}/{1} disconnected without leaving the lobby first.", state, result.m_ulSteamIDUserChanged);
                        break;
                    case (uint)EChatMemberStateChange.k_EChatMemberStateChangeKicked:
                        Debug.LogFormat("User {0}/{1} has been kicked.", state, result.m_ulSteamIDUserChanged);
                        break;
                    case (uint)EChatMemberStateChange.k_EChatMemberStateChangeBanned:
                        Debug.LogFormat("User {0}/{1} has been kicked and banned.", state, result.m_ulSteamIDUserChanged);
                        break;
                }

                onCurrentLobbyChatUpdated?.Invoke(lobbyId);
            }
        }

        public void OnConnectionStatusChanged(SteamNetConnectionStatusChangedCallback_t result)
        {
            ulong steamId = result.m_info.m_identityRemote.GetSteamID64();
            CSteamID userSteamId = new CSteamID(steamId);
            string friendName = SteamFriends.GetFriendPersonaName(userSteamId);

            // Only ProblemDetectedLocally raises onPlayerDisconnectedUnexpectedly; ClosedByPeer
            // and the other states are only logged.
            if (result.m_info.m_eState == ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_Connecting)
            {
                Debug.LogFormat("OnConnectionStatusChanged for user {0}/{1}: connecting", friendName, steamId);
            }
            else if (result.m_info.m_eState == ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_Connected)
            {
                Debug.LogFormat("OnConnectionStatusChanged for user {0}/{1}: connected", friendName, steamId);
            }
            else if (result.m_info.m_eState == ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_ClosedByPeer)
            {
                Debug.LogFormat("OnConnectionStatusChanged for user {0}/{1}: closed by peer", friendName, steamId);
            }
            else if (result.m_info.m_eState == ESteamNetworkingConnectionState.k_ESteamNetworkingConnectionState_ProblemDetectedLocally)
            {
                Debug.LogFormat("OnConnectionStatusChanged for user {0}/{1}: problem detected locally (eg. timeout)", friendName, steamId);
                onPlayerDisconnectedUnexpectedly?.Invoke(steamId, userSteamId, steamLobbyId);
            }
            else
            {
                Debug.LogFormat("OnConnectionStatusChanged for user {0}/{1}: {2}", friendName, steamId, result.m_info.m_eState.ToString());
            }
        }

        private void OnLobbyInvited(LobbyInvite_t result)
        {
            CSteamID lobbyId = new CSteamID(result.m_ulSteamIDLobby);
            Debug.LogFormat("STEAM: OnLobbyInvited: {0}", SteamMatchmaking.GetLobbyData(lobbyId, nameKey));
        }

        void OnPlayerDisconnectedUnexpectedly(ulong steamId, CSteamID userSteamId, CSteamID lobbySteamId)
        {
            // Runs only on the host (NetworkClient.activeHost). It logs the id and reads the
            // current lobby status.
            if (NetworkClient.activeHost)
            {
                Debug.LogFormat("STEAM: OnUserDisconnectedUnexpectedly {0}", steamId);
                string gameStatus = SteamMatchmaking.GetLobbyData(steamLobbyId, gameStatusKey);
                gameStatusRunning.Equals(gameStatus);
            }
        }

        public static void OnWaitingForReconnectStarted(ulong steamId)
        {
            // Only the host writes this data. The id is appended to the space-separated
            // disconnected list unless the stored text already contains it as a substring, so
            // "111" plus 222 gives "111 222". The status is then set to waiting.
            if (NetworkClient.activeHost)
            {
                Debug.LogFormat("STEAM: OnWaitingForReconnectStarted: {0}", steamId);

                string currentUserIds = $"{steamId}";
                string oldUserIds = SteamMatchmaking.GetLobbyData(steamLobbyId, disconnectedUsersKey);

                if (!string.IsNullOrEmpty(oldUserIds))
                {
                    currentUserIds = oldUserIds.IndexOf(currentUserIds) < 0 ? $"{oldUserIds} {currentUserIds}" : oldUserIds;
                }

                SteamMatchmaking.SetLobbyData(steamLobbyId, disconnectedUsersKey, currentUserIds);
                SteamMatchmaking.SetLobbyData(steamLobbyId, gameStatusKey, gameStatusWaitingAfterDisconnect);
            }
        }

        public static void OnWaitingForReconnectEnded(ulong steamId)
        {
            if (NetworkClient.activeHost)
            {
                Debug.LogFormat("STEAM: OnwWaitingForReconnectCancelled: {0}", steamId);

                string oldUserIds = SteamMatchmaking.GetLobbyData(steamLobbyId, disconnectedUsersKey);

                if (!string.IsNullOrEmpty(oldUserIds))
                {
                    // When this id was the only entry, the key is deleted and the status goes back
                    // to running.
                    if (oldUserIds.Equals(steamId.ToString()))
                    {
                        SteamMatchmaking.DeleteLobbyData(steamLobbyId, disconnectedUsersKey);
                        SteamMatchmaking.SetLobbyData(steamLobbyId, gameStatusKey, gameStatusRunning);
                    }

                    // The id text is removed and the double space it leaves is collapsed, so
                    // removing 222 from "111 222 333" gives "111  333" and then "111 333"; the
                    // status is not changed on this path.
                    if (oldUserIds.IndexOf(steamId.ToString()) > -1)
                    {
                        oldUserIds = oldUserIds.Replace(steamId.ToString(), "").Replace("  ", " ").Trim();
                        SteamMatchmaking.SetLobbyData(steamLobbyId, disconnectedUsersKey, oldUserIds);
                    }
                }
                else
                {
                    // With no stored list, the key is cleared and the status returns to running.
                    SteamMatchmaking.DeleteLobbyData(steamLobbyId, disconnectedUsersKey);
                    SteamMatchmaking.SetLobbyData(steamLobbyId, gameStatusKey, gameStatusRunning);
                }
            }
        }

        public static void OnWaitingForReconnectCancelled()
        {
            // Clears every disconnected entry at once and marks the game as running again,
            // whichever users were still listed.
            if (NetworkClient.activeHost)
            {
                Debug.LogFormat("STEAM: OnwWaitingForReconnectCancelled");

                SteamMatchmaking.DeleteLobbyData(steamLobbyId, disconnectedUsersKey);
                SteamMatchmaking.SetLobbyData(steamLobbyId, gameStatusKey, gameStatusRunning);
            }
        }

        /// <summary>
        /// Unlike the reconnect handlers, this is not limited to the host. It marks the lobby as
        /// running and removes the multiplayer user list.
        /// </summary>
        public static void OnStartGame()
        {
            SteamMatchmaking.SetLobbyData(steamLobbyId, gameStatusKey, gameStatusRunning);
            SteamMatchmaking.DeleteLobbyData(steamLobbyId, multiplayerUsersKey);
        }
    }
}
