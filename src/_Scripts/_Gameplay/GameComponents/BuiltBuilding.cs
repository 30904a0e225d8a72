/*
 * Records one building placed on the hex map: owner, id, type, prefab variant, rotation,
 * coordinates, points, upgrade level and legendary kind. Both value constructors fill a null or
 * empty id with Helper.GetUniqueId(), while the copy constructor keeps the source id as it is. The
 * grid cell is not stored with the data. GetHexCell and GetKeepHexCells look it up in
 * Game.currentGame's grid on first use and cache it in the private field.
 */
using System.Collections.Generic;
using UnityEngine;
using TerraScape.Configs;
using TerraScape.Utilities;
using TerraScape.Map;

namespace TerraScape.Gameplay
{
    [System.Serializable]
    public struct BuiltBuilding
    {
        public string playerId;
        public string buildingId;
        public BuildingType buildingType;
        public int prefabIndex;
        public Rotation rotation;
        public HexCoordinates coordinates;
        public int points;
        public int upgradeLevel;
        public LegendaryBuildingType legendaryBuildingType;
        /// <summary>
        /// This is a lookup cache only. It is private and has no SerializeField, so Unity
        /// serialization skips it. Because this is a struct, a cell cached by a getter stays only
        /// in the copy the getter was called on.
        /// </summary>
        private HexCell hexcell;

        public BuiltBuilding(string playerId, string builingId, BuildingType buildingType, int prefabIndex, Rotation rotation, HexCoordinates coordinates, int points, int upgradeLevel = 0)
        {
            this.playerId = playerId;
            this.buildingId = string.IsNullOrEmpty(builingId) ? Helper.GetUniqueId() : builingId;
            this.buildingType = buildingType;
            this.prefabIndex = prefabIndex;
            this.rotation = rotation;
            this.coordinates = coordinates;
            this.points = points;
            this.hexcell = null;
            this.upgradeLevel = upgradeLevel;
            this.legendaryBuildingType = LegendaryBuildingType.None;
        }

        /// <summary>
        /// This differs from the first value constructor only in taking the legendary kind; the
        /// first one always sets LegendaryBuildingType.None.
        /// </summary>
        public BuiltBuilding(string playerId, string builingId, BuildingType buildingType, int prefabIndex, Rotation rotation, HexCoordinates coordinates, int points, LegendaryBuildingType legendaryBuildingType = LegendaryBuildingType.None, int upgradeLevel = 0)
        {
            this.playerId = playerId;
            this.buildingId = string.IsNullOrEmpty(builingId) ? Helper.GetUniqueId() : builingId;
            this.buildingType = buildingType;
            this.prefabIndex = prefabIndex;
            this.rotation = rotation;
            this.coordinates = coordinates;
            this.points = points;
            this.hexcell = null;
            this.upgradeLevel = upgradeLevel;
            this.legendaryBuildingType = legendaryBuildingType;
        }

        /// <summary>
        /// The cell cache is reset, so the copy resolves its own cell on its first lookup.
        /// </summary>
        public BuiltBuilding(BuiltBuilding builtBuilding)
        {
            this.playerId = builtBuilding.playerId;
            this.buildingId = builtBuilding.buildingId;
            this.buildingType = builtBuilding.buildingType;
            this.prefabIndex = builtBuilding.prefabIndex;
            this.rotation = builtBuilding.rotation;
            this.coordinates = builtBuilding.coordinates;
            this.points = builtBuilding.points;
            this.upgradeLevel = builtBuilding.upgradeLevel;
            this.hexcell = null;
            this.upgradeLevel = builtBuilding.upgradeLevel;
            this.legendaryBuildingType = builtBuilding.legendaryBuildingType;
        }

        public HexCell GetHexCell()
        {
            if (hexcell == null && Game.currentGame != null)
            {
                hexcell = Game.currentGame.hexGrid.GetCell(coordinates);
            }
            return hexcell;
        }

        public List<HexCell> GetKeepHexCells()
        {
            if (hexcell == null && Game.currentGame != null)
            {
                hexcell = Game.currentGame.hexGrid.GetCell(coordinates);
            }

            // The building's own cell comes first, followed by every entry of its neighbors array
            // in index order, so a cell with n neighbor slots yields n + 1 entries.
            List<HexCell> hexCells = new List<HexCell>() { hexcell };

            for (int i = 0; i < hexcell.neighbors.Length; i++)
                hexCells.Add(hexcell.neighbors[i]);
            
            return hexCells;
        }
    }
}
