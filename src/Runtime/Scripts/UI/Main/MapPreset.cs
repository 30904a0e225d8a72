/*
 * Toggle button for a single map config that shows the map's name and icons, plus either scenario
 * quest checkmarks or a tier and highscore, and hands its map to a callback when the toggle turns
 * on. The two Initialize overloads choose which of those panels is visible. Both run the base
 * setup first, then store the config and callback through InitializeMapConfig, then set visibility
 * and rebuild the layout. SetUnlocked switches the icon and background between locked and unlocked
 * looks. MapConfigEquals matches the stored config against map data, and SetUnlocked,
 * MapConfigEquals and Select all rely on the config stored during initialization.
 */
using System;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TerraScape.UI
{
    using Map = TerraScape.Configs.Map;
    public class MapPreset : MapToggleButton
    {
        /// <summary>
        /// When set, the background takes the map config's color instead of the default color
        /// captured by the base Initialize.
        /// </summary>
        [SerializeField] protected bool tintBackground = default;

        #region private vars

        Map mapConfig = null;
        Action<Map> onPresetSelected = null;

        #endregion

        #region public

        /// <summary>
        /// Scenario variant: hides the tier, score, points and ranking elements and shows the quest
        /// container, with one checkmark per completed objective.
        /// </summary>
        public void Initialize(Map mapConfig, Action<Map> onPresetSelected)
        {
            base.Initialize();

            InitializeMapConfig(mapConfig, onPresetSelected);

            tierImage.gameObject.SetActive(false);
            tierContainer.SetActive(false);

            scoreContainer.SetActive(false);
            pointsIcon.SetActive(false);
            for(int i = 0; i < mapRankingTransforms.Length; i++)
                mapRankingTransforms[i].gameObject.SetActive(false);

            // A null or empty objective ID counts as not done, so its checkmark stays hidden and
            // MetaProgression is never queried for it.
            bool mainDone = false;
            if(!string.IsNullOrEmpty(mapConfig.ObjectiveMainQuestsID))
                mainDone = MetaProgression.IsObjectiveCompleted(mapConfig.ObjectiveMainQuestsID);
            bool optionalDone = false;
            if(!string.IsNullOrEmpty(mapConfig.ObjectiveOptionalQuestsID))
                optionalDone = MetaProgression.IsObjectiveCompleted(mapConfig.ObjectiveOptionalQuestsID);
            scenarioQuestsMainCheck.SetActive(mainDone);
            scenarioQuestsOptionalCheck.SetActive(optionalDone);
            scenarioQuestsContainer.SetActive(true);

            if(tintBackground) backgroundImage.color = mapConfig.Color;

            // The layout is rebuilt now and again at end of frame, but the second pass only runs
            // while the object is active in the hierarchy.
            RebuildLayout();
            if(gameObject.activeInHierarchy) StartCoroutine(RebuildLayoutAtEndOfFrame());
        }

        /// <summary>
        /// Highscore variant: shows the score container according to showScore, fills in the tier
        /// and highscore from the data, and hides the scenario quests.
        /// </summary>
        public void Initialize(Map mapConfig, TierHighscoreEntryData tierHighscoreData, bool showScore, Action<Map> onPresetSelected)
        {
            base.Initialize();

            InitializeMapConfig(mapConfig, onPresetSelected);

            scoreContainer.SetActive(showScore);
            if(tierHighscoreData != null)
            {
                TierType tierType = tierHighscoreData?.tier ?? TierType.None;
                SetTier(tierType);
                SetHighscore(tierHighscoreData.highscore);

                // The tooltip gets the tier's loca id when a tier config exists for the type;
                // otherwise the override is set to null.
                Tier tier = Configurations._configs.tiers.GetTierByType(tierType);
                if(tier != null)
                {
                    tierTooltip.OverrideLocaId(tier.TierLoca);
                }
                else
                {
                    tierTooltip.OverrideLocaId(null);
                }
            }
            else
            {
                // With no data, a highscore of 0 hides the highscore label and TierType.None hides
                // the tier container.
                SetHighscore(0);
                SetTier(TierType.None);
            }

            scenarioQuestsContainer.SetActive(false);

            if(tintBackground) backgroundImage.color = mapConfig.Color;

            RebuildLayout();
            if(gameObject.activeInHierarchy) StartCoroutine(RebuildLayoutAtEndOfFrame());
        }

        /// <summary>
        /// Stores the config and callback that SetUnlocked, MapConfigEquals and Select read later,
        /// and fills in the name and both icon sprites.
        /// </summary>
        private void InitializeMapConfig(Map mapConfig, Action<Map> onPresetSelected)
        {
            this.mapConfig = mapConfig;
            this.onPresetSelected = onPresetSelected;
            nameLoca.SetLoca(mapConfig.Loca);
            mapIcon.sprite = mapConfig.MapIcon;
            mapIconLocked.sprite = mapConfig.MapIconLocked;
        }

        /// <summary>
        /// A null or empty ID means there is no requirement, so the map counts as unlocked.
        /// </summary>
        public bool IsUnlocked(string metaUniqueID)
        {
            if(string.IsNullOrEmpty(metaUniqueID)) return true;

            return MetaProgression.IsObjectiveCompleted(metaUniqueID);
        }

        /// <summary>
        /// The base method is not called here, so the toggle's interactable state is left
        /// unchanged.
        /// </summary>
        public override void SetUnlocked(bool unlocked, string unlockId)
        {
            this.unlockId = unlockId;

            isUnlocked = unlocked;

            RebuildLayout();
            if(gameObject.activeInHierarchy) StartCoroutine(RebuildLayoutAtEndOfFrame());

            mapIcon.gameObject.SetActive(unlocked);
            lockedRect.gameObject.SetActive(!unlocked);
            if(unlocked)
            {
                // When unlocked, the background shows the map's tint or the default color captured
                // at initialization; the locked color replaces either one.
                backgroundImage.color = tintBackground ? mapConfig.Color : defaultBackgroundColor;
            }
            else
            {
                backgroundImage.color = lockedBackgroundColor;
            }
        }

        /// <summary>
        /// Returns false until a config is stored; once one is stored, mapData is dereferenced, so
        /// it must not be null.
        /// </summary>
        public bool MapConfigEquals(MapData mapData)
        {
            return mapConfig != null && mapConfig.MapSize ==  mapData.mapSize && mapConfig.MapShape == mapData.mapShape && mapConfig.LandscapeType == mapData.landscape;
        }

        #endregion

        /// <summary>
        /// Only the switch to on triggers selection; turning the toggle off does nothing.
        /// </summary>
        protected override void OnToggleValueChange(bool toggled)
        {
            if(toggled)
            {
                Select();
            }
        }

        public void Select()
        {
            onPresetSelected?.Invoke(mapConfig);
        }
    }
}
