/*
 * Builds the ranked results list for a multiplayer versus game-over screen, shows the match's
 * target score or an endless sign, and lights the medal for the local player's rank.
 * ShowMultiplayerGameOverPanel does its work only while the panel is inactive. It sorts players by
 * points, gives tied players the same rank, and spawns one entry per player plus blank entries up
 * to the connection limit. It then notifies listeners and shows the content. OnStateEnter and
 * OnstateExit pair up to lock the map camera while a gamepad is in use and to follow control
 * changes in between.
 */
using System.Collections.Generic;
using System.Linq;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.Networking;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace TerraScape.UI
{
    public class MultiplayerVSGameOverPanel : Panel, IUiPanelState
    {
        #region public
        /// <summary>
        /// Shown in place of a target score when the map goal is zero or less.
        /// </summary>
        private static string endlessSign = "∞";
        #endregion

        #region protected
        /// <summary>
        /// A medal's position in this list is the rank it marks, with 0 as first place, so
        /// EnableMedal can match rank to index directly.
        /// </summary>
        [SerializeField, Tooltip("MUST be in order gold -> bronze")]
        private List<GameObject> rankingMedals;
        [SerializeField]
        private TextMeshProUGUI headingText;
        [SerializeField]
        private RectTransform playerListContainer;
        [SerializeField]
        private MPVSPlayerEntry playerEntryPrefab;
        [SerializeField]
        private TextMeshProUGUI targetPoints;
        [SerializeField]
        private UnityEvent<List<NetworkPlayer>> onShowGameOverPanel;
        [SerializeField]
        private CameraLockMask cameraLockMask;
        #endregion

        #region private
        #endregion

        #region public_methods
        public void ShowMultiplayerGameOverPanel(List<NetworkPlayer> players)
        {
            // Skipping the work while the panel is already active keeps a repeated call from
            // spawning a second set of entries.
            if(!isActive)
            {
                if (targetPoints != null && GameData.loadedData.GetMultiplayerMapGoal() > 0)
                {
                    targetPoints.text = GameData.loadedData.GetMultiplayerMapGoal().ToString();
                }
                else if (targetPoints != null)
                {
                    targetPoints.text = endlessSign;
                }

                // Descending order puts the leader first, and the ranks below are derived from
                // this order.
                players = players.OrderByDescending(x => x.GetPlayerPoints()).ToList();
                int rankingIndex = 0;

                for (int i = 0; i < players.Count; i++)
                {
                    // The rank only advances when a player has fewer points than the one before,
                    // so tied players share a rank: points 50, 50, 30 give ranks 0, 0, 1.
                    if (i > 0 && players[i].GetPlayerPoints() < players[i - 1].GetPlayerPoints())
                    {
                        rankingIndex++;
                    }

                    GameObject g = Instantiate(playerEntryPrefab.gameObject, playerListContainer);
                    MPVSPlayerEntry playerEntry = g.GetComponent<MPVSPlayerEntry>();
                    playerEntry.SetPlayerData(players[i].playerData, rankingIndex);

                    // Only the local player's rank chooses the medal; a rank beyond the medal
                    // count leaves every medal hidden.
                    if (players[i].GetPlayerId() == Game.currentGame.localPlayer.GetPlayerId())
                    {
                        EnableMedal(rankingIndex);
                    }
                }

                // Pads the list with entries that get no player data, up to maxConnections; with 2
                // players and 4 connections, two blank entries are added.
                for (int i = players.Count; i < NetworkManager._networkManager.maxConnections; i++)
                {
                    GameObject g = Instantiate(playerEntryPrefab.gameObject, playerListContainer);
                }

                RebuildLayout();

                // Listeners receive the sorted list, not the caller's original order.
                onShowGameOverPanel?.Invoke(players);
                SetContentActive(true);
            }
        }

        private void EnableMedal(int rankingIndex)
        {
            for (int i = 0; i < rankingMedals.Count; i++)
            {
                rankingMedals[i].SetActive(rankingIndex == i);
            }
        }

        public void MainMenu()
        {
            GameManager.OpenMainMenu();
        }
        #endregion

        #region protected_methods
        #endregion

        #region private_methods


        /// <summary>
        /// The lock and the subscription made here are undone in OnstateExit.
        /// </summary>
        public void OnStateEnter()
        {
            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.LockCamera(cameraLockMask);
            }

            PlayerInput.onControlsChanged += OnControlsChangedWhileActive;
        }

        public void OnStateUpdate()
        {

        }

        public void OnstateExit()
        {
            if(PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.UnlockCamera();
            }

            PlayerInput.onControlsChanged -= OnControlsChangedWhileActive;
        }

        /// <summary>
        /// Keeps the camera lock in step with the device type while this panel state is active.
        /// </summary>
        private void OnControlsChangedWhileActive(string device)
        {
            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.LockCamera(cameraLockMask);
            }
            else
            {
                HexMapCamera._hexMapCamera.UnlockCamera();
            }
        }
        #endregion
    }
}
