/*
 * Counts progress for objectives tied to a challenge map, and is created only while a game is
 * running. The current value comes from one of three sources, checked in order: the optional deck
 * parameter (normal or special card counts), the optional building parameter (built-building
 * counts or points from the local player's game stats), or else the local player's current points.
 * OnValidate keeps the challenge map parameter active and stops the deck and building parameters
 * from both being active. GetLocaTags adds a styled tag for whichever deck, special card or
 * building is being counted.
 */
using System.Collections.Generic;
using System.Linq;
using TerraScape.Objectives;
using TerraScape.Configs;
using TerraScape.Utilities;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class ScoreChallengeMapCounter : ObjectiveCounter, IGroupDescription
    {
        [SerializeField] ChallengeMapCounterParameter challengeMapParameter;
        [SerializeField] DeckCounterParameter optionalDeckCounterParameter;
        [SerializeField] BuildingCounterParameter optionalBuildingCounterParameter;

        public string GetGroup => "Score/";

        /// <summary>
        /// GetCurrentValue and the building helpers read Game.currentGame directly, so a running
        /// game is required before this counter is created.
        /// </summary>
        public override bool CanCreate()
        {
            if (Game.currentGame == null)
            {
                return false;
            }
            return challengeMapParameter.CanCreate();
        }

        /// <summary>
        /// Order is deck parameter, then building parameter, then plain score; OnValidate normally
        /// keeps the first two from being active together.
        /// </summary>
        protected override int GetCurrentValue()
        {
            if(optionalDeckCounterParameter.Active)
            {
                if (optionalDeckCounterParameter.GetOption == DeckCounterParameter.DeckCounterType.Normal)
                {
                    return optionalDeckCounterParameter.GetNormalCardCount();
                }
                return optionalDeckCounterParameter.GetSpecialCardCount();
            }
            if(optionalBuildingCounterParameter.Active)
            {
                return GetBuildingCount();
            }
            return Game.currentGame.localPlayer.GetCurrentPoints();
        }

        /// <summary>
        /// Option.Any aggregates over every built building type; other options look up the single
        /// configured type.
        /// </summary>
        private int GetBuildingCount()
        {
            if(optionalBuildingCounterParameter.GetOption == Option.Any)
            {
                return GetAllBuildingPoints();
            }
            return GetSpecificBuildingPoints();
        }

        /// <summary>
        /// Returns a value from the first entry whose type matches: overall points win over highest
        /// points, which win over the build count, and UseCountAsPoints is not consulted here. A
        /// missing list, an empty list or no match gives 0.
        /// </summary>
        private int GetSpecificBuildingPoints()
        {
            var gameStats = Game.currentGame.localPlayer.GetGameStats();
            if (gameStats.builtBuildings == null || gameStats.builtBuildings.Count == 0)
            {
                return 0;
            }

            for (int i = 0; i < gameStats.builtBuildings.Count; i++)
            {
                if (gameStats.builtBuildings[i].buildingType == optionalBuildingCounterParameter.GetBuildingType)
                {
                    if (optionalBuildingCounterParameter.UseOverallPoints)
                    {
                        return gameStats.builtBuildings[i].overallPoints;
                    }
                    if(optionalBuildingCounterParameter.UseHighestPoints)
                    {
                        return gameStats.builtBuildings[i].highestPoints;
                    }
                    return gameStats.builtBuildings[i].count;
                }
            }
            return 0;
        }

        /// <summary>
        /// Three modes, checked in order: UseCountAsPoints sums the counts, UseOverallPoints sums
        /// the overall points, and otherwise the result is the single largest highestPoints, not a
        /// sum. E.g. two entries with counts 3 and 2, overall points 90 and 60, and highest points
        /// 40 and 25 give 5, 150 or 40.
        /// </summary>
        private int GetAllBuildingPoints()
        {
            var gameStats = Game.currentGame.localPlayer.GetGameStats();
            if (gameStats.builtBuildings.Count == 0)
            {
                return 0;
            }
            int points = 0;
            if (optionalBuildingCounterParameter.UseCountAsPoints)
            {
                for (int i = 0; i < gameStats.builtBuildings.Count; i++)
                {
                    points += gameStats.builtBuildings[i].count;
                }
                return points;
            }
            if (optionalBuildingCounterParameter.UseOverallPoints)
            {
                points = 0;
                for (int i = 0; i < gameStats.builtBuildings.Count; i++)
                {
                    points += gameStats.builtBuildings[i].overallPoints;
                }
                return points;
            }

            points = 0;
            for (int i = 0; i < gameStats.builtBuildings.Count; i++)
            {
                if(gameStats.builtBuildings[i].highestPoints > points)
                {
                    points = gameStats.builtBuildings[i].highestPoints;
                }
            }
            return points;
        }

        /// <summary>
        /// Unity runs this in the editor when inspector values change. The challenge map parameter
        /// is forced active because CanCreate depends on it, and the deck parameter wins over the
        /// building parameter when both are switched on.
        /// </summary>
        private void OnValidate()
        {
            if(challengeMapParameter != null)
            {
                if(!challengeMapParameter.Active)
                {
                    challengeMapParameter.Active = true;
                }
            }
            if (optionalDeckCounterParameter != null)
            {
                if(optionalDeckCounterParameter.Active)
                {
                    optionalBuildingCounterParameter.Active = false;
                    // Returning here keeps the building check below from switching the deck
                    // parameter back off.
                    return;
                }
            }
            if(optionalBuildingCounterParameter != null)
            {
                if(optionalBuildingCounterParameter.Active)
                {
                    optionalDeckCounterParameter.Active = false;
                }
            }
            
        }

        /// <summary>
        /// Adds a styled tag to the base tags naming the counted deck or special card, or the
        /// building for the Specific option; Any adds no building tag.
        /// </summary>
        public override List<LocaTag> GetLocaTags()
        {
            var baseLoca = base.GetLocaTags();
            if(optionalDeckCounterParameter.Active)
            {
                if(optionalDeckCounterParameter.GetOption == DeckCounterParameter.DeckCounterType.Normal)
                {
                    string deckLoca = Configurations._configs.decks.GetDeckByType(optionalDeckCounterParameter.GetDeckType).DeckLoca;
                    baseLoca.Add(LocaTags.CreateLocaTagStyle(deckLoca, LocaTagType.DeckStyle));
                }
                else if(optionalDeckCounterParameter.GetOption == DeckCounterParameter.DeckCounterType.Special)
                {
                    string extraCard = Configurations._configs.extraCards.GetExtraByType(optionalDeckCounterParameter.GetExtraCardType).CardLoca;
                    baseLoca.Add(LocaTags.CreateLocaTagStyle(extraCard, LocaTagType.SpecialCardStyle));
                }
            }
            else if(optionalBuildingCounterParameter.Active)
            {
                if(optionalBuildingCounterParameter.GetOption == Option.Specific)
                {
                    string buildingLoca = Configurations._configs.buildings.GetBuildingByType(optionalBuildingCounterParameter.GetBuildingType).BuildingLoca;
                    baseLoca.Add(LocaTags.CreateLocaTagStyle(buildingLoca, LocaTagType.BuildingStyle));
                }
            }
            return baseLoca;
        }
    }
}
