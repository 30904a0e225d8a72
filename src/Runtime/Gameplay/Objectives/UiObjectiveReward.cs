/*
 * Represents one reward entry in an objective row. SetValues writes the amount text and either
 * shows the icon with its tooltip ID or hides the icon. UiObjective calls SetColor and
 * CrossFadeAlpha to recolour the entry and to fade it before destroying the row.
 */
using System.Collections.Generic;
using TMPro;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Objectives
{
    public class UiObjectiveReward : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI rewardAmountField;
        [SerializeField] private Image rewardIcon;
        [SerializeField] private List<TextMeshProUGUI> additionalTextFields = new();

        [SerializeField] private TooltipTrigger tooltipTrigger;

        public void SetValues(string rewardAmount, Sprite rewardSprite, string rewardIconTooltipLocaID)
        {
            rewardAmountField.text = rewardAmount;

            // A null sprite hides the icon and leaves the tooltip ID unchanged.
            if(rewardSprite != null)
            {
                rewardIcon.sprite = rewardSprite;

                tooltipTrigger.OverrideLocaId(rewardIconTooltipLocaID);
            }
            else
            {
                rewardIcon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The amount and additional text fields are always recoloured; the icon is skipped when
        /// onlyText is true.
        /// </summary>
        public void SetColor(Color color, bool onlyText = false)
        {
            rewardAmountField.color = color;

            if(!onlyText)
                rewardIcon.color = color;

            for (int i = 0; i < additionalTextFields.Count; i++)
            {
                additionalTextFields[i].color = color;
            }
        }

        /// <summary>
        /// Fades only the amount text and the icon to zero alpha; the additional text fields keep
        /// their alpha.
        /// </summary>
        public void CrossFadeAlpha(float time)
        {
            rewardAmountField.CrossFadeAlpha(0f, time, false);
            rewardIcon.CrossFadeAlpha(0f, time, false);
        }
    }
}
