/*
 * Describes a merged building that spans a center hex and some of its neighbors, with owner, id,
 * type, prefab variant, facing direction and center coordinates as its public data. The covered
 * coordinates and cells are private and derived lazily. When no coordinate array was supplied,
 * SetHexCoordinates reads the building's formation from the configuration, rotates it to the
 * facing direction and keeps the center plus each valid neighbor. Cell lookups go through
 * Game.currentGame's grid, so the derived parts need a running game. Being a struct, each copy
 * keeps its own caches, and filling them on one copy does not reach the others.
 */
using UnityEngine;
using TerraScape.Configs;
using TerraScape.Map;
using System.Collections.Generic;
using TerraScape.Utilities;

namespace TerraScape.Gameplay
{
    [System.Serializable]
    public struct BuiltMergedBuilding
    {
        public string playerId;
        public string mergedBuildingId;
        public MergedBuildingType buildingType;
        public HexDirection directionRotation;
        public HexCoordinates centerCoordinates;
        public int prefabIndex;
        /// <summary>
        /// When SetHexCoordinates builds this array, it runs parallel to hexCells: index 0 is the
        /// center, followed by the included neighbors in HexDirection order.
        /// </summary>
        private HexCoordinates[] hexCoordinates;
        private List<HexCell> hexCells;
        private HexCell centerCell;

        public BuiltMergedBuilding(string playerId, string mergedBuildingId, MergedBuildingType buildingType, int prefabIndex, HexDirection directionRotation, HexCoordinates centerCoordinates)
        {
            this.playerId = playerId;
            this.mergedBuildingId   = string.IsNullOrEmpty(mergedBuildingId) ? Helper.GetUniqueId() : mergedBuildingId;
            this.buildingType       = buildingType;
            this.prefabIndex        = prefabIndex;
            this.directionRotation  = directionRotation;
            this.centerCoordinates  = centerCoordinates;
            this.hexCoordinates     = null;
            this.hexCells           = null;
            this.centerCell         = null;
        }

        /// <summary>
        /// This constructor fills the cell list right away instead of lazily. With a null array it
        /// derives the footprint from the formation, which needs Game.currentGame.
        /// </summary>
        public BuiltMergedBuilding(string playerId, string mergedBuildingId, MergedBuildingType buildingType, int prefabIndex, HexDirection directionRotation, HexCoordinates centerCoordinates, HexCoordinates[] hexCoordinates)
        {
            this.playerId = playerId;
            this.mergedBuildingId   = string.IsNullOrEmpty(mergedBuildingId) ? Helper.GetUniqueId() : mergedBuildingId;
            this.buildingType       = buildingType;
            this.prefabIndex        = prefabIndex;
            this.directionRotation  = directionRotation;
            this.centerCoordinates  = centerCoordinates;
            this.hexCoordinates     = hexCoordinates;
            this.hexCells           = null;
            this.centerCell         = null;
            SetHexcells();
        }

        /// <summary>
        /// The public fields are copied but the source's footprint is not. The caller may pass
        /// coordinates for the copy; otherwise the copy derives them again when first asked. An
        /// empty source id is replaced with a new one.
        /// </summary>
        public BuiltMergedBuilding(BuiltMergedBuilding builtMergedBuilding, HexCoordinates[] hexCoordinates = null)
        {
            this.playerId = builtMergedBuilding.playerId;
            this.mergedBuildingId = string.IsNullOrEmpty(builtMergedBuilding.mergedBuildingId) ? Helper.GetUniqueId() : builtMergedBuilding.mergedBuildingId;
            this.buildingType = builtMergedBuilding.buildingType;
            this.prefabIndex = builtMergedBuilding.prefabIndex;
            this.directionRotation = builtMergedBuilding.directionRotation;
            this.centerCoordinates = builtMergedBuilding.centerCoordinates;
            this.hexCoordinates = hexCoordinates;
            this.hexCells = null;
            this.centerCell = null;
        }

        private void SetHexCoordinates()
        {
            MergedBuilding mergedBuilding = Configurations._configs.mergedBuildings.GetMergedBuildingByType(buildingType);
            HexCell centerCell = Game.currentGame.hexGrid.GetCell(centerCoordinates);
            HexDirection rotation = directionRotation;
            // Each outer element of the rotated formation lines up with one HexDirection by its
            // integer value, so index (int)direction tells whether that neighbor belongs to the
            // footprint.
            MergedBuildingFormation formationRotated = mergedBuilding.Formation.GetRotated(rotation);

            List<HexCell> cells = new List<HexCell>() { centerCell };
            float points = centerCell.Elevation;
            float _keepElevation = centerCell.Elevation;
            
            foreach (HexDirection direction in (HexDirection[])System.Enum.GetValues(typeof(HexDirection)))
            {
                if (formationRotated.outerElements[(int)direction].IsValidElement(Configurations._configs.mergedBuildings.ValidBlockersForMBFormations))
                {
                    HexCell neighborCell = centerCell.GetNeighbor(direction);
                    // A neighbor missing at the map edge is left out, so near the border the
                    // footprint can have fewer cells than the formation describes.
                    if (neighborCell != null)
                    {
                        points += neighborCell.Elevation;
                        _keepElevation = Mathf.Max(_keepElevation, neighborCell.Elevation);
                        cells.Add(neighborCell);
                    }
                }
            }

            HexCoordinates[] coordinates = new HexCoordinates[cells.Count];
            
            for (int i = 0; i < coordinates.Length; i++)
                coordinates[i] = cells[i].Coordinates;

            this.hexCells = cells;
            this.hexCoordinates = coordinates;
        }

        /// <summary>
        /// With stored coordinates, each one is resolved through GetHexCell, which yields null
        /// entries when no game is running.
        /// </summary>
        private void SetHexcells()
        {
            if (hexCoordinates == null)
            {
                SetHexCoordinates();
                return;
            }

            hexCells = new List<HexCell>(hexCoordinates.Length);
            for (int i = 0; i < hexCoordinates.Length; i++)
                hexCells.Add(GetHexCell(hexCoordinates[i]));
        }

        public HexCoordinates[] GetHexCoordinates()
        {
            if (hexCoordinates == null)
            {
                SetHexCoordinates();
            }
            return hexCoordinates;
        }

        public HexCell GetCenterHexCell()
        {
            if (centerCell == null)
            {
                centerCell = GetHexCell(centerCoordinates);
            }
            return centerCell;
        }

        public List<HexCell> GetHexCells()
        {
           // For the None type the cached list is returned as it is, possibly null, and no
           // footprint is derived.
           if (buildingType == MergedBuildingType.None)
               return hexCells;
           
            if (hexCells == null)
            {
                if (hexCoordinates == null)
                {
                    SetHexCoordinates();
                    return hexCells;
                }

                hexCells = new List<HexCell>(hexCoordinates.Length);
                for (int i = 0; i < hexCoordinates.Length; i++)
                    hexCells.Add(GetHexCell(hexCoordinates[i]));
            }
            return hexCells;
        }

        public HexCell GetHexCell(HexCoordinates hexCoordinates)
        {
            if (Game.currentGame != null)
            {
                return Game.currentGame.hexGrid.GetCell(hexCoordinates);
            }

            return null;
        }

        /// <summary>
        /// Averages the world positions of all footprint cells; for example, cells at (0,0,0) and
        /// (2,0,4) give (1,0,2). The list is filled first if it has not been built yet.
        /// </summary>
        public Vector3 GetCenterPosition()
        {
            Vector3 pos = Vector3.zero;
            if(hexCells == null)
                GetHexCells();
          
            for (int i = 0; i < hexCells.Count; i++)
            {
                pos += hexCells[i].Position;
            }

            return pos / hexCells.Count;
        }
    }
}
