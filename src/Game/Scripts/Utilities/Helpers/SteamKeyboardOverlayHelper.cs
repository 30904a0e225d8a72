using UnityEngine;

/// <summary>
/// Utility class for quick usage of the Steam Keyboard Overlay
/// </summary>
public class SteamKeyboardOverlayHelper : MonoBehaviour
{
    /// <summary>
    /// Simple method to show the steam keyboard overlay.
    /// </summary>
    public void ShowFloatingOverlay()
    {
        SteamKeyboardOverlay.TryShowFloatingOverlay();
    }
}
