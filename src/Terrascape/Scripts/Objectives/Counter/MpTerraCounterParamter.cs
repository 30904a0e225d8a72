/*
 * Allows a counter only in multiplayer games, and with the Specific option only on one exact map
 * configuration.
 */
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    [System.Serializable]
    public class MpTerraCounterParamter : CounterParameter
    {
        [SerializeField] private Option mapCounterType = Option.Any;

        /// <summary>
        /// These fields are shown in the Inspector and read by CanCreate only when mapCounterType
        /// is Specific.
        /// </summary>
        [SerializeField, MyBox.ConditionalField("mapCounterType", false, Option.Specific)] public MapSize mapSize = MapSize.MEDIUM;
        [SerializeField, MyBox.ConditionalField("mapCounterType", false, Option.Specific)] public MapShape mapShape = MapShape.Square;
        [SerializeField, MyBox.ConditionalField("mapCounterType", false, Option.Specific)] public LandscapeType landscape = LandscapeType.Countryside;

        /// <summary>
        /// The multiplayer check comes first, so Any still needs a multiplayer game.
        /// </summary>
        public override bool CanCreate()
        {
            if (GameData.loadedData.IsCurrentGameModeMultiplayer() == false)
            {
                return false;
            }

            // Any
            if (mapCounterType == Option.Any)
            {
                return true;
            }

            // Specific
            MapData mapData = GameData.loadedData.mapData;
            // All three values must match. For example, MEDIUM, Square and Countryside does not
            // match a MEDIUM Square map that has a different landscape.
            if (mapSize == mapData.mapSize && mapShape == mapData.mapShape && landscape == mapData.landscape)
            {
                return true;
            }

            return false;
        }
    }
}
