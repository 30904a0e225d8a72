/*
 * Fills the cooperative game-over screen with one entry per player, placed under
 * playerListContainer, with a separator between neighbouring entries. For the local player only,
 * it works out the reached tier from that player's points and shows the tier's icon, colour and
 * text, or a no-tier text and a hidden tier container. After the entries are created, a coroutine
 * rebuilds the layout across three ends of frame. As a UI state it locks the map camera while a
 * gamepad is in use, and keeps that lock in step with control changes until the state is exited.
 */
using System.Collections;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Map;
using TerraScape.Networking;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class MultiplayerCoopGameOverPanel : Panel, IUiPanelState
    {
        #region public
        #endregion

        #region protected
        [SerializeField]
        protected GameObject tierContainer;
        [SerializeField]
        private Image tierImage;
        [SerializeField]
        protected Image tierBackground;
        [SerializeField]
        private TMPLocalization tierLoca;
        [SerializeField]
        private RectTransform playerListContainer;
        [SerializeField]
        private MPCoopPlayerEntry playerEntryPrefab;
        [SerializeField]
        private GameObject seperatorPrefab;
        [SerializeField]
        private CameraLockMask cameraLockMask;
        #endregion

        #region private
        /// <summary>
        /// Entries created by ShowMultiplayerGameOverPanel. The delayed rebuild coroutine walks
        /// this list.
        /// </summary>
        private List<MPCoopPlayerEntry> playerEntries = new List<MPCoopPlayerEntry>();
        #endregion

        #region public_methods
        public void ShowMultiplayerGameOverPanel(List<NetworkPlayer> players)
        {
            // The panel is filled only when it is not already showing, so a second call while it
            // is open creates no extra entries.
            if (!isActive)
            {
                SetContentActive(true);

                for (int i = 0; i < players.Count; i++)
                {
                    // A separator goes before every entry except the first. For example, three
                    // players give entry, separator, entry, separator, entry.
                    if (i > 0 && seperatorPrefab != null)
                    {
                        Instantiate(seperatorPrefab, playerListContainer);
                    }

                    MPCoopPlayerEntry playerEntry = Instantiate(playerEntryPrefab, playerListContainer);
                    playerEntry.SetPlayerData(players[i].playerData, players[i].playerGameData);

                    playerEntries.Add(playerEntry);

                    // Only the local player's points decide which tier is shown. Other players
                    // just get their entry.
                    if(players[i].GetPlayerId() == Game.currentGame.localPlayer.GetPlayerId())
                    {
                        // The tier is computed with the default game-speed multiplier, not with a
                        // per-game speed.
                        MapTier reachedTier = GameHelper.GetCurrentReachedTierFromPoints(players[i].GetCurrentPoints(), GameData.defaultGameSpeedPointsMultiplier);

                        if (reachedTier.tierType != TierType.None)
                        {
                            Tier tier = Configurations._configs.tiers.GetTierByType(reachedTier.tierType);

                            if (tierImage != null)
                            {
                                tierImage.sprite = tier.Icon;
                            }

                            if (tierBackground != null)
                            {
                                tierBackground.color = tier.BackgroundColor;
                            }
                            tierLoca.SetLoca(tier.TierLoca);
                        }
                        else
                        {
                            // When no tier was reached, the icon container is hidden and the text
                            // switches to the no-tier localization instead.
                            tierContainer.gameObject.SetActive(false);
                            tierLoca.SetLoca(Configurations._configs.tiers.NoTierLoca);
                        }
                    }
                }
                RebuildLayout();
                // An immediate rebuild runs first, and a second pass follows once entry sizes are
                // known in later frames.
                StartCoroutine(RebuildLayoutAtEndOfFrameCoroutine());
            }
        }

        /// <summary>
        /// Rebuilds the entries, then the panel, then the entries again, waiting for the end of a
        /// frame before each pass. This gives each pass sizes that the previous pass has already
        /// settled.
        /// </summary>
        private IEnumerator RebuildLayoutAtEndOfFrameCoroutine()
        {
            yield return new WaitForEndOfFrame();

            for (int i = 0; i < playerEntries.Count; i++)
            {
                playerEntries[i].RebuildLayout();
            }

            yield return new WaitForEndOfFrame();
            RebuildLayout();

            yield return new WaitForEndOfFrame();

            for (int i = 0; i < playerEntries.Count; i++)
            {
                playerEntries[i].RebuildLayout();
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

        #endregion

        /// <summary>
        /// The camera is locked only if a gamepad is active on entry. The control-change handler
        /// keeps the lock correct from then on.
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
            // The unlock is also conditional on a gamepad, so entering and leaving with a mouse
            // leaves the camera alone.
            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.UnlockCamera();
            }

            // This removes the subscription made in OnStateEnter. The handler would otherwise keep
            // toggling the camera lock after the panel has closed.
            PlayerInput.onControlsChanged -= OnControlsChangedWhileActive;
        }

        /// <summary>
        /// Locks the camera when input switches to a gamepad and unlocks it otherwise. The device
        /// string is not used.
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
    }
}
