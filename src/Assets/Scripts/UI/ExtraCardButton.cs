/*
 * Shows an extra card in the hand and forwards use and recycling to the current game. SetExtraCard
 * reads the card's config and passes its image, texts, count and recycle points to the base
 * CardButton. SelectCard and Recyle act on that stored card, so SetExtraCard must run first.
 * ShowInfo picks the dynamic or the static info panel depending on whether the hover is emulated
 * by a gamepad.
 */
using MyBox;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class ExtraCardButton : CardButton
    {
        [SerializeField] private bool showName = true;
        
        private ExtraCard extra;

        [Header("Gamepad Hover Behaviour")]
        [SerializeField] private bool showDynamicCardInfoOnGamepadHoverEmulation;
        /// <summary>
        /// Only visible in the inspector while the dynamic option is off.
        /// </summary>
        [SerializeField, ConditionalField(nameof(showDynamicCardInfoOnGamepadHoverEmulation), true)] bool showStaticCardInfoOnGamepadHoverEmulation = true;
        
        /// <summary>
        /// The buildings container is not used; this only forwards to SetExtraCard.
        /// </summary>
        public void Intialize(CardStack cardStack, RectTransform buildingsContainer)
        {
            SetExtraCard(cardStack);
        }

        public void SetExtraCard(CardStack cardStack)
        {
            extra = Configurations._configs.extraCards.GetExtraByType(cardStack.cardType);
            if (extra != null)
            {
                // The name text is empty only when the card has an image and showName is off.
                var loca = extra.Image == null || showName ? extra.CardLoca : "";
                // Negative recycle points display as 0; for example, -2 becomes "0".
                var paidRecyclePoints = Mathf.Max(extra.RecyclePoints, 0).ToString(); 
                SetData(extra.Image, extra.CardName, loca, extra.CardTooltip, cardStack.count, paidRecyclePoints, true, cardStack.infinite);
            }
        }

        public override void SelectCard()
        {
            // Nothing happens while the panel dependencies do not allow the building preview panel
            // to open.
            if (!UiPanelDependencies.CanOpen(typeof(BuildingPreviewPanel)))
                return;

            Game.currentGame.OnExtraCardSelected(extra.CardType);
        }

        public void Recyle()
        {
            Recyle(1);
        }
        
        public override void Recyle(int count = 1)
        {
            // Runs only when the base count is above zero; the requested count is clamped, so -3
            // is sent to the game as 0.
            if (this.count > 0)
            {
                base.Recyle();
                count = Mathf.Max(count, 0);
                Game.currentGame.RecycleExtra(extra.CardType, count);
            }
        }

        public override void ShowInfo(bool show, Vector3 position, bool isGamepadHoverEmulation)
        {
            // Mouse hovers, and gamepad hovers with the dynamic option set, use the dynamic panel
            // at the pointer. Other gamepad hovers use the static panel if allowed. Either way,
            // hiding is skipped while the card is selected and showTooltipWhileSelected is set.
            if(!isGamepadHoverEmulation || showDynamicCardInfoOnGamepadHoverEmulation)
            {
                if (showCardInfo)
                {
                    if (show && cardInfoPointerHover)
                    {
                        CardInfoDynamicPanel.Instance.ShowExtraCardInfo(extra.CardType, position, transform.position, new Vector2(cardInfoOffsetX, cardInfoOffsetY));
                    }
                    else if(!showTooltipWhileSelected || !isSelected)
                    {
                        CardInfoDynamicPanel.Instance.HideExtraCardInfo(extra.CardType);
                    }
                }
            }
            else if(isGamepadHoverEmulation && showStaticCardInfoOnGamepadHoverEmulation)
            {
                if (showCardInfo)
                {
                    if (show && cardInfoPointerHover)
                    {
                        CardInfoStaticPanel.Instance.ShowExtraCardInfo(extra.CardType);
                    }
                    else if (!showTooltipWhileSelected || !isSelected)
                    {
                        CardInfoStaticPanel.Instance.HideExtraCardInfo(extra.CardType);
                    }
                }
            }
        }

    }
}
