/*
 * Defines InfluenceInfo, a value type holding display data for one influence entry, and a
 * CardInfoPanel subclass used as a singleton. Awake assigns the instance, a scene search finds it
 * if it is read before then, and OnDestroy resets it. From Start until it is destroyed, the panel
 * listens for language changes. When combineInfluences is set, it redraws the building or extra
 * card currently shown so that its texts follow the new language.
 */
using UnityEngine;
using UnityEngine.UI;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;

using Settings = TerraScape.Settings.CurrentSettings;
using DescriptionInfing = System.ValueTuple<string, string>;


namespace TerraScape.UI
{
    public struct InfluenceInfo
    {
        public InfluenceType type;
        public string locaId;
        public string deckLocaId;
        public string tooltipLocaId;
        public Sprite image;
        public int points;
        public bool isUnlocked;
        public bool isHighlighted;
        public bool isMarked;

        /// <summary>
        /// The optional arguments default to unhighlighted, unmarked and unlocked. infoLocaId is
        /// stored in the deckLocaId field.
        /// </summary>
        public InfluenceInfo(InfluenceType type, string locaId, string tooltipLocaId, Sprite image, int points, bool isHighlighted = false, bool isMarked = false, bool isUnlocked = true, string infoLocaId = null)
        {
            this.type = type;
            this.locaId = locaId;
            deckLocaId = infoLocaId;
            this.tooltipLocaId = tooltipLocaId;
            this.image = image;
            this.points = points;
            this.isUnlocked = isUnlocked;
            this.isHighlighted = isHighlighted;
            this.isMarked = isMarked;
        }
    }

    public class CardInfoStaticPanel : CardInfoPanel
    {

        private static CardInfoStaticPanel instance = null;
        public static CardInfoStaticPanel Instance
        {
            get
            {
                // The scene search runs only while the cached reference is null, such as before
                // Awake or after OnDestroy.
                if (instance == null)
                    instance = FindObjectOfType<CardInfoStaticPanel>();
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnLanguageChange()
        {
            if(combineInfluences)
            {
                // Buildings come first: the extra card is redrawn only when no building type is
                // set, and with neither set nothing happens.
                if (currentBuildingType != TerraScape.Configs.BuildingType.None)
                {
                    ShowBuildingInfo(currentBuildingType, currentLegendaryBuildingType);
                }
                else if(currentExtraCardType != TerraScape.Configs.ExtraCardType.None)
                {
                    ShowExtraCardInfo(currentExtraCardType);
                }
            }
        }

        public override void Start()
        {
            base.Start();
            // The handler is added in Start and removed in OnDestroy, so the event does not keep
            // calling a destroyed panel.
            Settings.CurrentSettings.languageChangeEvent += OnLanguageChange;
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            instance = null;
            Settings.CurrentSettings.languageChangeEvent -= OnLanguageChange;
        }
    }
}
