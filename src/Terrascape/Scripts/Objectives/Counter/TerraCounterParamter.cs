/*
 * Decides whether an objective counter may be created for the loaded game and filters highscore
 * entries, both by one map rule picked in the inspector: any map, one exact size and shape, or a
 * preset group looked up in the map configuration. CanCreate reads the current game mode and map
 * data from GameData.loadedData, while GetFilteredChallengeDatas only looks at each entry's own
 * size and shape.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    [System.Serializable]
    public class TerraCounterParamter : CounterParameter
    {
        [SerializeField] private Option mapCounterType = Option.Any;

        /// <summary>
        /// Shown in the inspector only while mapCounterType is SpecificGroup, just as size and
        /// shape below are shown only for Specific; hidden fields keep their values.
        /// </summary>
        [SerializeField, MyBox.ConditionalField("mapCounterType", false, Option.SpecificGroup)]
        private SpecificPresetOption specificPresetOption = SpecificPresetOption.Kingdom;
        [SerializeField, MyBox.ConditionalField("mapCounterType", false, Option.Specific)] public MapSize mapSize = MapSize.MEDIUM;
        [SerializeField, MyBox.ConditionalField("mapCounterType", false, Option.Specific)] public MapShape mapShape = MapShape.Square;

        public override bool CanCreate()
        {
            // An inactive counter never blocks creation.
            if (Active == false)
            {
                return true;
            }

            // Sandbox allows only the Creative preset group; any other Sandbox setting, and every
            // mode other than Free, ends in false.
            GameMode gameMode = GameData.loadedData.GetCurrentGameMode();
            // Special case for creative mode
            if (gameMode == GameMode.Sandbox && mapCounterType == Option.SpecificGroup && specificPresetOption == SpecificPresetOption.Creative)
            {
                return true;
            }
            // Otherwise it must be a solo scape
            if (gameMode == GameMode.Free)
            {
                // Any
                if (mapCounterType == Option.Any)
                {
                    return true;
                }

                MapData mapData = GameData.loadedData.mapData;
                if (mapCounterType == Option.SpecificGroup)
                {
                    // Null when no configured map has this size and shape, which makes the Kingdom
                    // and Scenario checks false.
                    Configs.Map fetchMap = Configurations._configs.mapInfos.GetMapBySizeAndShape(mapData.mapSize, mapData.mapShape);
                    // With the Creative preset in Free mode neither branch returns, so the exact
                    // size and shape comparison below decides.
                    if (specificPresetOption == SpecificPresetOption.Kingdom)
                    {
                        return fetchMap != null && fetchMap.IsKingdomTerra;
                    }
                    else if (specificPresetOption == SpecificPresetOption.Scenario)
                    {
                        return fetchMap != null && fetchMap.IsScenarioTerra;
                    }
                }

                // Specific
                if (mapSize == mapData.mapSize && mapShape == mapData.mapShape)
                {
                    return true;
                }
            }

            return false;
        }

        public List<HighscoreEntryData> GetFilteredChallengeDatas(List<HighscoreEntryData> highscores)
        {
            // Any
            if (mapCounterType == Option.Any)
            {
                return highscores;
            }

            // Filtered cases build a new list, whereas Any returns the caller's own list
            // unchanged.
            List<HighscoreEntryData> filteredHighscore = new List<HighscoreEntryData>();

            // Specific
            if (mapCounterType == Option.Specific)
            {
                for (int i = 0; i < highscores.Count; i++)
                {
                    // An entry counts only if it matches the configured size and shape and that
                    // pair also exists in the map configuration.
                    if (highscores[i].mapSize == mapSize && highscores[i].mapShape == mapShape
                        && Configurations._configs.mapInfos.GetMapBySizeAndShape(highscores[i].mapSize, highscores[i].mapShape) != null)
                    {
                        filteredHighscore.Add(highscores[i]);
                    }
                }

                return filteredHighscore;
            }

            // Specific group : Kingdom
            if (mapCounterType == Option.SpecificGroup)
            {
                for (int i = 0; i < highscores.Count; i++)
                {
                    Configs.Map fetchMap = Configurations._configs.mapInfos.GetMapBySizeAndShape(highscores[i].mapSize, highscores[i].mapShape);
                    // It's a kingdom
                    if (fetchMap != null && specificPresetOption == SpecificPresetOption.Kingdom && fetchMap.IsKingdomTerra)
                    {
                        filteredHighscore.Add(highscores[i]);
                    }
                }

                return filteredHighscore;
            }

            return filteredHighscore;
        }

        public enum SpecificPresetOption
        {
            Kingdom,
            Scenario,
            Creative
        }
    }
}
