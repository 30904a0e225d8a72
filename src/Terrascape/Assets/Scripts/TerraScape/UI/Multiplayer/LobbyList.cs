/*
 * Shows Steam lobbies as a list of entry prefabs under a content rect and keeps that list current.
 * Initialize hooks the friends-only toggle and two SteamLobby events, but only when Steam is
 * initialized for a Steam project. A refresh clears the list and asks SteamLobby for either
 * friends' lobbies or all lobbies; it runs on enable, from the timer, from the toggle or from a
 * select action. Results come back through onLobbyDataGet and onLobbyDataUpdated, and both lead to
 * CreateOrUpdateSteamLobby, which builds at most one entry per lobby id.
 */
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using MyBox;
using UnityEngine;
using UnityEngine.UI;
using Terrascape.Steamworks;
using TerraScape.Utilities;
using System;

namespace TerraScape.UI
{
    public class LobbyList : MonoBehaviour
    {
        [SerializeField] RectTransform clientLobbyServerListContent;
        public RectTransform ClientLobbyServerListContent
        {
            get
            {
                return clientLobbyServerListContent;
            }
        }

        [SerializeField] LobbyEntry lobbyServerEntryPrefab;

        [SerializeField] Toggle friendsOnlyLobbyToggle;
        [SerializeField] GameObject refreshIcon;
        /// <summary>
        /// Seconds the refresh icon stays visible after a refresh; each new refresh restarts this
        /// countdown.
        /// </summary>
        [SerializeField] float hideRefeshIconDelaySec = 2F;
        [SerializeField] bool autoRefresh = true;
        /// <summary>
        /// MyBox's ConditionalField shows autoRefreshTime in the inspector only while autoRefresh
        /// is ticked.
        /// </summary>
        [ConditionalField(nameof(autoRefresh))]
        [SerializeField] float autoRefreshTime = 30F;
        /// <summary>
        /// Accumulates frame time in Update and is reset to zero by every refresh that goes through
        /// the parameterless overload, so a manual refresh also postpones the next automatic one.
        /// </summary>
        float autoRefreshTimer;
        Coroutine hideRefreshIconCoroutine;

        /// <summary>
        /// Entries currently on screen, searched by lobby id so that repeated Steam callbacks
        /// update an entry instead of duplicating it.
        /// </summary>
        List<LobbyEntry> steamLobbyEntries = new List<LobbyEntry>();

        /// <summary>
        /// Set only when Initialize sees Steam running; otherwise it stays null and entries created
        /// later receive null.
        /// </summary>
        Action<CSteamID> onJoinLobby;

        /// <summary>
        /// Subscriptions happen only under Steam, while OnDestroy removes them unconditionally,
        /// which is harmless because removing a handler that was never added does nothing.
        /// </summary>
        public void Initialize(Action<CSteamID> onJoinLobby)
        {
            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                this.onJoinLobby = onJoinLobby;

                friendsOnlyLobbyToggle.onValueChanged.AddListener(RefreshSteamLobbies);

                SteamLobby.onLobbyDataUpdated += CreateOrUpdateSteamLobby;
                SteamLobby.onLobbyDataGet += GetSteamLobbies;
            }
        }

        protected void OnDestroy()
        {
            friendsOnlyLobbyToggle.onValueChanged.RemoveListener(RefreshSteamLobbies);

            SteamLobby.onLobbyDataUpdated -= CreateOrUpdateSteamLobby;
            SteamLobby.onLobbyDataGet -= GetSteamLobbies;
        }

        private void OnEnable()
        {
            RefreshSteamLobbies();
        }

        private void Update()
        {
            AutoRefreshTimer();
        }

        void AutoRefreshTimer()
        {
            if (!autoRefresh) return;

            autoRefreshTimer += Time.deltaTime;
            // With the default 30 s, the refresh fires on the first frame where the summed
            // deltaTime reaches 30 and restarts the count from 0; a time of 0 or less would
            // refresh every frame.
            if (autoRefreshTimer >= autoRefreshTime)
            {
                RefreshSteamLobbies();
            }
        }

        /// <summary>
        /// Steam's GetLobbyByIndex is only meaningful after a LobbyMatchList result, so the indices
        /// 0 to m_nLobbiesMatching - 1 are read here, and invalid ids are skipped.
        /// </summary>
        public void GetSteamLobbies(LobbyMatchList_t result)
        {
            for (int i = 0; i < result.m_nLobbiesMatching; i++)
            {
                CSteamID lobbyId = SteamMatchmaking.GetLobbyByIndex(i);
                if (lobbyId.IsValid())
                {
                    CreateOrUpdateSteamLobby(lobbyId);
                }
            }
        }

        public void RefreshSteamLobbies()
        {
            autoRefreshTimer = 0F;
            refreshIcon.SetActive(true);
            // Stops the previous hide, so with a 2 s delay, refreshes at 0 s and 1.5 s hide the
            // icon at 3.5 s and not at 2 s.
            if (hideRefreshIconCoroutine != null)
            {
                StopCoroutine(hideRefreshIconCoroutine);
            }
            hideRefreshIconCoroutine = StartCoroutine(HideRefreshIconDelayed(hideRefeshIconDelaySec));

            RefreshSteamLobbies(friendsOnlyLobbyToggle.isOn);
        }

        /// <summary>
        /// The toggle's onValueChanged passes its bool straight to this overload, so switching the
        /// toggle re-queries without showing the icon or resetting the auto-refresh timer.
        /// </summary>
        public void RefreshSteamLobbies(bool isOn)
        {
            if (isOn)
            {
                RefreshFriendsSteamLobbies();
            }
            else 
            {
                RefreshPublicSteamLobbies();
            }
        }

        public void RefreshFriendsSteamLobbies()
        {
            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                // Old entries are destroyed before the new query, so lobbies missing from the new
                // result do not linger.
                foreach (LobbyEntry entry in steamLobbyEntries)
                {
                    Destroy(entry.gameObject);
                }
                steamLobbyEntries.Clear();

                SteamLobby._steamLobby.GetFriendsLobbies();
            }
        }

        public void RefreshPublicSteamLobbies()
        {
            if (SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                foreach (LobbyEntry entry in steamLobbyEntries)
                {
                    Destroy(entry.gameObject);
                }
                steamLobbyEntries.Clear();

                // The query is sent only if the SteamLobby instance exists; the list is cleared
                // either way.
                if (SteamLobby._steamLobby)
                {
                    SteamLobby._steamLobby.GetAllLobbies();
                }
            }
        }

        /// <summary>
        /// A known id is updated even if it would fail IsValidTerrascapeLobby, while an unknown id
        /// becomes a new entry only when it passes that check; the layout is then rebuilt so the
        /// content rect resizes at once.
        /// </summary>
        public void CreateOrUpdateSteamLobby(CSteamID lobbyId)
        {
            if (lobbyId.IsValid())
            {
                foreach (LobbyEntry entry in steamLobbyEntries)
                {
                    if (entry.lobbyId == lobbyId)
                    {
                        entry.UpdateData(lobbyId);
                        return;
                    }
                }

                if (lobbyId.IsValidTerrascapeLobby())
                {
                    LobbyEntry lobbyInfo = Instantiate(lobbyServerEntryPrefab, clientLobbyServerListContent);
                    lobbyInfo.SetData(lobbyId, onJoinLobby);
                    steamLobbyEntries.Add(lobbyInfo);

                    Helper.ForceRebuildLayout(clientLobbyServerListContent);
                }
            }
        }

        IEnumerator HideRefreshIconDelayed(float delay)
        {
            yield return new WaitForSeconds(delay);
            refreshIcon.SetActive(false);
        }

        //For selectable interface
        public void OnSelectRefresh()
        {
            RefreshSteamLobbies();
        }
    }
}
