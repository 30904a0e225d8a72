using Steamworks;
using System;
using System.Collections.Generic;
using TerraScape.Loca;
using TerraScape.Networking;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Terrascape.Steamworks;
using TerraScape.Utilities;

namespace TerraScape.UI
{
    public class LobbyEntry : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI nameText;
        [SerializeField] GameObject joinInfoContainer;
        [SerializeField] GameObject versionContainer;

        [SerializeField] GameObject modeVsButton;
        [SerializeField] GameObject modeCoopButton;

        [SerializeField] TMPLocalization playerCountText;
        [SerializeField] TMPLocalization versionText;

        [SerializeField] GameObject statusContainer;
        [SerializeField] Button joinButton;

        Action<CSteamID> onJoinLobby;
        public CSteamID lobbyId { get; private set; }

        [Header("Layout")]
        [Tooltip("Will be rebuild in this exact order!")]
        [SerializeField] protected List<RectTransform> forcedRebuildTransforms = new List<RectTransform>();

        private void OnDestroy()
        {
            onJoinLobby = null;
            SteamLobby.onLobbyDataUpdated -= JoinAfterLobbyUpdate;
        }

        public void SetData(CSteamID lobbyId, Action<CSteamID> onJoinLobby)
        {
            if (!lobbyId.IsValid())
            {
                return;
            }
            this.onJoinLobby = onJoinLobby;

            SetData(lobbyId);
        }

        void SetData(CSteamID lobbyId)
        {
            this.lobbyId = lobbyId;

            SteamMatchmaking.RequestLobbyData(lobbyId);
            string lobbyName = SteamMatchmaking.GetLobbyData(lobbyId, "LobbyName");
            nameText.text = lobbyName;

            UpdateData(lobbyId);
        }

        public void UpdateData(CSteamID lobbyId)
        {
            bool isJoinable = lobbyId.IsJoinableTerrascapeLobby();
            joinButton.interactable = isJoinable;

            string playerCountStr = $"{SteamMatchmaking.GetNumLobbyMembers(lobbyId)}/{NetworkManager._networkManager.maxConnections}";
            playerCountText.SetLoca(playerCountStr);

            Gameplay.GameMode mode = lobbyId.GetMultiplayerGameMode();
            modeVsButton.SetActive(mode == Gameplay.GameMode.MultiplayerVS);
            modeCoopButton.SetActive(mode == Gameplay.GameMode.MultiplayerCoop);

            if (!isJoinable)
            {
                bool isRunning = lobbyId.IsRunningTerrascapeLobby();
                statusContainer.SetActive(isRunning);
                joinInfoContainer.SetActive(!isRunning);

                if (!isRunning)
                {
                    bool sameVersion = lobbyId.HasSameGameVersion();
                    if (!sameVersion)
                    {
                        string gameVersion = SteamMatchmaking.GetLobbyData(lobbyId, "GameVersion");
                        versionText.SetLoca(gameVersion);
                    }
                    versionContainer.SetActive(!sameVersion);
                }

                if (!isRunning)
                {
                    transform.SetAsFirstSibling();
                }
            }
            else
            {
                bool isWaitingForUser = lobbyId.IsWaitingerrascapeLobbyForUser();
                statusContainer.SetActive(isWaitingForUser);

                versionContainer.SetActive(false);
                statusContainer.SetActive(false);
                joinInfoContainer.SetActive(true);

                transform.SetAsFirstSibling();
            }

            Helper.ForceRebuildLayouts(forcedRebuildTransforms);
        }

        public void OnJoinLobbyClicked()
        {
            SteamLobby.onLobbyDataUpdated += JoinAfterLobbyUpdate;
            SteamMatchmaking.RequestLobbyData(lobbyId);
        }

        void JoinAfterLobbyUpdate(CSteamID lobbyId)
        {
            if (lobbyId == this.lobbyId)
            {
                SteamLobby.onLobbyDataUpdated -= JoinAfterLobbyUpdate;

                if (this.lobbyId.IsJoinableTerrascapeLobby())
                {
                    onJoinLobby?.Invoke(this.lobbyId);
                }
                else 
                {
                    UpdateData(lobbyId);

                    if (!lobbyId.HasSameGameVersion())
                    {
                        SteamLobby.onGameVersionIssue?.Invoke();
                    }
                    else if (lobbyId.IsFullTerrascapeLobby())
                    {
                        SteamLobby.onGameFullIssue?.Invoke();
                    }
                    else if (lobbyId.IsRunningTerrascapeLobby())
                    {
                        SteamLobby.onGameRunningIssue?.Invoke();
                    }
                    else if (lobbyId.IsWaitingerrascapeLobby() && !lobbyId.IsWaitingerrascapeLobbyForUser())
                    {
                        SteamLobby.onGameRunningIssue?.Invoke();
                    }
                    else
                    {
#if UNITY_EDITOR
                        Debug.LogError("Did not recognize lobby join issue!", gameObject);
#endif
                    }
                }
            }
        }
    }

}
