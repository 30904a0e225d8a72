/*
 * Drives one title entry in the player profile panel. Initialize sets its text, locks the button
 * while the unlock objective is incomplete, shows a new-title marker from saved profile data and
 * applies the starting selection. Select reports the title to the panel and subscribes Deselect to
 * onTitleDeselect, through which the panel can clear this entry later. Initialize must run first,
 * because the other methods use the panel and config it stores.
 */
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Configs.PlayerConfig;
using TerraScape.Gameplay;
using TerraScape.Loca;

namespace TerraScape.PlayerProfile
{
    public class UiPlayerTitleElement : MonoBehaviour
    {
        [SerializeField] private TMPLocalization locaField;
        [SerializeField] private Button button;
        [SerializeField] private GameObject selectGraphic;
        [SerializeField] private GameObject newlyUnlockedGraphic;

        private PlayerProfilePanel playerProfilePanel;
        private PlayerTitleConfig titleConfig;
        private bool selected = false;

        public void Initialize(PlayerProfilePanel playerProfilePanel, PlayerTitleConfig titleConfig, bool selected)
        {
            this.playerProfilePanel = playerProfilePanel;
            this.titleConfig = titleConfig;
            locaField.SetLoca(titleConfig.LocaID);
            button.onClick.AddListener(Select);
            SetInteractable();
            NewlyUnlocked();
            SetSelection(selected);
        }

        void OnDisable()
        {
            RemoveNewlyUnlocked();
        }

        public void SetLocaID(string id)
        {
            locaField.SetLoca(id);
        }

        public void Select()
        {
            if (!selected)
            {
                selected = true;
                RemoveNewlyUnlocked();
                selectGraphic.SetActive(true);
                // SetTitle runs before this entry subscribes, so any onTitleDeselect raised inside
                // it reaches only entries that were already subscribed.
                playerProfilePanel.SetTitle(this, titleConfig.ID, titleConfig.LocaID);
                playerProfilePanel.onTitleDeselect += Deselect;
            }
        }

        public void Deselect()
        {
            // Removing a handler that was never added does nothing, so the Deselect call made
            // during Initialize is harmless.
            playerProfilePanel.onTitleDeselect -= Deselect;
            selected = false;
            selectGraphic.SetActive(false);
        }

        private void NewlyUnlocked()
        {
            if (MetaProgression.GetPlayerProfileData().IsNewlyUnlockedTitle(titleConfig.ID))
            {
                newlyUnlockedGraphic.SetActive(true);
            }
        }

        private void RemoveNewlyUnlocked()
        {
            // Checking the graphic first means the profile data is changed only once, on the first
            // select or disable after the marker appeared.
            if (newlyUnlockedGraphic.activeSelf)
            {
                newlyUnlockedGraphic.SetActive(false);
                MetaProgression.GetPlayerProfileData().RemoveNewlyUnlockedTitle(titleConfig.ID);
            }
        }

        private void SetSelection(bool selected)
        {
            if (selected)
            {
                Select();
            }
            else
            {
                Deselect();
            }
        }

        private void SetInteractable()
        {
            // An empty UnlockID leaves the title always selectable, and nothing here turns the
            // button back on.
            if (!string.IsNullOrEmpty(titleConfig.UnlockID)
                && !MetaProgression.IsObjectiveCompleted(titleConfig.UnlockID))
            {
                button.interactable = false;
            }
        }
    }
}
