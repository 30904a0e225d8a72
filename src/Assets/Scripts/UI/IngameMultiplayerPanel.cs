/*
 * Forms the in-game multiplayer HUD, reached through a lazily found static instance. It passes
 * player score, deck, turn and win or loss updates straight to the players points panel. It
 * toggles the waiting and reconnect panels and their host-only content, and it formats the
 * reconnect countdown. It switches among three turn overlays, so only one of them shows at a time.
 * At game over, it hides the overlays and opens the VS or co-op result panel according to the
 * current game mode. Reconnect-wait cancel requests reach networking only while the host cancel
 * content has enabled them.
 */
using System.Collections.Generic;
using System.Linq;
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.UI
{
    public class IngameMultiplayerPanel : Panel
    {
        [SerializeField]
        private PlayersPointsPanel playersPointsPanel;

        [SerializeField]
        [FormerlySerializedAs("gameOverPanel")]
        private MultiplayerVSGameOverPanel multiplayerVSGameOverPanel;
        [SerializeField]
        private MultiplayerCoopGameOverPanel multiplayerCoopGameOverPanel;

        [SerializeField]
        private Panel waitingForOtherPlayersPanel;

        [SerializeField]
        private Panel waitingForReconnectPanel;
        [SerializeField]
        private GameObject waitingForReconnectContent;
        [SerializeField]
        private GameObject waitingForReconnectHostContent;
        [SerializeField]
        private TMPro.TextMeshProUGUI waitingForReconnectCountdownText;
        [SerializeField]
        private GameObject playerReconnectingContent;
        [SerializeField]
        private GameObject playerReconnectingHostContent;
        [SerializeField]
        private Loca.TMPLocalization playerReconnectingText;

        [SerializeField]
        private Panel otherPlayersTurnOverlay;
        [SerializeField]
        private Panel ownTurnOverlay;
        [SerializeField]
        private Panel lastTurnOverlay;

        [SerializeField]
        private UnityEngine.UI.Button nextTurnButton;
        [SerializeField]
        private bool autoDisableNextTurnButtonAtStart = true;

        /// <summary>
        /// True only after ShowWaitingForReconnectPanel shows the host content.
        /// SetPlayerReconnecting clears it. TryCancelWeitingForReconnect acts only while it is
        /// true.
        /// </summary>
        private bool waitingForReconnectCanBeCancelled = false;

        /// <summary>
        /// Both properties require this whole panel to be active as well as the sub-panel.
        /// </summary>
        public bool IsWaitingForOthersPanelActive => isActive && waitingForOtherPlayersPanel.isActive;
        public bool IsWaitingForReconnectPanelActive => isActive && waitingForReconnectPanel.isActive;

        private static IngameMultiplayerPanel instance = null;
        /// <summary>
        /// Searches the scene with FindObjectOfType on first access, or again once the cached
        /// object compares equal to null. It returns null if no such panel exists.
        /// </summary>
        public static IngameMultiplayerPanel Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<IngameMultiplayerPanel>();

                return instance;
            }
        }

        /// <summary>
        /// Uses activeSelf, so a parent being inactive is not taken into account. The button must
        /// also be interactable.
        /// </summary>
        public bool IsNextTurnButtonActive => nextTurnButton != null && nextTurnButton.gameObject.activeSelf && nextTurnButton.interactable == true;

        #region Public UI Methods

        public void ShowWaitingForOtherPlayersPanel(bool show = true)
        {
            waitingForOtherPlayersPanel.ActivateContent(show);
        }

        /// <summary>
        /// Puts the panel into the waiting state and hides both player-reconnecting containers. The
        /// cancel flag and the host content change only when a host container is assigned.
        /// </summary>
        public void ShowWaitingForReconnectPanel(bool show = true, bool showHostContent = false)
        {
            waitingForReconnectPanel.ActivateContent(show);
            playerReconnectingContent.SetActive(false);
            if (playerReconnectingHostContent != null)
                playerReconnectingHostContent.SetActive(false);

            waitingForReconnectContent.SetActive(show);
            if (waitingForReconnectHostContent != null)
            {
                waitingForReconnectCanBeCancelled = showHostContent;
                waitingForReconnectHostContent.SetActive(showHostContent);
            }
        }

        /// <summary>
        /// Negative times clamp to 0. Example: 125.7 gives 2 minutes and floor(125.7 - 120) = 5
        /// seconds, displayed as "2:05". Minutes are not padded, and seconds always take two
        /// digits.
        /// </summary>
        public void SetWaitingForReconnectCountdown(float timer)
        {
            timer = Mathf.Max(timer, 0);

            float minutes = Mathf.FloorToInt(timer / 60);
            float seconds = Mathf.FloorToInt(timer - minutes * 60);

            string curTime = string.Format("{0:0}:{1:00}", minutes, seconds);

            waitingForReconnectCountdownText.text = curTime;
        }

        /// <summary>
        /// Puts the player's name into the localized text through a SteamName tag and switches from
        /// waiting content to reconnecting content. It also turns off the host cancel option.
        /// </summary>
        public void SetPlayerReconnecting(string steamName, bool showHostContent = false)
        {
            playerReconnectingText.SetParams(new Loca.LocaTag[] { new Loca.LocaTagStyle() { locaTagType = Configs.LocaTagType.SteamName, locaID = steamName } });
            waitingForReconnectContent.SetActive(false);
            if (waitingForReconnectHostContent != null)
            {
                waitingForReconnectCanBeCancelled = false;
                waitingForReconnectHostContent.SetActive(false);
            }
            playerReconnectingContent.SetActive(true);
            if (playerReconnectingHostContent != null)
                playerReconnectingHostContent.SetActive(showHostContent);
        }

        public void OnWaitingForReconnectCancelClicked()
        {
            TryCancelWeitingForReconnect();
        }

        /// <summary>
        /// Ignored unless the host cancel content is showing. When it is, the call passes true to
        /// networking.
        /// </summary>
        public void TryCancelWeitingForReconnect()
        {
            if (waitingForReconnectCanBeCancelled)
                Networking.GameNetworking.networking.OnWaitingForReconnectCancelled(true);
        }

        /// <summary>
        /// This method and the player methods below forward to playersPointsPanel without any extra
        /// logic.
        /// </summary>
        public void CreateOrUpdatePlayerPoints(Networking.NetworkPlayer.NetworkPlayerData playerData, Networking.NetworkPlayer.PlayerGameData playerGameData, bool isLocalPlayer, bool hasLost)
        {
            playersPointsPanel.CreateOrUpdatePlayerPoints(playerData, playerGameData, isLocalPlayer, hasLost);
        }

        public void UpdatePlayers(List<Networking.NetworkPlayer> players)
        {
            playersPointsPanel.UpdatePlayers(players);
        }

        public void SetPlayerDecks(string playerId, List<Configs.DeckType> decks)
        {
            playersPointsPanel.SetPlayerDecks(playerId, decks);
        }

        public void SetPlayerHasLost(string playerId, bool hasLost)
        {
            playersPointsPanel.SetPlayerHasLost(playerId, hasLost);
        }

        public void SetPlayerHasWon(string playerId, bool hasWon)
        {
            playersPointsPanel.SetPlayerHasWon(playerId, hasWon);
        }

        /// <summary>
        /// With show true, the other-player overlay appears and both own-turn overlays hide. With
        /// show false, it hides and one own-turn overlay appears: for example, isLastTurn false
        /// leaves the last-turn overlay hidden and shows the own-turn overlay.
        /// </summary>
        public void ShowOthersPlayersTurnOverlay(bool show = true, bool isLastTurn = false)
        {
            otherPlayersTurnOverlay.ActivateContent(show);

            if (isLastTurn)
            {
                ownTurnOverlay.ActivateContent(false);
                lastTurnOverlay.ActivateContent(show == false);
            }
            else
            {
                lastTurnOverlay.ActivateContent(false);
                ownTurnOverlay.ActivateContent(show == false);
            }
        }

        /// <summary>
        /// Mirror of ShowOthersPlayersTurnOverlay. It also makes the next-turn button
        /// non-interactable whenever autoDisableNextTurnButtonAtStart is set, even when show is
        /// false.
        /// </summary>
        public void ShowOwnTurnOverlay(bool show = true, bool isLastTurn = false)
        {
            if (isLastTurn)
            {
                ownTurnOverlay.ActivateContent(false);
                lastTurnOverlay.ActivateContent(show);
            }
            else
            {
                lastTurnOverlay.ActivateContent(false);
                ownTurnOverlay.ActivateContent(show);
            }

            otherPlayersTurnOverlay.ActivateContent(show == false);

            if (autoDisableNextTurnButtonAtStart == true)
                nextTurnButton.interactable = false;
        }

        public void SetPlayersTurn(string playerId)
        {
            playersPointsPanel.SetPlayersTurn(playerId);
        }

        /// <summary>
        /// Making the button interactable also activates its GameObject. Disabling interactivity
        /// leaves the button visible but not clickable.
        /// </summary>
        public void SetNextTurnButtonInteractable(bool interactible = true)
        {
            if (interactible)
                SetNextTurnButtonActive(true);

            nextTurnButton.interactable = interactible;
        }

        public void SetNextTurnButtonActive(bool active = true)
        {
            nextTurnButton.gameObject.SetActive(active);
        }

        public void OnEndTurnButtonClicked()
        {
            Game.currentGame.OnEndTurnButtonClicked();
        }

        #endregion

        /// <summary>
        /// Hides all three turn overlays first. Game modes other than MultiplayerVS and
        /// MultiplayerCoop open no game-over panel.
        /// </summary>
        public void ShowMultiplayerGameOverPanel(List<Networking.NetworkPlayer> players)
        {
            ownTurnOverlay.ActivateContent(false);
            lastTurnOverlay.ActivateContent(false);
            otherPlayersTurnOverlay.ActivateContent(false);

            if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
            {
                multiplayerVSGameOverPanel.ShowMultiplayerGameOverPanel(players);
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                multiplayerCoopGameOverPanel.ShowMultiplayerGameOverPanel(players);
            }
        }
    }

}
