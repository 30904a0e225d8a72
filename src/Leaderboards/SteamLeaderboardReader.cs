/*
 * Shows the local player's rank and score from a Steam leaderboard and fills a container with one
 * row per entry, for global, around-player or friends entries. If SteamLeaderboard is not ready in
 * Awake, setup waits for GameManager.onInitializationComplete, then reads the Steam name and wires
 * the filter dropdown. UpdateElements resolves the board name and requests rank and score, and it
 * queues entry loading through SteamLeaderboard.AddRequest. Each entries callback destroys the
 * rows tracked in uiEntries and builds new ones. The global view also appends the player's own row
 * when the fetched list lacks it.
 */
using MyBox;
using Steamworks;
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Leaderboards
{
    public class SteamLeaderboardReader : MonoBehaviour
    {
        [Header("Leaderboard")]
        [SerializeField] private bool updateOnEnable = true;
        /// <summary>
        /// The true argument inverts the ConditionalField check on useMapLeaderboardName.
        /// LeaderboardName reads this field whenever no map name applies.
        /// </summary>
        [SerializeField, ConditionalField(nameof(useMapLeaderboardName), true)]
        private string leaderboardName = "";
        [SerializeField] private bool useMapLeaderboardName = false;

        [Header("Player")]
        [SerializeField] private TMPro.TextMeshProUGUI rankField;
        [SerializeField] private TMPro.TextMeshProUGUI scoreField;

        [Header("Entries")]
        [SerializeField] private RectTransform entriesContainer;
        [SerializeField] private GameObject entryPefab;
        /// <summary>
        /// When set, CreateLeaderboardEntry uses entryWithDetailsPefab for entries whose first
        /// detail value is above zero.
        /// </summary>
        [SerializeField] private bool showExtraDetails = false;
        [SerializeField, ConditionalField(nameof(showExtraDetails))] 
        private GameObject entryWithDetailsPefab;
        /// <summary>
        /// Also serves as the dropdown index, so the order of filterLocas must follow the enum
        /// order.
        /// </summary>
        [SerializeField] private EntriesType entriesType = EntriesType.Global;
        /// <summary>
        /// Passed unchanged to the SteamLeaderboard entry queries as the requested count.
        /// </summary>
        [SerializeField, MinValue(0), MaxValue(100)] private int entries = 3;

        [Header("Filter")]
        [SerializeField] private LocalizedDropdown filterDropdown;
        [SerializeField] private List<string> filterLocas; 

        /// <summary>
        /// Compared with each entry's username to mark the player's own row and to check whether
        /// the player is already listed.
        /// </summary>
        private string userName = string.Empty;

        private Configs.Map mapConfig;

        /// <summary>
        /// Rows created by the last rebuild, kept so that ClearEntries can destroy them.
        /// </summary>
        private List<UiLeaderboardEntry> uiEntries = new List<UiLeaderboardEntry>();

        /// <summary>
        /// Returns the map's name only when the flag is set and a map has been selected. For
        /// example, with the flag on and no map yet, the serialized leaderboardName is returned.
        /// </summary>
        public string LeaderboardName
        {
            get
            {
                if (useMapLeaderboardName && mapConfig != null)
                    return mapConfig.LeaderboardName;

                return leaderboardName;
            }
        }

        /// <summary>
        /// The numeric values (AroundPlayer 0, Friends 1, Global 2) are cast to and from dropdown
        /// indices.
        /// </summary>
        public enum EntriesType
        {
            AroundPlayer,
            Friends,
            Global
        }

        private void Awake()
        {
            // When Steam is not ready, setup is deferred until GameManager reports completion.
            if (!SteamLeaderboard.Initialized)
            {
                GameManager.onInitializationComplete += LateInitialize;
            }
            else
                Initialize();
        }

        private void LateInitialize(GameManager gameManager)
        {
            // Unsubscribes first so that setup runs at most once per subscription.
            GameManager.onInitializationComplete -= LateInitialize;

            Initialize();
        }

        private void Initialize()
        {
            InitializeName();
            InitializeFilters();
        }

        private void InitializeName()
        {
            userName = SteamLeaderboard.GetSteamName();
        }

        private void InitializeFilters()
        {
            if (filterDropdown != null)
            {
                filterDropdown.Init(filterLocas, -1);

                // Assigning the value before adding the listener means that assignment cannot
                // reach OnFilterChange.
                filterDropdown.value = (int)entriesType;
                filterDropdown.onValueChanged.AddListener(OnFilterChange);
            }
        }

        private void OnFilterChange(int value)
        {
            // The index is cast straight to EntriesType, so 1 selects Friends. Choosing the
            // current filter again triggers no request.
            if ((int)entriesType != value)
            {
                Debug.Log($"Update Leaderboard Entries: Previous: {entriesType} New: {(EntriesType)value}");
                entriesType = (EntriesType)value;
                RequestLeaderboardEntries();
            }
        }

        public void OnMapPresetSelected(Configs.Map mapConfig)
        {
            // Compares by reference, so selecting the same map again triggers no request.
            if (this.mapConfig != mapConfig)
            {
                this.mapConfig = mapConfig;

                UpdateElements();
            }
        }

        private void OnEnable()
        {
            if (updateOnEnable)
                UpdateElements();
        }

        /// <summary>
        /// This overwrites the serialized name, but LeaderboardName ignores it while a map name is
        /// in use.
        /// </summary>
        public void UpdateElements(string leaderboardName)
        {
            this.leaderboardName = leaderboardName;

            UpdateElements();
        }

        public void UpdateElements()
        {
            // With an empty name nothing is requested, and the old texts and rows stay as they
            // were.
            if (!String.IsNullOrEmpty(LeaderboardName))
            {
                GetLeaderboardRankAndScore();
                RequestLeaderboardEntries();
            }
        }

        public void GetLeaderboardRank()
        {
            if (rankField == null)
                return;

            SteamLeaderboard.GetPlayerRank(LeaderboardName, OnLeaderboardGetPlayerRank);
        }

        public void GetLeaderboardScore()
        {
            if (scoreField == null)
                return;

            SteamLeaderboard.GetPlayerScore(LeaderboardName, OnLeaderboardGetPlayerScore, null);
        }

        public void GetLeaderboardRankAndScore()
        {
            if (rankField == null && scoreField == null)
                return;

            // Asks only for the value whose field exists. When both fields exist, a single
            // combined request is used.
            if (scoreField == null)
                SteamLeaderboard.GetPlayerRank(LeaderboardName, OnLeaderboardGetPlayerRank);
            else if (rankField == null)
                SteamLeaderboard.GetPlayerScore(LeaderboardName, OnLeaderboardGetPlayerScore, null);
            else
                SteamLeaderboard.GetPlayerRankAndScore(LeaderboardName, OnLeaderboardGetPlayerRankAndScore);
        }

        public void GetLeaderboardEntries(EntriesType entriesType, int entries)
        {
            // Without a container or row prefab, no entries are loaded.
            if (entriesContainer == null || entryPefab == null)
                return;

            switch (entriesType)
            {
                case EntriesType.Global:
                    GetLeaderboardGlobalEntries(entries);
                    break;
                case EntriesType.AroundPlayer:
                    GetLeaderboardEntriesAroundPlayer(entries);
                    break;
                case EntriesType.Friends:
                    GetLeaderboardFriendsEntries(entries);
                    break;
            }
        }

        public void GetLeaderboardGlobalEntries(int entries)
        {
            // Player rows are built only after both the entry list and the player's own score have
            // come back.
            SteamLeaderboard.AddRequest(() =>
            {
                SteamLeaderboard.GetLeaderboardGlobalEntries(LeaderboardName, entries, (users) =>
                {
                    SteamLeaderboard.GetPlayerScore(LeaderboardName, null, (userData, details) =>
                    {
                        // Rebuilds before the player lookup, because GetEntries clears uiEntries
                        // and would otherwise destroy the appended player row.
                        GetEntries(users);
                        OnGetPlayerData(userData, details);
                    });
                }, true);
            });
        }

        public void GetLeaderboardEntriesAroundPlayer(int entries)
        {
            SteamLeaderboard.AddRequest(() =>
            {
                SteamLeaderboard.GetLeaderboardLocalEntries(LeaderboardName, entries, GetEntries, true);
            });
        }

        public void GetLeaderboardFriendsEntries(int entries)
        {
            SteamLeaderboard.AddRequest(() =>
            {
                SteamLeaderboard.GetLeaderboardFriendEntries(LeaderboardName, entries, GetEntries, true);
            });
        }

        public void OpenLeaderboard()
        {
            SteamLeaderboard.OpenLeaderboard();
        }

        private void RequestPlayerRank()
        {
            if (rankField != null)
                SteamLeaderboard.AddRequest(GetLeaderboardRank);
        }

        private void RequestPlayerScore()
        {
            if (scoreField != null)
                SteamLeaderboard.AddRequest(GetLeaderboardScore);
        }

        private void RequestLeaderboardEntries()
        {
            if (entriesContainer != null && entryPefab != null)
            {
                // This queues a request that, when run, calls a Get method which itself queues the
                // actual query. The query therefore runs two queue steps later.
                SteamLeaderboard.AddRequest(() =>
                {
                    GetLeaderboardEntries(entriesType, entries);
                });
            }
        }

        /// <summary>
        /// These callbacks are registered only when their field was assigned, so the field is set
        /// when they run.
        /// </summary>
        private void OnLeaderboardGetPlayerRank(int rank)
        {
            rankField.text = rank.ToString();
        }

        private void OnLeaderboardGetPlayerScore(int score)
        {
            scoreField.text = score.ToString();
        }

        private void OnLeaderboardGetPlayerRankAndScore(int rank, int score)
        {
            rankField.text = rank.ToString();
            scoreField.text = score.ToString();
        }

        private void GetEntries(List<LeaderboardUserData> userDatas)
        {
            // The Unity null check catches a component destroyed before the asynchronous result
            // arrived.
            if (this == null || gameObject == null)
                return;

            ClearEntries();

            for (int i = 0; i < userDatas.Count; i++)
            {
                // A score of -1 means the user has no entry, so no row is created.
                if (userDatas[i].score != -1)
                {
                    uiEntries.Add(CreateLeaderboardEntry(userDatas[i]));
                    // The row is flagged as the player's when its username equals the cached Steam
                    // name.
                    uiEntries[uiEntries.Count - 1].Initialize(userDatas[i], userDatas[i].username == userName);
                }
            }
        }

        private void GetPlayerData()
        {
            SteamLeaderboard.GetPlayerScore(LeaderboardName, null, OnGetPlayerData);
        }

        private void OnGetPlayerData(LeaderboardUserData userData, int[] details)
        {
            // A player with no score gets no extra row.
            if (userData.score == -1)
                return;

            bool found = false;
            // If the player already appears in the fetched list, no duplicate row is added.
            for (int i = 0; i < uiEntries.Count; i++)
            {
                if (uiEntries[i].GetUserName == userName)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                uiEntries.Add(CreateLeaderboardEntry(userData));
                uiEntries[uiEntries.Count - 1].Initialize(userData, true);
            }
        }

        private UiLeaderboardEntry CreateLeaderboardEntry(LeaderboardUserData userData)
        {
            // The detailed prefab is used only when details exist and the first value is positive.
            // Details of [0] still use the plain prefab.
            if (showExtraDetails && userData.details != null && userData.details.Length > 0 && userData.details[0] > 0)
                return GameObject.Instantiate(entryWithDetailsPefab, entriesContainer).GetComponent<UiLeaderboardEntry>();

            return GameObject.Instantiate(entryPefab, entriesContainer).GetComponent<UiLeaderboardEntry>();
        }

        private void ClearEntries()
        {
            // Destroys the row objects before clearing the list, so the list never holds destroyed
            // rows.
            for (int i = 0; i < uiEntries.Count; i++)
            {
                Destroy(uiEntries[i].gameObject);
            }

            uiEntries.Clear();
        }
    }
}
