using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Map
{
    /// <summary>
    /// Helper class used to lock/unlock the hex map camera, while taking into account the current input types.
    /// When using a gamepad, it will be locked, else not
    /// </summary>
    public sealed class HexMapCameraLocker
    {
        /// <summary>
        /// Kept so that a later switch back to gamepad re-applies the same lock set.
        /// </summary>
        private CameraLockMask _mask;

        public void Lock()
        {
            if (HexMapCamera._hexMapCamera == null)
                return;

            // The full lock is stored so the control-change handler can restore it.
            _mask = new CameraLockMask();
            _mask.Lock();

            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.LockCamera();
            }
            
            //Subscribing always to handle cases of constant change
            PlayerInput.onControlsChanged += OnControlsChangedWhileActive;
        }
        
        public void Lock(CameraLockMask mask)
        {
            if (HexMapCamera._hexMapCamera == null)
                return;

            _mask = mask;

            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.LockCamera(mask);
            }
            
            //Subscribing always to handle cases of constant change
            PlayerInput.onControlsChanged += OnControlsChangedWhileActive;
        }

        public void Unlock()
        {
            // Detached before the camera check so the handler is removed even when the camera is
            // gone.
            PlayerInput.onControlsChanged -= OnControlsChangedWhileActive;

            if (HexMapCamera._hexMapCamera == null)
                return;

            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.UnlockCamera();
            }
        }

        /// <summary>
        /// While active, other input types unlock the camera, and a gamepad restores the stored
        /// mask.
        /// </summary>
        private void OnControlsChangedWhileActive(string device)
        {
            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.LockCamera(_mask);
            }
            else
            {
                HexMapCamera._hexMapCamera.UnlockCamera();
            }
        }
    }
}
