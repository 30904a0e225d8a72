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
        public void Lock()
        {
            if (HexMapCamera._hexMapCamera == null)
                return;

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

            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.LockCamera(mask);
            }
            
            //Subscribing always to handle cases of constant change
            PlayerInput.onControlsChanged += OnControlsChangedWhileActive;
        }

        public void Unlock()
        {
            if (HexMapCamera._hexMapCamera == null)
                return;

            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.UnlockCamera();
            }
            
            PlayerInput.onControlsChanged -= OnControlsChangedWhileActive;
        }

        private void OnControlsChangedWhileActive(string device)
        {
            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.LockCamera();
            }
            else
            {
                HexMapCamera._hexMapCamera.UnlockCamera();
            }
        }
    }
}
