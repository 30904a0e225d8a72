using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class Deck
    {
        public DeckType DeckType;
        public string DeckName;
        public string DeckLoca;
        public string DeckDescriptionLoca;
        public string TooltipLoca;
        public Sprite Image;
        public Sprite ImageDisabled;
        public Color Color = Color.white;
        public Color TintColor = Color.white;
        public bool RandomSelectable = true;
        public int StartDeckLevel;
        public List<DeckBuilding> DeckBuildings = new List<DeckBuilding>();
        public List<HexCellBiome> DeckBiomeSynergies = new List<HexCellBiome>();
        public List<HexCellFeature> DeckFeaturesSynergies = new List<HexCellFeature>();
        public List<DeckType> DeckDependenciesAnd = new List<DeckType>();
        public List<DeckType> DeckDependenciesOr = new List<DeckType>();

        public bool HasDeckDependencyAnd => DeckDependenciesAnd != null && DeckDependenciesAnd.Count > 0;
        public bool HasDeckDependencyOr => DeckDependenciesOr != null && DeckDependenciesOr.Count > 0;
        public bool HasDeckDependency => HasDeckDependencyAnd || HasDeckDependencyOr;

        public List<DeckBuilding> GetMainDeckWeightedBuildings(bool sortByUnlockLevel)
        {
            List<DeckBuilding> result = DeckBuildings.FindAll(IsMainDeckBuilding);
            if (sortByUnlockLevel)
            {
                result.Sort((a, b) => a.deckUnlockLevel.CompareTo(b.deckUnlockLevel));
            }
            return result;
        }

        public List<DeckBuilding> GetUnlockedMainDeckWeightedBuildings(int deckLevel, float gameSpeedPointsMultiplier)
        {
            return DeckBuildings.FindAll(x => IsMainDeckBuilding(x) && GetScaledLevel(x.deckUnlockLevel, gameSpeedPointsMultiplier) <= deckLevel);
        }

        public List<BuildingType> GetMainDeckBuildingTypes()
        {
            List<BuildingType> result = new List<BuildingType>();
            foreach (DeckBuilding deckBuilding in GetMainDeckWeightedBuildings(true))
            {
                if (!result.Contains(deckBuilding.buildingType))
                {
                    result.Add(deckBuilding.buildingType);
                }
            }
            return result;
        }

        public List<Building> GetMainDeckBuildings()
        {
            List<Building> result = new List<Building>();
            foreach (BuildingType buildingType in GetMainDeckBuildingTypes())
            {
                Building building = Configurations._configs.buildings.GetBuildingByType(buildingType);
                if (building != null)
                {
                    result.Add(building);
                }
            }
            return result;
        }

        public int GetDeckUnlockLevelOfBuilding(BuildingType buildingType, float gameSpeedPointsMultiplier)
        {
            for (int i = 0; i < DeckBuildings.Count; i++)
            {
                if (DeckBuildings[i].buildingType == buildingType)
                {
                    return GetScaledLevel(DeckBuildings[i].deckUnlockLevel, gameSpeedPointsMultiplier);
                }
            }
            return int.MaxValue;
        }

        public int GetFirstDeckUnlockLevel(float gameSpeedPointsMultiplier)
        {
            return GetNextDeckUnlockLevel(0, gameSpeedPointsMultiplier);
        }

        public int GetNextDeckUnlockLevel(int deckLevel, float gameSpeedPointsMultiplier)
        {
            List<int> levels = GetUnlockLevels(gameSpeedPointsMultiplier);
            for (int i = 0; i < levels.Count; i++)
            {
                if (levels[i] > deckLevel)
                {
                    return levels[i];
                }
            }
            return levels.Count > 0 ? levels[levels.Count - 1] : 0;
        }

        public int GetPreviousDeckUnlockLevel(int deckLevel, float gameSpeedPointsMultiplier)
        {
            List<int> levels = GetUnlockLevels(gameSpeedPointsMultiplier);
            int result = 0;
            for (int i = 0; i < levels.Count; i++)
            {
                if (levels[i] <= deckLevel)
                {
                    result = levels[i];
                }
            }
            return result;
        }

        public int GetCurrentLevelIndex(int deckLevel, float gameSpeedPointsMultiplier)
        {
            List<int> levels = GetUnlockLevels(gameSpeedPointsMultiplier);
            int index = -1;
            for (int i = 0; i < levels.Count; i++)
            {
                if (levels[i] <= deckLevel)
                {
                    index = i;
                }
            }
            return index;
        }

        private List<int> GetUnlockLevels(float gameSpeedPointsMultiplier)
        {
            List<int> levels = new List<int>();
            foreach (DeckBuilding deckBuilding in DeckBuildings)
            {
                if (IsMainDeckBuilding(deckBuilding))
                {
                    int level = GetScaledLevel(deckBuilding.deckUnlockLevel, gameSpeedPointsMultiplier);
                    if (!levels.Contains(level))
                    {
                        levels.Add(level);
                    }
                }
            }
            levels.Sort();
            return levels;
        }

        private bool IsMainDeckBuilding(DeckBuilding deckBuilding)
        {
            Building building = Configurations._configs.buildings.GetBuildingByType(deckBuilding.buildingType);
            return building != null && building.MainBuildingInDeck == DeckType;
        }

        private static int GetScaledLevel(int deckUnlockLevel, float gameSpeedPointsMultiplier)
        {
            return (int)(deckUnlockLevel * gameSpeedPointsMultiplier);
        }
    }
}
