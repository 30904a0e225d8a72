/*
 * Counts buildings the local player has demolished, read from game stats, either across all types
 * or for one configured building type. Creation needs a running game. The optional terra parameter
 * is used whenever it is non-null, regardless of its Active flag.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class DestroyBuildingCounter : ObjectiveCounter, IGroupDescription
    {
        public string GetGroup => "Destroy/";
        [SerializeField] private BuildingCounterParameter buildingCounterParameter;
        
        [SerializeField] private TerraCounterParamter optionalTerraCounterParameter;

        public override bool CanCreate()
        {
            if (Game.currentGame == null) return false;
            if (this.optionalTerraCounterParameter != null) return this.optionalTerraCounterParameter.CanCreate();
            return base.CanCreate();
        }

        protected override int GetCurrentValue()
        {
            if (Game.currentGame == null) return 0;
            
            // Option.Any sums every entry; any other option looks up only the configured building
            // type.
            if (buildingCounterParameter.GetOption == Option.Any)
            {
                return GetAllDemolishedBuildings();
            }
            else
            {
                return GetSpecificDemolishedBuilding();
            }
        }
        /// <summary>
        /// Returns the count of the first entry whose type matches; a null or empty list, or no
        /// match, gives 0.
        /// </summary>
        private int GetSpecificDemolishedBuilding()
        {
            GameStats gameStats = Game.currentGame.localPlayer.GetGameStats();
            if (gameStats.demolishedBuildings == null) return 0;
            if (gameStats.demolishedBuildings.Count <= 0) return 0;
            for (int i = 0; i < gameStats.demolishedBuildings.Count; i++)
            {
                if (gameStats.demolishedBuildings[i].buildingType == buildingCounterParameter.GetBuildingType)
                {
                    return gameStats.demolishedBuildings[i].count;
                }
            }
            return 0;
        }
        /// <summary>
        /// Example: entries with counts 2 and 3 give 5; a null or empty list gives 0.
        /// </summary>
        private int GetAllDemolishedBuildings()
        {
            GameStats gameStats = Game.currentGame.localPlayer.GetGameStats();
            if (gameStats.demolishedBuildings == null) return 0;
            if (gameStats.demolishedBuildings.Count <= 0) return 0;
            int buildingCount = 0;
            for (int i = 0; i < gameStats.demolishedBuildings.Count; i++)
            {
                buildingCount += gameStats.demolishedBuildings[i].count;
            }
            return buildingCount;
        }
        public override List<LocaTag> GetLocaTags()
        {
            List<LocaTag> list = base.GetLocaTags();
            // A building tag is added only in Specific mode, because Any has no single building to
            // name.
            if (buildingCounterParameter.GetOption == Option.Specific)
            {
                string buildingLoca = Configurations._configs.buildings.GetBuildingByType(buildingCounterParameter.GetBuildingType).BuildingLoca;
                list.Add(LocaTags.CreateLocaTagStyle(buildingLoca, LocaTagType.Building));
            }
            return list;
        }
    }
}
