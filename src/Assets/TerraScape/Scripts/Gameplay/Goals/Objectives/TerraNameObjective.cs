/*
 * Highscore objective whose title is empty and whose description is the localized current map
 * name, with an optional localized prefix. Initialize sets the type and builds the UI element
 * without calling the base Initialize. CanCreate lets the first active parameter object decide,
 * checked in a fixed order.
 */
using TerraScape.GameEvents;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class TerraNameObjective : DisplayedObjective, ICanCreateGameEvent
    {
        [SerializeField]
        private ChallengeMapCounterParameter challengeMapParameter;

        [SerializeField]
        private TerraCounterParamter terraCounterParamter;

        [SerializeField]
        private MpTerraCounterParamter mpTerraCounterParamter;
        
        public override void Initialize()
        {
            // Type must be set before CreateUiElement, since the element is chosen by Type.
            Type = ObjectiveType.Highscore;
            CreateUiElement();
        }

        protected override void CreateUiElement()
        {
            uiObjective = CreateElementByType(Type);
            uiObjective.Initialize(this);

        }

        public bool CanCreate()
        {
            // No running game means false, because the description needs currentGame's map info.
            if(Gameplay.Game.currentGame == null)
                return false;

            // Order is challengeMapParameter, terraCounterParamter, then mpTerraCounterParamter;
            // only the first active one is asked, and if none is active the result is false.
            if (challengeMapParameter.Active)
            {
                return challengeMapParameter.CanCreate();
            }
            else if (terraCounterParamter.Active)
            {
                return terraCounterParamter.CanCreate();
            }
            else if (mpTerraCounterParamter.Active)
            {
                return mpTerraCounterParamter.CanCreate();
            }

            return false;
        }

        private string GetOnlyTerraName()
        {
            var mapName = LocaDB.Get(Gameplay.Game.currentGame.currentMapInfo.Loca, Settings.CurrentSettings.currentLanguage);
            // Building the description also resets the icon type to Normal each time.
            GetIconType = Configs.Objectives.ObjectiveIconType.Normal;
            return GetPreText() + mapName;
        }

        private string GetPreText()
        {
            // For example, if descriptionID resolves to "Map:", the description becomes "Map: "
            // plus the map name; a null or empty ID gives the map name alone.
            if (!string.IsNullOrEmpty(descriptionID))
            {
                return LocaDB.Get(descriptionID, Settings.CurrentSettings.currentLanguage) + " ";
            }
            return string.Empty;
        }

        public override string CreateTitle()
        {
            // All visible text comes from CreateDescription.
            return string.Empty;
        }

        public override string CreateDescription()
        {
            return GetOnlyTerraName();
        }
    }
}
