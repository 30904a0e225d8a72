/*
 * Reads the local player's building statistics from the game stats and turns them into objective
 * progress, either for one configured building type or across all types. The parameter chooses
 * what counts: build count, overall points or highest points. When highest points are used,
 * ReachedCounter keeps Progress at the best value seen so far instead of deferring to the base, so
 * a later lower reading does not reduce it. Creation needs a running game, and an active terra
 * parameter decides creation when present.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class PlaceBuildingCounter : ObjectiveCounter, IGroupDescription
    {
        [SerializeField]
        private BuildingCounterParameter buildingCounterParameter;

        [SerializeField]
        private TerraCounterParamter optionalTerraMapParameter = null;

        public string GetGroup => "Building/Old/";
        
        public override bool CanCreate()
        {
            if (Game.currentGame == null)
            {
                return false;
            }

            if(optionalTerraMapParameter != null && optionalTerraMapParameter.Active)
            {
                return optionalTerraMapParameter.CanCreate();
            }

            return base.CanCreate();
        }

        protected override int GetCurrentValue()
        {
            if (Game.currentGame == null)
            {
                return 0;
            }

			// Any aggregates over every building entry; anything else looks up the single
			// configured type.
			if(buildingCounterParameter.GetOption == Option.Any)
			{
				return GetAllBuildingPoints();
			}

            return GetSpecificBuildingPoints();
        }

        public override bool ReachedCounter()
        {
            // Progress only rises in this mode: e.g. Progress 30 with a current value of 25 stays
            // 30, while a value of 40 raises it to 40.
            if(buildingCounterParameter.UseHighestPoints)
            {
                int progress = GetCurrentValue();

                if(GetCurrentValue() > Progress)
                {
                    Progress = progress;
                }

                return Progress >= RequiredAmount;
            }

        
            return base.ReachedCounter();
        }

        private int GetSpecificBuildingPoints()
        {
            GameStats gameStats = Game.currentGame.localPlayer.GetGameStats();

            if (gameStats.builtBuildings == null || gameStats.builtBuildings.Count == 0)
            {
                return 0;
            }

            for (int i = 0; i < gameStats.builtBuildings.Count; i++)
            {
                // The first entry of the configured type decides. Overall points take precedence
                // over highest points, and with neither flag set the build count is returned.
                if (gameStats.builtBuildings[i].buildingType == buildingCounterParameter.GetBuildingType)
                {
                    if(buildingCounterParameter.UseOverallPoints)
                    {
                        return gameStats.builtBuildings[i].overallPoints;
                    }

                    if(buildingCounterParameter.UseHighestPoints)
                    {
                        return gameStats.builtBuildings[i].highestPoints;
                    }

                    return gameStats.builtBuildings[i].count;
                }
            }

            return 0;
        }

        private int GetAllBuildingPoints()
        {
            GameStats gameStats = Game.currentGame.localPlayer.GetGameStats();

            if (gameStats.builtBuildings == null || gameStats.builtBuildings.Count == 0) 
            {
                return 0;
            }

            int totalPoints = 0;

            
            // Count mode is checked first and wins over the points flags, summing build counts
            // over all types.
            if(buildingCounterParameter.UseCountAsPoints)
            {
                for (int i = 0; i < gameStats.builtBuildings.Count; i++)
                {
                    totalPoints += gameStats.builtBuildings[i].count;
                }

                return totalPoints;
            }

            // Overall points are summed across types, e.g. 10 and 25 give 35.
            if(buildingCounterParameter.UseOverallPoints)
            {
                totalPoints = 0;
                for (int i = 0; i < gameStats.builtBuildings.Count; i++)
                {
                    totalPoints += gameStats.builtBuildings[i].overallPoints;
                }

                return totalPoints;
            }
            else
            {
                // Otherwise the highest points of any single type is taken rather than a sum:
                // entries with 10 and 25 give 25, and all-negative values leave zero.
                totalPoints = 0;
                for (int i = 0; i < gameStats.builtBuildings.Count; i++)
                {
                    if(gameStats.builtBuildings[i].highestPoints > totalPoints)
                    {
                        totalPoints = gameStats.builtBuildings[i].highestPoints;
                    }
                }

                return totalPoints;
            }
        }

        public override List<LocaTag> GetLocaTags()
        {
            var locaTags = base.GetLocaTags();

            // Only a specific building gets a tag, naming it from the building config.
            if (buildingCounterParameter.GetOption == Option.Specific)
            {
                string buildingLoca = Configurations._configs.buildings.GetBuildingByType(buildingCounterParameter.GetBuildingType).BuildingLoca;
                locaTags.Add(LocaTags.CreateLocaTagStyle(buildingLoca, LocaTagType.Building));
            }

            return locaTags;
        }
    }
}
