/*
 * One statistics row: a localized label, a value text and an optional tooltip. The row rebuilds
 * its layout only when the label id or the value actually changes.
 */
using System.Collections.Generic;
using TerraScape.Loca;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;

namespace TerraScape.UI
{
    public class StatisticEntry : MonoBehaviour
    {
        [SerializeField] private TMPLocalization statsLoca;
        [SerializeField] private TextMeshProUGUI valueField;
        [SerializeField] private TooltipTrigger tooltipTrigger;

        [SerializeField] private List<RectTransform> rebuildTransforms = new List<RectTransform>();

        /// <summary>
        /// Both caches start empty, so a first call with an empty id or value counts as unchanged
        /// for that part.
        /// </summary>
        private string locaID = string.Empty;
        private string value = string.Empty;

        /// <summary>
        /// statsLocaId must not be null, because Equals is called on it. Style tags are applied
        /// only when the id changes, so new tags with the same id are ignored. At most one rebuild
        /// happens, even when both parts change.
        /// </summary>
        public void SetValues(string statsLocaId, string value, LocaTag[] styleTags)
        {
            bool rebuild = false;

            if (!statsLocaId.Equals(this.locaID))
            {
                rebuild = true;

                locaID = statsLocaId;
                statsLoca.SetLoca(statsLocaId, styleTags);
            }
            
            if (this.value != value)
            {
                rebuild = true;

                this.value = value;
                valueField.text = value;
            }

            if (rebuild)
            {
                Helper.ForceRebuildLayouts(rebuildTransforms);
            }
        }

        /// <summary>
        /// A null or empty id hides the tooltip whatever state says. Otherwise state sets its
        /// visibility, and the id is still applied when state is false.
        /// </summary>
        public void SetTooltip(string locaID, bool state)
        {
            if (string.IsNullOrEmpty(locaID))
            {
                tooltipTrigger.gameObject.SetActive(false);
                return;
            }
            
            tooltipTrigger.gameObject.SetActive(state);
            tooltipTrigger.OverrideLocaId(locaID);
        }
    }
}
