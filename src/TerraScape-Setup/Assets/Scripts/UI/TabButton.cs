/*
 * Drives one tab of a tab bar. A click only raises onclickEvent; listeners then call
 * SelectAndShow, which restyles the Button as selected or not and shows or hides its TabPanel, an
 * optional extra Panel and extra transforms. Start adds the click listener and hooks the
 * TabPanel's deactivate callback so onPanelDisabled fires when that panel closes. It also
 * snapshots the Button's Inspector colors and sprites. Select swaps between those snapshots, so
 * the snapshot must exist before any restyling overwrites normalColor or highlightedSprite.
 */
using System;
using System.Collections.Generic;
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    [RequireComponent(typeof(Button))]
    public class TabButton : MonoBehaviour
    {
        /// <summary>
        /// When false, Select only records isSelected and leaves the Button's look unchanged.
        /// </summary>
        [SerializeField] bool keepSelected = true;

        [SerializeField] TabPanel tabPanel = default;
        [SerializeField] Panel additionalPanel = default;
        [SerializeField] List < RectTransform> additionalTransforms = new List<RectTransform>();

        /// <summary>
        /// Makes SaveColors keep the first snapshot; a later read would pick up the values that
        /// Select has already swapped in.
        /// </summary>
        private bool colorsSaved = false;
        private Color normalColor = default;
        private Color selectedColor = default;
        private Sprite normalSprite = default;
        private Sprite selectedSprite = default;

        public bool isSelected { get; private set; }

        public Button button => GetComponent<Button>();
        public TabPanel TabPanel => tabPanel;

        public event Action<TabButton> onclickEvent;
        public event Action<TabButton> onPanelDisabled;

       public void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);

            if (tabPanel != null)
            {
                tabPanel.AddDeactivateCallback(OnPanelDisabled);
            }
            SaveColors();
        }
        
        /// <summary>
        /// Called from both Start and Select, so a Select that runs before Start still captures the
        /// original values.
        /// </summary>
        private void SaveColors()
        {
            if (!colorsSaved)
            {
                ColorBlock colorBlock = button.colors;	
                normalColor = colorBlock.normalColor;
                selectedColor = colorBlock.selectedColor;
                
                SpriteState spriteState = button.spriteState;
                // The highlighted sprite is taken as the unselected look because Select writes its
                // swap target into highlightedSprite.
                normalSprite = spriteState.highlightedSprite;
                selectedSprite = spriteState.selectedSprite;
                
                colorsSaved = true;
            }
		}

        /// <summary>
        /// Clears both events so subscribers are not held by a destroyed button, and removes the
        /// listener added in Start.
        /// </summary>
        private void OnDestroy()
        {
            onclickEvent = null;
            onPanelDisabled = null;

            GetComponent<Button>().onClick.RemoveListener(OnClick);
        }

		public void SelectAndShow(bool select = true, bool isToggled = false, Action onContentDeactivated = null)
        {
            // A TabPanel that refuses to open blocks both restyling and showing, even when
            // deselecting.
            if (tabPanel != null && !tabPanel.CanOpen()) { return; }

            Select(select);
            ShowContent(select, isToggled, onContentDeactivated);
        }

        public void Select(bool select = true)
        {   
            isSelected = select;
            SaveColors();

            if (keepSelected)
            {
                Button btn = button;
                bool interactable = btn.interactable;
                switch (btn.transition)
                {
                    case UnityEngine.UI.Selectable.Transition.ColorTint:

                        // Only normalColor is replaced, so a selected tab keeps its selected tint
                        // after focus moves away.
                        Color targetColor = select ? selectedColor : normalColor;
                        ColorBlock colorBlock = btn.colors;
                        colorBlock.normalColor = targetColor;
                        // Turning the Button off and on again makes it reapply its transition with
                        // the new colors.
                        btn.colors = colorBlock;

                        // Color Feedback
                        btn.enabled = false;
                        btn.enabled = true;
                        break;

                    case UnityEngine.UI.Selectable.Transition.SpriteSwap:
                        // The target goes into both highlightedSprite and the Image, so the look
                        // holds whether or not the pointer is over the button.
                        Sprite targetSprite = select ? selectedSprite : normalSprite;
                        SpriteState spriteState = btn.spriteState;
                        spriteState.highlightedSprite = targetSprite;
                        btn.spriteState = spriteState;

                        //Fix deselection of unhighlighted sprites
                        btn.image.overrideSprite = targetSprite;
                        btn.image.sprite = targetSprite;
                        break;
                }

                // always call these methods at the end to show the changes
                btn.interactable = false;
                btn.interactable = interactable;
            }
   
        }

        /// <summary>
        /// The ordering path is for deselecting while the additional panel is interactable. With
        /// isToggled, the TabPanel and the extra transforms are hidden only in the callback passed
        /// to additionalPanel.ActivateContent. Otherwise they are hidden at once. In every other
        /// case, the additional panel, TabPanel and transforms are set to select directly.
        /// </summary>
        public void ShowContent(bool select = true, bool isToggled = false, Action onContentDeactivated = null)
        {
            if (!select && additionalPanel != null && additionalPanel.IsPanelInteractable())
            {
                // if we are a toggled tab button, deactivate the tab content once the additional panel is done
                if (isToggled)
                {
                    additionalPanel.ActivateContent(select, callback: () =>
                    {
                        // call the currentTabButton's deactivate event
                        if (tabPanel != null && tabPanel.isActive != select)
                        {
                            tabPanel.ActivateContent(select, onContentDeactivated);
                        }

                        // also deactivate the additional elements
                        foreach (var transform in additionalTransforms) transform.gameObject.SetActive(select);
                    });
                }
                else
                {
                    // call the currentTabButton's deactivate event
                    if (tabPanel != null && tabPanel.isActive != select)
                    {
                        tabPanel.ActivateContent(select, onContentDeactivated);
                    }

                    // also deactivate the additional elements
                    foreach (var transform in additionalTransforms) transform.gameObject.SetActive(select);
                }
            }
            else
            {
                if (additionalPanel != null)
                {
                    additionalPanel.ActivateContent(select);
                }

                // The isActive check skips a TabPanel already in the wanted state; without it,
                // TabPanel.ActivateContent would run onDeactivateImmediate and its deactivate
                // callback again.
                if (tabPanel != null && tabPanel.isActive != select)
                {
                    tabPanel.ActivateContent(select, onContentDeactivated);
                }

                foreach (var transform in additionalTransforms) transform.gameObject.SetActive(select);
            }


        }

        /// <summary>
        /// Automatic mode keeps the button reachable by keyboard or gamepad; None takes it out of
        /// navigation.
        /// </summary>
        public void SetNavigationState(bool state)
        {
            Navigation navigation = Navigation.defaultNavigation;
            navigation.mode = state ? Navigation.Mode.Automatic : Navigation.Mode.None;
            button.navigation = navigation;
        }

        private void OnClick()
        {
            onclickEvent?.Invoke(this);
        }

        /// <summary>
        /// Reached through the TabPanel deactivate callback registered in Start.
        /// </summary>
        private void OnPanelDisabled()
		{
            onPanelDisabled?.Invoke(this);
		}

    }
}
