/*
 * Collects per-game statistics: play time, best building points and medal value, plus lists
 * counting built buildings, merged buildings, extras, drawn decks, building qualities, destroyed
 * features, demolished buildings and clicked objects. GetStatByType turns the lists into single
 * totals by summing their count fields. The small structs below are list entries or similar count
 * records.
 */
using System;
using System.Collections.Generic;
using TerraScape.Audio;
using TerraScape.Configs;

namespace TerraScape.Gameplay
{
    [Serializable]
    public struct GameStats
    {
        public float playTime;
        public int highestBuildingPoints;
        public int highestMedalValue;
        public List<BuildingCount> builtBuildings;
        public List<MergedBuildingCount> builtMergedBuildings;
        public List<ExtraCount> builtExtras;
        public List<DeckCount> drawnDecks;

        public List<BuildingQuality> buildingQualities;
        public List<DestroyedFeatureCount> destroyedFeatures;
        public List<DemolishedBuildingCount> demolishedBuildings;
        public List<ClickedObjectCount> clickedObjects;

        /// <summary>
        /// The flag is never read; calling this constructor is what matters. default(GameStats)
        /// leaves every list null, and GetStatByType needs the lists it reads to be non-null.
        /// </summary>
        public GameStats(bool init) 
        {
            playTime = 0;
            highestBuildingPoints = 0;
            highestMedalValue = 0;
            builtBuildings = new List<BuildingCount>();
            builtMergedBuildings = new List<MergedBuildingCount>();
            builtExtras = new List<ExtraCount>();
            drawnDecks = new List<DeckCount>(); 
            buildingQualities = new List<BuildingQuality>();
            destroyedFeatures = new List<DestroyedFeatureCount>(); 
            demolishedBuildings = new List<DemolishedBuildingCount>();
            clickedObjects = new List<ClickedObjectCount>();
        }

        /// <summary>
        /// The passed lists are stored by reference, so the caller and this struct share them.
        /// </summary>
        public GameStats(float playTime, int highestBuildingPoints, int highestMedalValue,
            List<BuildingCount> builtBuildings, List<MergedBuildingCount> builtMergedBuildings,
            List<ExtraCount> builtExtras, List<DeckCount> drawnDecks,
            List<BuildingQuality> buildingQualities, List<DestroyedFeatureCount> destroyedFeatures,
            List<DemolishedBuildingCount> demolishedBuildings,
            List<ClickedObjectCount> clickedObjects)
        {
            this.playTime = playTime;
            this.highestBuildingPoints = highestBuildingPoints;
            this.highestMedalValue = highestMedalValue;
            this.builtBuildings = builtBuildings;
            this.builtMergedBuildings = builtMergedBuildings;
            this.builtExtras = builtExtras;
            this.drawnDecks = drawnDecks;
            this.buildingQualities = buildingQualities;
            this.destroyedFeatures = destroyedFeatures;
            this.demolishedBuildings = demolishedBuildings;
            this.clickedObjects = clickedObjects;
        }


        /// <summary>
        /// Sums the count fields for the chosen stat. The three TOTAL_ cases and any type without a
        /// case return 0.
        /// </summary>
        public int GetStatByType(GameStatType gameStatType)
        {
            int count = 0;
            switch (gameStatType)
            {
                // Keep entries are left out; for example, counts of Keep 1, A 3 and B 2 give 5.
                case GameStatType.BuildingsBuiltTotal:
                    count = 0;
                    for (int i = 0; i < builtBuildings.Count; i++)
                        if (builtBuildings[i].buildingType != BuildingType.Keep)
                            count += builtBuildings[i].count;
                    break;

                case GameStatType.MergedBuildingsTotal:
                    count = 0;
                    for (int i = 0; i < builtMergedBuildings.Count; i++)
                        count += builtMergedBuildings[i].count;
                    break;
                
                // This stat is computed from builtExtras, not from drawnDecks.
                case GameStatType.DecksInDeckManager:
                    count = 0;
                    for (int i = 0; i < builtExtras.Count; i++)
                        count += builtExtras[i].count;
                    break;
                
                // Drawn Keep decks are excluded in the same way as built keeps above.
                case GameStatType.DeckDrawnTotal:
                    count = 0;
                    for (int i = 0; i < drawnDecks.Count; i++)
                        if (drawnDecks[i].deckType != DeckType.Keep)
                            count += drawnDecks[i].count;
                    break;
                
                case GameStatType.TOTAL_ANECDOTES:
                    break;

                case GameStatType.TOTAL_DESTRUCTIONS:
                    break;

                case GameStatType.TOTAL_EXPLOSIONS:
                    break;
            }
            return count;
        }
    }

    /// <summary>
    /// Counter record for one building type: the number built, the best points and the summed
    /// points.
    /// </summary>
    [Serializable]
    public struct BuildingCount
    {
        public BuildingType buildingType;
        public int count;
        public int highestPoints;
        public int overallPoints;
        
        /// <summary>
        /// This field is private and has no SerializeField, so Unity's serializer leaves it out,
        /// and the property value does not survive a save made through that serializer.
        /// </summary>
        private int _prevHighestPoints;
        public int prevHighestPoints {get{return _prevHighestPoints;} set{ _prevHighestPoints = value;}}
    }
    
    /// <summary>
    /// Counter record for one deck type: times drawn and summed points. GetStatByType reads only
    /// the count.
    /// </summary>
    [Serializable]
    public struct DeckCount
    {
        public DeckType deckType;
        public int count;
        public int overallPoints;

        public DeckCount(DeckType deckType, int count, int overallPoints)
        {
            this.deckType = deckType;
            this.count = count;
            this.overallPoints = overallPoints;
        }
    }
    
    /// <summary>
    /// Pairs an enum value, stored as a plain int, with a count.
    /// </summary>
    [Serializable]
    public struct Deterministics
    {
        public int enumValue;
        public int count;

        public Deterministics(int enumValue, int count)
        {
            this.enumValue = enumValue;
            this.count = count;
        }
    }

}
