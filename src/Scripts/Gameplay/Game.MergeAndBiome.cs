using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Map;
using TerraScape.Map.Editor;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public partial class Game : MonoBehaviour
    {
        private bool CheckMergedBuilding(HexCell hexCell, out List<BuiltBuilding> prevBuiltBuildings, out List<HexCellData> prevMergeCellDatas)
        {
            prevBuiltBuildings = new List<BuiltBuilding>();
            prevMergeCellDatas = new List<HexCellData>();

            if (hexCell == null || hexCell.MergedBuildingType != MergedBuildingType.None)
            {
                return false;
            }

            MergedBuilding foundMergedBuilding = null;
            MergedBuildingFormationOnMap foundFormationOnMap = default;
            int foundCellCount = 0;

            foreach (MergedBuilding mergedBuilding in Configurations._configs.mergedBuildings.GetAllMergedBuildings())
            {
                foreach (MergedBuildingFormationOnMap formationOnMap in hexCell.GetAllElementsInMergedBuildingShape(mergedBuilding))
                {
                    int cellCount = GetMergeableCellCount(mergedBuilding, formationOnMap);
                    if (cellCount > foundCellCount)
                    {
                        foundMergedBuilding = mergedBuilding;
                        foundFormationOnMap = formationOnMap;
                        foundCellCount = cellCount;
                    }
                }
            }

            if (foundMergedBuilding == null)
            {
                return false;
            }

            MergeBuildings(foundMergedBuilding, foundFormationOnMap, out prevBuiltBuildings, out prevMergeCellDatas);
            return true;
        }

        private int GetMergeableCellCount(MergedBuilding mergedBuilding, MergedBuildingFormationOnMap formationOnMap)
        {
            MergedBuildingFormation requiredFormation = mergedBuilding.Formation.GetRotated(formationOnMap.rotationDirection);
            if (!formationOnMap.formation.IsEqualTo(requiredFormation) || formationOnMap.centerCell.MergedBuildingType != MergedBuildingType.None)
            {
                return 0;
            }

            int cellCount = 1;
            foreach (HexDirection direction in Enum.GetValues(typeof(HexDirection)))
            {
                if (formationOnMap.formation.outerElements[(int)direction].IsValidElement(Configurations._configs.mergedBuildings.ValidBlockersForMBFormations))
                {
                    HexCell neighbor = formationOnMap.centerCell.GetNeighbor(direction);
                    if (neighbor == null || neighbor.MergedBuildingType != MergedBuildingType.None)
                    {
                        return 0;
                    }
                    cellCount++;
                }
            }
            return cellCount;
        }

        private void ChangeBiomeAfterExtraAction(ExtraCard extra, HexCell cell, Action callback = null)
        {
            if (cell.Elevation < 1)
            {
                if (cell.CurrentBiome != HexCellBiome.Ocean && cell.CurrentBiome != HexCellBiome.DeepWater)
                {
                    HexMapEditor.SetWaterStatic(cell, HexCellBiome.Ocean, callback);
                }
                else
                {
                    callback?.Invoke();
                }
                return;
            }

            HexCellBiome biome = extra.ChangedMapBiome;
            if (biome == HexCellBiome.None)
            {
                if (cell.CurrentBiome == HexCellBiome.DeepWater)
                {
                    biome = HexCellBiome.GRASSLAND;
                }
                else if (cell.CurrentBiome == HexCellBiome.Ocean)
                {
                    biome = HexCellBiome.Desert;
                }
                else if (extra.CardType == ExtraCardType.RaiseElevation && cell.Elevation == 2 && cell.CurrentBiome == HexCellBiome.Desert)
                {
                    biome = HexCellBiome.GRASSLAND;
                }
                else if (extra.CardType == ExtraCardType.LowerElevation && cell.Elevation == 1 && cell.CurrentBiome != HexCellBiome.Desert &&
                         cell.GetNeighborsThatAreUnderwater(true).Count > 0)
                {
                    biome = HexCellBiome.Desert;
                }
            }

            if (extra.SpawnFeature != HexCellFeature.None)
            {
                PlaceExtraFeature(cell, extra);
            }

            HexMapEditor.SetCurrentBiomeStatic(cell, biome, true, callback);
        }
    }
}
