/*
 * Counts building-related player actions toward an objective target. Initialize can seed LastValue
 * and Progress from the local player's game stats; in Unlocked mode it instead fixes the target at
 * one and checks whether the building is unlocked. After that, CheckAndUpdateProgress raises both
 * values for each Built or BuiltAndMerged action that matches the configured building type, in the
 * way the chosen counting mode sets. GetCurrentValue returns LastValue, or in Unlocked mode the
 * target once the building is unlocked. GetLocaTags adds building, deck and rating tags for the
 * objective text.
 */
using System.Collections.Generic;
using MyBox;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class BuildingCounter : ObjectivePlayerActionCounter, IGroupDescription
    {
        /// <summary>
        /// Count adds one per matching action, Points adds the action's points, HighestPoints keeps
        /// the best single result, Unlocked ignores actions and checks deck unlock state, and
        /// Rating counts actions whose points reach the configured quality.
        /// </summary>
        public enum CountingType
        {
            Count,
            Points,
            HighestPoints,
            Unlocked,
            Rating,
        }

        [SerializeField]
        private BuildingType buildingType;
        [SerializeField]
        private CountingType countingType;
        /// <summary>
        /// Shown in the inspector only for the three modes that GetCount can read from game stats.
        /// </summary>
        [SerializeField, ConditionalField(nameof(countingType), inverse: false, CountingType.Count, CountingType.Points, CountingType.HighestPoints)]
        private bool addExistingProgress;
        /// <summary>
        /// Read only in Rating mode, both for counting actions and for the rating loca tag.
        /// </summary>
        [SerializeField, ConditionalField(nameof(countingType), inverse: false, CountingType.Rating)]
        private PointsQuality rating = PointsQuality.Gold;

        public string GetGroup => "Building/";

        public override ObjectiveCounter Initialize()
        {
            // Seeding runs before the Unlocked block; in Unlocked or Rating mode GetCount returns
            // 0.
            if (addExistingProgress == true)
            {
                int count = GetCount();
                LastValue = count;
                Progress = count;
            }

            if (countingType == CountingType.Unlocked)
            {
                // Unlocked is a yes/no goal, so the target is forced to one whatever value was
                // serialized.
                requiredAmount = 1;
                if (IsUnlocked() == true)
                {
                    LastValue = 1;
                    Progress = 1;
                }
            }

            return base.Initialize();
        }

        protected override int GetCurrentValue()
        {
            // With no running game there is no local player to query, so the cached value is
            // returned.
            if (Game.currentGame == null)
                return LastValue;

            // Only Unlocked mode reads live state; the other modes rely on values accumulated in
            // CheckAndUpdateProgress.
            if (countingType == CountingType.Unlocked && IsUnlocked())
                return requiredAmount;

            return LastValue;
        }

        protected override bool ValidPlayerActions()
        {
            // Returns false for Unlocked, so that mode does not track actions and instead polls
            // unlock state through GetCurrentValue.
            return countingType != CountingType.Unlocked;
        }

        protected override void CheckAndUpdateProgress(PlayerAction playerAction, int amount)
        {
            bool validAction = false;
            if (playerAction == null)
                return;

            if (playerAction.actionType == PlayerAction.PlayerActionType.Built || playerAction.actionType == PlayerAction.PlayerActionType.BuiltAndMerged)
            {
                // BuildingType.None acts as a wildcard that matches any building.
                if (buildingType == BuildingType.None || buildingType == GetBuildingType(playerAction.enumIndex))
                    validAction = true;
            }

            if (validAction == false)
                return;

            if (countingType == CountingType.Points)
            {
                LastValue += playerAction.points * amount;
                Progress += playerAction.points * amount;
            }
            else if (countingType == CountingType.HighestPoints)
            {
                // Compares the raw points with Progress but stores points times amount; for
                // example, with Progress 40, points 50 and amount 2, both values become 100.
                if (playerAction.points > Progress)
                {
                    LastValue = playerAction.points * amount;
                    Progress = playerAction.points * amount;
                }
            }
            else if (countingType == CountingType.Count)
            {
                LastValue += 1 * amount;
                Progress += 1 * amount;
            }
            else if (countingType == CountingType.Rating)
            {
                // Finds the quality tier of the action's points against the built building's
                // QualityPoints thresholds and counts the action when that tier compares at or
                // above the configured rating.
                if (Configurations._configs.buildings.GetPointsQuality(playerAction.points, Configurations._configs.buildings.GetBuildingByType(GetBuildingType(playerAction.enumIndex)).QualityPoints) >= rating)
                {
                    LastValue += 1 * amount;
                    Progress += 1 * amount;
                }
            }
        }

        private BuildingType GetBuildingType(int index)
        {
            // Assumes enumIndex uses the same numbering as the BuildingType enum.
            return (BuildingType)index;
        }

        /// <summary>
        /// Reads existing progress from the local player's stats; Unlocked and Rating have no
        /// stored equivalent and return 0.
        /// </summary>
        public int GetCount()
        {
            if (countingType == CountingType.Count || countingType == CountingType.HighestPoints || countingType == CountingType.Points)
            {
                if (buildingType == BuildingType.None)
                    return GetAllBuildingPoints();

                return GetSpecificBuildingPoints();
            }

            return 0;
        }

        private bool IsUnlocked()
        {
            // The building counts as unlocked only if its deck is unlocked and that deck's current
            // level includes this building type.
            DeckType deckType = GetBuilding().MainBuildingInDeck;
            if (!Game.currentGame.localPlayer.GetUnlockedDecks().Contains(deckType))
                return false;

            int currentDeckLevel = Game.currentGame.localPlayer.GetCurrentDeckLevel(deckType);

            if (GameHelper.GetUnlockedBuildingsInDeck(deckType, currentDeckLevel, GameData.loadedData.gameSpeedPointsMultiplier).Contains(buildingType))
                return true;

            return false;
        }

        private Building GetBuilding()
        {
            return Configurations._configs.buildings.GetBuildingByType(buildingType);
        }

        private int GetSpecificBuildingPoints()
        {
            var gameStats = Game.currentGame.localPlayer.GetGameStats();
            if (gameStats.builtBuildings == null || gameStats.builtBuildings.Count == 0)
                return 0;

            // Uses the first stats entry for this building type; if none matches, the result is 0.
            for (int i = 0; i < gameStats.builtBuildings.Count; i++)
            {
                if (gameStats.builtBuildings[i].buildingType == buildingType)
                {
                    if (countingType == CountingType.Points)
                        return gameStats.builtBuildings[i].overallPoints;
                    else if (countingType == CountingType.HighestPoints)
                        return gameStats.builtBuildings[i].highestPoints;
                    else if (countingType == CountingType.Count)
                        return gameStats.builtBuildings[i].count;
                }
            }

            return 0;
        }

        private int GetAllBuildingPoints()
        {
            var gameStats = Game.currentGame.localPlayer.GetGameStats();
            if (gameStats.builtBuildings == null || gameStats.builtBuildings.Count == 0)
                return 0;

            // Count and Points sum over all entries, while HighestPoints takes the maximum; for
            // example, highestPoints of 30, 70 and 50 gives 70.
            int pointsValue = 0;
            for (int i = 0; i < gameStats.builtBuildings.Count; i++)
            {
                if (countingType == CountingType.Count)
                    pointsValue += gameStats.builtBuildings[i].count;
                else if (countingType == CountingType.Points)
                    pointsValue += gameStats.builtBuildings[i].overallPoints;
                else if (countingType == CountingType.HighestPoints)
                    pointsValue = Mathf.Max(pointsValue, gameStats.builtBuildings[i].highestPoints);
            }

            return pointsValue;
        }

        public override List<LocaTag> GetLocaTags()
        {
            var ltl = base.GetLocaTags();

            // Building and deck tags are added only for a specific building, and the deck tag is
            // skipped when the building has no deck.
            if (buildingType != BuildingType.None)
            {
                string buildingNameLocaId = Configurations._configs.buildings.GetBuildingByType(buildingType).BuildingLoca;
                ltl.Add(LocaTags.CreateLocaTagStyle(buildingNameLocaId, LocaTagType.Building));

                if (GetBuilding().MainBuildingInDeck != DeckType.None)
                {
                    string deckLocaId = Configurations._configs.decks.GetDeckByType(GetBuilding().MainBuildingInDeck).DeckLoca;
                    ltl.Add(LocaTags.CreateLocaTagStyle(deckLocaId, LocaTagType.Deck));
                }
            }

            // Rating mode adds the quality tier's loca id so the text can name the required
            // rating.
            if (countingType == CountingType.Rating)
            {
                string pointsQualityLocaId = rating.ToLocaId();
                ltl.Add(LocaTags.CreateLocaTagStyle(pointsQualityLocaId, LocaTagType.PointsQuality));
            }

            return ltl;
        }
    }
}
