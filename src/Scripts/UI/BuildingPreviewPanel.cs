/*
 * Drives the UI state shown while a building preview is active. Entering arms a placement cooldown
 * and, on gamepad, slows the map camera through a temporary move multiplier. Each update counts
 * the cooldown down, and exiting re-arms it and restores the multiplier. While the state is active
 * it listens for control changes so the multiplier follows the current device, and backing out
 * deselects the current preview.
 */
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Map;
using UnityEngine;
using UnityEngine.InputSystem;
using PlayerInput = TerraScape.Gameplay.PlayerInput;

namespace TerraScape.UI
{
    public class BuildingPreviewPanel : Panel, IUiPanelState
    {
        [SerializeField] float placeCooldown = 0.25f;
        [SerializeField] InputActionReference placeActionReference;

        private float placeTimer = 0f;
        /// <summary>
        /// Stays true for the whole state while the keyboard is in use, because the countdown in
        /// OnStateUpdate only runs for other devices.
        /// </summary>
        private bool hasPlaceCooldown = false;
        public bool HasPlaceCooldown => hasPlaceCooldown;

        [SerializeField] float cameraTempMoveMultiplier = 0.7f;

        public void OnStateEnter()
        {
            hasPlaceCooldown = true;
            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.CameraTempMoveMultiplier = cameraTempMoveMultiplier;
            }
            PlayerInput.onControlsChanged += OnControlsChanged;
        }


        public void OnStateUpdate()
        {
            if (PlayerInput.IsKeyboard)
            {
                return;
            }

            if (hasPlaceCooldown)
            {
                placeTimer += Time.deltaTime;

                // With the default 0.25 s and 60 fps frames of about 0.0167 s, the strict
                // comparison clears the cooldown on the 16th frame, not the 15th.
                if (placeTimer > placeCooldown)
                {
                    placeTimer = 0f;
                    hasPlaceCooldown = false;
                }
            }
        }

        public void OnstateExit()
        {
            placeTimer = 0f;
            hasPlaceCooldown = true;
            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.CameraTempMoveMultiplier = 1f;
            }
            // This removal pairs with the subscription in OnStateEnter, so the handler stops once
            // the state is left.
            PlayerInput.onControlsChanged -= OnControlsChanged;
        }

        void OnControlsChanged(string device)
        {
            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.CameraTempMoveMultiplier = cameraTempMoveMultiplier;
            }
            else
            {
                HexMapCamera._hexMapCamera.CameraTempMoveMultiplier = 1f;
            }
        }

        public override void OnBack()
        {
            Game.currentGame.DeselectCurrentPreview();
        }
    }
}
