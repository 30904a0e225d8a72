/*
 * Shows one objective's description and progress as a localized line. SetObjective stores the
 * objective, writes the text, rebuilds the listed layouts and subscribes to language changes.
 * UpdateLoca repeats the text and layout steps on each change, and OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using TerraScape.Loca;
using TerraScape.Objectives;
using TerraScape.Settings;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class UnlockObjectiveEntry : MonoBehaviour
    {
        [SerializeField, Tooltip("Will be rebuild in this exact order!")] 
        protected List<RectTransform> forcedRebuildTransforms = new List<RectTransform>();

        [SerializeField] TMPLocalization locaText = default;

        [SerializeField] Image image = default;

        DisplayedObjective objective = default;

        private void OnDestroy()
        {
            CurrentSettings.languageChangeEvent -= UpdateLoca;
        }

        /// <summary>
        /// Rebuilt from the stored objective, so the line shows progress as it is when the language
        /// changes.
        /// </summary>
        private void UpdateLoca()
        {
            string locaInputs = objective.GetDesciption + " " + objective.GetProgressDisplay;

            locaText.SetLoca(locaInputs);


            // Reignite TextMeshProUGUI to resize correctly.
            Helper.ForceRebuildLayouts(forcedRebuildTransforms);
        }

        /// <summary>
        /// Each call subscribes UpdateLoca again, while OnDestroy removes one subscription. Returns
        /// the same string given to SetLoca.
        /// </summary>
        public string SetObjective(DisplayedObjective objective)
        {
            this.objective = objective;

            string locaInputs = this.objective.GetDesciption + " " + this.objective.GetProgressDisplay;

            locaText.SetLoca(locaInputs);

            // Reignite TextMeshProUGUI to resize correctly.
            Helper.ForceRebuildLayouts(forcedRebuildTransforms);

            // We begin to listen for language changes
            CurrentSettings.languageChangeEvent += UpdateLoca;

            return locaInputs;
        }
    }
}
