/*
 * Shows a highscore objective's localised text and its rating icon. The Tier icon type uses
 * tierSprite and tierBackgroundColor. Any other type switches on the GameObjects listed for the
 * first DisplayedRating with that rating. Text is refreshed through languageChangeEvent whenever
 * the language changes.
 */
using System.Collections.Generic;
using static TerraScape.Configs.Objectives;
using TerraScape.GameEvents;
using TerraScape.Loca;
using TerraScape.Settings;
using TMPro;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class UiHighscoreObjective : UiObjective
    {
        [SerializeField] private List<DisplayedRating> ratings = new List<DisplayedRating>();

        public Sprite tierSprite;
        public Color tierBackgroundColor;


        /// <summary>
        /// Pairs one icon type with the GameObjects to enable when that type is shown.
        /// </summary>
        [System.Serializable]
        private class DisplayedRating
        {
            [SerializeField] private ObjectiveIconType rating;
            [SerializeField] private List<GameObject> activeRatings = new List<GameObject>();

            /// <summary>
            /// Only ever enables objects and never disables them, so objects from an earlier rating
            /// stay active.
            /// </summary>
            public bool ActivateRating(ObjectiveIconType rating)
            {
                if (this.rating == rating)
                {
                    for (int i = 0; i < activeRatings.Count; i++)
                    {
                        activeRatings[i].SetActive(true);
                    }

                    return true;
                }

                return false;
            }
        }

        public override void Initialize(DisplayedObjective objective)
        {
            Objective = objective;

            // Subscribing before the first SetText keeps the text current on later language
            // changes.
            CurrentSettings.languageChangeEvent += SetText;
            SetText();
            SetIcon(Objective.GetIconType);
        }

        public override void SetIcon(ObjectiveIconType objectiveIconType, bool completed = false)
        {
            if (objectiveIconType == ObjectiveIconType.Tier)
            {
                SetCustomIcon(tierSprite);
                SetCustomBackgroundColor(tierBackgroundColor);
                return;
            }

            // The first matching entry wins; the break stops later entries with the same rating
            // from activating.
            for (int i = 0; i < ratings.Count; i++)
            {
                if (ratings[i].ActivateRating(objectiveIconType))
                {
                    RebuildLayout();
                    break;
                }
            }

            // The custom icon is cleared even when no rating matched, so non-Tier types show no
            // sprite.
            SetCustomIcon(null);
        }
    }
}
