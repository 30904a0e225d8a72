/*
 * Fills one completion element. Every completion gets its localized text. ObjectiveReward
 * completions also set the icon, secondary icon, amount, tooltip, background colour and highlight.
 * Each optional reference is null-checked, so a prefab can leave a field unassigned to skip that
 * part.
 */
using System.Linq;
using TerraScape.Loca;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Objectives
{
    public class UiObjectiveCompletionElement : MonoBehaviour
    {
        [Header("Texts")]
        [SerializeField] private TMPLocalization textLoca;
        [SerializeField] private TooltipTrigger tooltipTrigger;

        [Header("Amount")]
        [SerializeField] private GameObject amountContainer;
        [SerializeField] private TMPro.TextMeshProUGUI amountField;

        [Header("Icons")]
        [SerializeField] private Image icon;
        [SerializeField] private Image secondaryIcon;

        [Header("Colors")]
        [SerializeField] private Image background;

        [Header("Highlight")]
        [SerializeField] private GameObject highlight;

        public void Initialize(ObjectiveCompletion completion)
        {
            // The branch uses the runtime type, so subclasses of ObjectiveReward also take the
            // reward path.
            if(completion is ObjectiveReward)
            {
                SetReward(completion);
            }
            else
            {
                SetCompletion(completion);
            }
        }

        private void SetCompletion(ObjectiveCompletion completion)
        {
            SetText(completion);
        }

        private void SetReward(ObjectiveCompletion completion)
        {
            SetText(completion);

            var reward = completion as ObjectiveReward;

            SetIcon(reward);
            SetSecondaryIcon(reward);
            SetAmount(reward);
            SetTooltip(reward);
            SetBackgroundColor(reward);
            SetHighlight(reward);
        }

        private void SetText(ObjectiveCompletion completion)
        {
            if (textLoca == null)
                return;

            // A completion that implements IDynamicLocaTags passes its tags as localization
            // parameters; any other completion uses the plain text ID.
            if (completion is IDynamicLocaTags locaTags)
            {
                textLoca.SetLoca(completion.TextLocaID, locaTags.GetLocaTags().ToArray());
            }
            else
            {
                textLoca.SetLoca(completion.TextLocaID);
            }
        }

        private void SetTooltip(ObjectiveReward reward)
        {
            if (tooltipTrigger == null)
                return;

            // The tooltip ID is always overridden, but parameters are only overridden when the
            // reward supplies tags.
            tooltipTrigger.OverrideLocaId(reward.GetTooltipID);

            if (reward is IDynamicLocaTags locaTags)
            {
                tooltipTrigger.OverrideLocaParams(locaTags.GetLocaTags().ToArray());
            }
        }

        private void SetIcon(ObjectiveReward reward)
        {
            // A null reward sprite leaves the prefab's sprite in place.
            if (icon == null || reward.Sprite == null)
                return;

            icon.sprite = reward.Sprite;
        }

        private void SetSecondaryIcon(ObjectiveReward reward)
        {
            if (secondaryIcon == null)
                return;

            // The secondary sprite is assigned even when SpriteVariant is null.
            secondaryIcon.sprite = reward.SpriteVariant;
        }

        private void SetAmount(ObjectiveReward reward)
        {
            if (amountField == null)
                return;

            // Amount must be an integer string here because int.Parse reads it. An amount of 1 or
            // less hides the container, so "1" hides it and "3" shows "3". Without an assigned
            // container the text is always written.
            if (amountContainer != null && int.Parse(reward.Amount) <= 1)
            {
                amountContainer.SetActive(false);
            }
            else
            {
                amountField.text = reward.Amount;
            }
        }

        private void SetBackgroundColor(ObjectiveReward reward)
        {
            if (background == null)
                return;

            // If no colour is supplied, the prefab's background colour stays.
            if (reward.BackgroundColor.HasValue)
            {
                background.color = reward.BackgroundColor.Value;
            }
        }

        private void SetHighlight(ObjectiveReward reward)
        {
            if (highlight == null)
                return;

            // The highlight is switched both on and off to match IsHighlighted.
            highlight.SetActive(reward.IsHighlighted);
        }
    }
}
