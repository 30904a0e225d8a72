/*
 * Shows an offered extra card as a selectable button and reports the chosen card stack. SetExtra
 * stores the stack and its config and picks one of three looks: the default icon with name and
 * count, a nested building card for building extras, or a nested extra card for the rest.
 * SelectExtra is one-shot; it disables the button and passes the stored stack to
 * onExtraSelectedCallback. Hover info shows either full building info or the extra's card info.
 */
using MyBox;
using System;
using TerraScape.Configs;
using TerraScape.Loca;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class ExtraSelectionButton : SelectionButton
    {
        public Action<CardStack> onExtraSelectedCallback;

        [SerializeField] private TextMeshProUGUI countText;
        [SerializeField] private bool useDefaultLook;
        [SerializeField] private GameObject defaultLook;
        [SerializeField] private BuildingCardButton buildingCardButton;
        [SerializeField] private BuildingCardButton legendaryBuildingCardButton;
        [SerializeField] private ExtraCardButton extraCardButton;
        /// <summary>
        /// Only visible in the inspector when useDefaultLook is off, which is also the only case in
        /// which ShowInfo reads it.
        /// </summary>
        [SerializeField, ConditionalField(nameof(useDefaultLook), true)] private bool showCompleteBuildingInfoTooltip;
        
        private ExtraCard extra;
        private CardStack extraCardStack;
        
        public void SetExtra(CardStack extraCardStack, float animationDelay = 0f, Action callback = null)
        {
            this.extraCardStack = extraCardStack;

            extra = Configurations._configs.extraCards.GetExtraByType(extraCardStack.cardType);
            // An extra missing from the configuration leaves the button untouched apart from the
            // stored stack.
            if (extra != null)
            {
                if (useDefaultLook)
                {
                    // A missing image falls back to the default deck image; the tint is black and
                    // the count text shows the stack size.
                    var sprite = extra.Image != null ? extra.Image : Configurations._configs.decks.DefaultImage;
                    var tintColor = Color.black;
                    var hideLoca = hideLocaIfIconIsGiven && extra.Image == null;
                    locaText.SetLoca(extra.CardLoca);
                    countText.text = extraCardStack.count.ToString();
                    nameContainer?.gameObject.SetActive(false);
                    button.interactable = true;
                    Show(sprite, tintColor, hideLoca, animationDelay, callback);
                }
                else
                {
                    if (extra.ExtraCategory.IsBuildingExtra())
                    {
                        // A legendary extra uses the legendary card only if that button is
                        // assigned; otherwise the regular building card is used.
                        if (extra.LegendaryBuildingType != LegendaryBuildingType.None && legendaryBuildingCardButton != null)
                        {
                            // The stack carries the extra's building and legendary types with the
                            // offered count; the custom color is passed only when UseCustomColor
                            // is set, otherwise null.
                            legendaryBuildingCardButton.SetDeckBuilding(new BuildingStack(extra.BuildingType, extra.LegendaryBuildingType, extraCardStack.count), extra.UseCustomColor ? extra.CustomColor : null);
                        }
                        else
                        {
                            buildingCardButton.SetDeckBuilding(new BuildingStack(extra.BuildingType, extra.LegendaryBuildingType, extraCardStack.count), extra.UseCustomColor ? extra.CustomColor : null);
                        }
                        
                        // Both nested looks hide the default look and use the base class's delayed
                        // appearance instead of Show.
                        defaultLook.SetActive(false);
                        button.interactable = true;
                        ShowWithAppearDelay(animationDelay, callback);
                    }
                    else
                    {
                        extraCardButton.SetExtraCard(extraCardStack);
                        defaultLook.SetActive(false);
                        button.interactable = true;
                        ShowWithAppearDelay(animationDelay, callback);
                    }
                }
                
                if (showTooltip)
                {
                    tooltipTrigger.OverrideLocaId(extra.CardLoca);
                }
            }
        }

        public void SelectExtra()
        {
            Debug.LogFormat("%% SELECT EXTRA");
            // Only the first call while interactable reports. Clearing pointerHover makes the next
            // info check hide the panel, and a null stack disables the button without reporting.
            if (button.interactable)
            {
                button.interactable = false;
                pointerHover = false;

                if(extraCardStack != null)
                {
                    onExtraSelectedCallback?.Invoke(extraCardStack);
                }
            }
        }
        
        protected override void OnHover(bool hover, PointerEventData eventData, bool isGamepadHoverEmulation = false)
        {
            // Without pointer data the info is placed at the origin; ShowInfo is always asked to
            // show, so pointerHover alone decides.
            Vector3 pos = eventData != null ? eventData.position : Vector3.zero;
            ShowInfo(true, pos);
        }

        private void ShowInfo(bool show, Vector3 position)
        {
            if (showCardInfo)
            {
                if (show && pointerHover)
                {
                    // Full building info is used only for building extras shown as a nested card
                    // with showCompleteBuildingInfoTooltip on. The hide branch repeats this test,
                    // so it hides the entry it showed.
                    if (extra.IsBuildingExtra && !useDefaultLook && showCompleteBuildingInfoTooltip)
                    {
                        CardInfoDynamicPanel.Instance.ShowBuildingInfo(extra.BuildingType, extra.LegendaryBuildingType, position, transform.position, new Vector2(cardInfoOffsetX, cardInfoOffsetY));
                    }
                    else
                    {
                        CardInfoDynamicPanel.Instance.ShowExtraCardInfo(extraCardStack.cardType, position, transform.position, new Vector2(cardInfoOffsetX, cardInfoOffsetY));
                    }
                    return;
                }
                else
                {
                    if (extra.IsBuildingExtra && !useDefaultLook && showCompleteBuildingInfoTooltip)
                    {
                        CardInfoDynamicPanel.Instance.HideBuildingInfo(extra.BuildingType, extra.LegendaryBuildingType);
                    }
                    else
                    {
                        CardInfoDynamicPanel.Instance.HideExtraCardInfo(extraCardStack.cardType);
                    }
                    
                }
                
            }
        }
    }
}
