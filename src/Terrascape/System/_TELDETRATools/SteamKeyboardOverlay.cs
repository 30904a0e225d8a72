using TerraScape.Gameplay;
using Steamworks;
using Terrascape.Steamworks;
using UnityEngine;

/// <summary>
/// Utility class for Steam virtual keyboard methods
/// </summary>
public static class SteamKeyboardOverlay
{
    private static Callback<FloatingGamepadTextInputDismissed_t> floatingGamepadTextInputDismissed = null;

    /// <summary>
    /// Calls the methods to show Steam's virtual keyboard overlay for gamepads and Steam Deck.
    /// </summary>
    public static bool TryShowFloatingOverlay()
    {
        return TryShowFloatingGamepadTextInput(0, 0, 0, 0);
    }

    /// <summary>
    /// Calls the methods to show Steam's virtual keyboard overlay for gamepads and Steam Deck.
    /// </summary>
    /// <param name="posX">The position of the overlay on the screen, in pixels, X position from the left edge of the screen.</param>
    /// <param name="posY">The position of the overlay on the screen, in pixels, Y position from the top of the screen.</param>
    /// <param name="width">The width of the overlay on the screen, in pixels from Steam's overlay.</param>
    /// <param name="height">The height of the overlay on the screen, in pixels from Steam's overlay.</param>
    public static bool TryShowFloatingOverlay(int posX, int posY, int width, int height)
    {
        return TryShowFloatingGamepadTextInput(posX, posY, width, height);
    }
    
    /// <summary>
    /// Shows the floating on-screen keyboard overlay for gamepads and Steam Deck.
    /// </summary>
    /// <param name="posX">The position of the overlay on the screen, in pixels, X position from the left edge of the screen.</param>
    /// <param name="posY">The position of the overlay on the screen, in pixels, Y position from the top of the screen.</param>
    /// <param name="width">The width of the overlay on the screen, in pixels from Steam's overlay.</param>
    /// <param name="height">The height of the overlay on the screen, in pixels from Steam's overlay.</param>
    /// <returns>Returns true if the Steam overlay was successfully shown, false otherwise.</returns>
    private static bool TryShowFloatingGamepadTextInput(int posX, int posY, int width, int height)
    {
        if (SteamManager.IsSteamProject && SteamManager.Initialized)
        {
            floatingGamepadTextInputDismissed = Callback<FloatingGamepadTextInputDismissed_t>.Create(OnFloatingGamepadTextInputDismissed);
            bool didOpenWindow = SteamUtils.ShowFloatingGamepadTextInput(EFloatingGamepadTextInputMode.k_EFloatingGamepadTextInputModeModeSingleLine, posX, posY, width, height);

            if (didOpenWindow)
            {
                PlayerInput.BlockDeviceChange = true;
                return didOpenWindow;
            }
            else
            {
                floatingGamepadTextInputDismissed = null;
                return didOpenWindow;
            }
        }

        return false;
    }
    
    private static void OnFloatingGamepadTextInputDismissed(FloatingGamepadTextInputDismissed_t pCallback)
    {
        // Clean up the callback.
        floatingGamepadTextInputDismissed = null;
        PlayerInput.BlockDeviceChange = false;
    }
}
