/*
 * Drives one filter button for a notification type. OnInitialize adds the click listener and
 * restores the on/off state from a space-separated string. A click flips the state, asks the
 * history panel to refresh its shown entries, and recolors the button. OnInitialize must run
 * before any click, because it fetches the Image that recoloring uses.
 */
using MyBox;
using System;
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class NotificationFilterToggle : MonoBehaviour
    {
        [SerializeField]
        NotificationType notificationType = NotificationType.NONE;
        [SerializeField] NotificationHistoryPanel notificationHistoryPanel;
        [SerializeField] LogPanel multiplayerLogPanel;
        [SerializeField] Button button;
        [SerializeField] Color activeColor;
        [SerializeField] Color inactiveColor;

        bool state;
        Image buttonImage;

        public NotificationType NotificationType => notificationType;
        public bool State => state;

        /// <summary>
        /// Each code is the type's cached value string followed by 1 for on or 0 for off; if that
        /// string is "3", the codes are "31" and "30".
        /// </summary>
        public string ActiveStateCode => $"{notificationType.ToValueStringCached()}1";
        public string InActiveStateCode => $"{notificationType.ToValueStringCached()}0";

        public void OnInitialize(string states)
        {
            button.onClick.AddListener(OnClick);
            state = true;
            buttonImage = button.GetComponent<Image>();
            SetState(states);
        }

        private void SetState(string statesString)
        {
            // The first token that equals either code decides the state; with no match, state
            // stays true and the color is not updated.
            foreach (var stateString in statesString.Split(" ", StringSplitOptions.RemoveEmptyEntries))
            {
                if(stateString == ActiveStateCode || stateString == InActiveStateCode)
                {
                    state = stateString == ActiveStateCode ? true : false;
                    UpdateImageColor();
                    return;
                }
            }
        }

        void OnDestroy()
        {
            if (button)
            {
                // The check skips removal when the button is already destroyed.
                button.onClick.RemoveListener(OnClick);
            }
        }

        void OnClick()
        {
            state = !state;

            if (notificationHistoryPanel != null)
            {
                notificationHistoryPanel.UpdateShownEntries();
            }

            UpdateImageColor();
        }

        void UpdateImageColor()
        {
            buttonImage.color = state ? activeColor : inactiveColor;
        }
    }
}
