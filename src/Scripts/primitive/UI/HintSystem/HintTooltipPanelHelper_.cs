/*
 * Fronts the tooltip panel for callers, keeps it hidden while the game is paused and handles
 * tutorial opt-out. Each ShowTooltip overload forwards to the matching panel overload. If settings
 * say the game is paused, it then hides the content through SetPanelState(false), which remembers
 * that the panel had been active. SetPanelState(true) later reactivates it only when that flag is
 * set. OnContinue either advances the global hint manager or, when the toggle has turned tutorial
 * hints off, disables the tutorial hint type and clears pending hints.
 */
using TerraScape.Configs;
using TerraScape.Loca;
using TerraScape.Settings;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public class HintTooltipPanelHelper : MonoBehaviour
    {
        [SerializeField] private HintTooltipPanel tooltipPanel;
        /// <summary>
        /// Set when a pause hides an active panel; cleared by HideTooltip so a later unpause does
        /// not reopen a tooltip that was closed.
        /// </summary>
        private bool tempActiveState;
        
        public void ShowTooltip(string titleLocaID, string textLocaID, LocaTag[] textLocaParams, Vector2 position, bool buttonState = false)
        {
            tooltipPanel.ShowTooltip(titleLocaID, textLocaID, textLocaParams, position, buttonState);


            if (CurrentSettings.isPaused)
                SetPanelState(false);
        }
        
        public void ShowTooltip(string titleLocaID, string textLocaID, LocaTag[] textLocaParams, Vector2 position, HintDirection hintDirection, bool buttonState = false, bool hideGameMenuWhileActive = false, bool dontShowToggleState = false)
        {
            tooltipPanel.ShowTooltip(titleLocaID, textLocaID, textLocaParams, position, hintDirection, buttonState, hideGameMenuWhileActive, dontShowToggleState);

            if (CurrentSettings.isPaused)
                SetPanelState(false);
        }

        public void ShowTooltip(string titleLocaID, string textLocaID, LocaTag[] textLocaParams, Vector2 position, HintDirection hintDirection, Sprite sprite, bool buttonState = false, bool hideGameMenuWhileActive = false, bool dontShowToggleState = false)
        {
            tooltipPanel.ShowTooltip(titleLocaID, textLocaID, textLocaParams, position, hintDirection, sprite, buttonState, hideGameMenuWhileActive, dontShowToggleState);
            
            if (CurrentSettings.isPaused)
                SetPanelState(false);
        }

        public void HideTooltip()
        {
            tempActiveState = false;
            showTutorialHints = true;
            tooltipPanel.HideTooltip();
        }

        public void OnContinue()
        {
            // Example: the toggle sets false, then continue is pressed. The tutorial hint type is
            // switched off and cleared instead of advancing, and the flag stays false until
            // HideTooltip resets it.
            if (!showTutorialHints)
            {
                SetTutorialState(false);
                return;
            }
            GlobalHintManager.OnContinue();
        }

        public void SetTutorialState(bool state)
        {
            GlobalHintManager.SetHintTypeState(HintType.Tutorial, state);
            GlobalHintManager.Clear();
            showTutorialHints = false;
        }
        
        public void SetTutorialToggleState(bool state)
        {
            showTutorialHints = state;
        }

        /// <summary>
        /// Starts true and HideTooltip resets it to true, so a toggle change applies only to the
        /// tooltip currently shown.
        /// </summary>
        private bool showTutorialHints = true;

        public void SetPanelState(bool state)
        {
            if (state)
            {
                // state is true here, so content returns only if a pause hid it. The flag is not
                // cleared, so repeated pause cycles keep restoring the panel until HideTooltip.
                tooltipPanel.ActivateContent(state && tempActiveState, null, true);
                return;
            }

            if (tooltipPanel.isActive)
                tempActiveState = true;
            
            tooltipPanel.ActivateContent(state, null, true);
        }
    }
}
