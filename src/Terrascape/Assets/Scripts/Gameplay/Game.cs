/*
 * Handles merged buildings on the hex map. It places them over a centre cell and the formation's
 * outer neighbours, removes them again, and spawns timed range rewards around them. It also
 * applies a building upgrade made by another player. MergeBuildings calls the MergedBuilding
 * overload of PlaceMergedBuilding, which builds a BuiltMergedBuilding record. That record goes to
 * the BuiltMergedBuilding overload, which clears the cells, snapshots them, and may reshape
 * terrain through AdjustMapForMergedBuilding before the private overload spawns the prefab. The
 * prevBuiltBuildings and prevMergeCellDatas out lists return that pre-change state to the caller.
 * isBuildingBlocked and IsUndoBlocked stay set while local reward spawns are pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using MyBox;

using TerraScape.Audio;
using TerraScape.Buildings;
using TerraScape.Configs;
using TerraScape.Map;
using TerraScape.Map.Editor;

using TerraScape.Networking;
using TerraScape.Optimizations;
using TerraScape.UI;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TerraScape.Gameplay
{
    public partial class Game : MonoBehaviour
    {
        /// <summary>
        /// Does nothing unless byOtherPlayer is true. In coop mode, another player's Keep only
        /// replaces the old building if its level is above every local Keep; otherwise
        /// DoCoopBuiltBuildingAction handles it. For example, with local Keeps at levels 1 and 3,
        /// an incoming level 3 Keep is not placed, but a level 4 Keep is.
        /// </summary>
        public void UpgradeBuiltBuilding(BuiltBuilding oldBuilding, BuiltBuilding newBuilding, bool byOtherPlayer)
        {
            if (byOtherPlayer)
            {
                List<HexCellData> prevMergeCellDatas = new List<HexCellData>();
                bool checkAddTown = true;

                if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop &&
                    newBuilding.buildingType == BuildingType.Keep)
                {
                    List<BuiltBuilding> allTowns = localPlayer.GetBuiltBuildings().GetAllByType(BuildingType.Keep);
                    // Starts at -1, so with no local Keeps any upgrade level of 0 or more passes
                    // the check and is placed.
                    int maxLevel = -1;

                    for (int i = 0; i < allTowns.Count; i++)
                    {
                        if (allTowns[i].upgradeLevel > maxLevel)
                            maxLevel = allTowns[i].upgradeLevel;
                    }

                    if (newBuilding.upgradeLevel <= maxLevel)
                        checkAddTown = false;
                }

                if (checkAddTown)
                {
                    // The old building is removed before the new one is placed on the same cell,
                    // both flagged as coming from another player.
                    RemoveBuiltBuilding(oldBuilding, false, byOtherPlayer);
                    PlaceBuilding(newBuilding, out prevMergeCellDatas, byOtherPlayer, true);
                }
                else
                {
                    // Instead of replacing the building, looks up the configured Building for the
                    // new type and hands it to the coop action with the incoming record.
                    if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
                    {
                        Building building = Configurations._configs.buildings.GetBuildingByType(newBuilding.buildingType);
                        DoCoopBuiltBuildingAction(building, newBuilding, true);
                    }
                }
            }
        }

        /// <summary>
        /// Runs in a fixed order. It adds the notification entry, places the building and fills the
        /// out lists, grants extra cards and deck buildings, then adds points. The world position
        /// returned by AddMergedBuildingPoints is where the merge notice is shown.
        /// </summary>
        public void MergeBuildings(MergedBuilding mergedBuilding, MergedBuildingFormationOnMap formationOnMap, out List<BuiltBuilding> prevBuiltBuildings, out List<HexCellData> prevMergeCellDatas)
        {
            Debug.LogFormat("GAME: MergeBuildings -> {0}", mergedBuilding.MergedBuildingType);
            gameMenu.AddMergedBuildingNotificationEntry(mergedBuilding);
            prevBuiltBuildings = new List<BuiltBuilding>();
            prevMergeCellDatas = new List<HexCellData>();
            // The empty lists assigned just above are replaced here by the ones this call creates.
            PlaceMergedBuilding(mergedBuilding, formationOnMap, out prevBuiltBuildings, out prevMergeCellDatas);
            AddExtraCards(mergedBuilding.ExtraCardReward, false);
            AddDeckBuildings(mergedBuilding.BuildingReward, false);
            Vector3 originPos = AddMergedBuildingPoints(mergedBuilding, formationOnMap);
            gameMenu.ShowMergedBuildingNotice(mergedBuilding, formationOnMap, originPos);
        }

        /// <summary>
        /// Turns a formation found on the map into a persistent BuiltMergedBuilding record, then
        /// places it through the record-based overload. The footprint is the centre cell plus each
        /// neighbour whose outer element is valid for the configured blockers. Neighbours that are
        /// null, as at the map edge, are skipped. These cells also define where range rewards
        /// spawn.
        /// </summary>
        public void PlaceMergedBuilding(MergedBuilding mergedBuilding, MergedBuildingFormationOnMap formationOnMap, out List<BuiltBuilding> prevBuiltBuildings, out List<HexCellData> prevMergeCellDatas)
        {
            prevBuiltBuildings = new List<BuiltBuilding>();
            prevMergeCellDatas = new List<HexCellData>();
            List<HexCell> cells = new List<HexCell>() { formationOnMap.centerCell };
            List<HexCoordinates> cellCoordinates = new List<HexCoordinates>() { formationOnMap.centerCell.Coordinates };
        
            foreach (HexDirection direction in Enum.GetValues(typeof(HexDirection)))
            {
                if (formationOnMap.formation.outerElements[(int)direction].IsValidElement(Configurations._configs.mergedBuildings.ValidBlockersForMBFormations))
                {
                    HexCell neighbor = formationOnMap.centerCell.GetNeighbor(direction);
                    if (neighbor != null)
                    {
                        cells.Add(neighbor);
                        cellCoordinates.Add(neighbor.Coordinates);
                    }
                }
            }

            // A random unlocked prefab index is chosen once and stored in the record. The
            // record-based overload looks the prefab up by this index, so the building shows the
            // same model whenever it is placed from the record.
            BuiltMergedBuilding builtMergedBuilding = new BuiltMergedBuilding(localPlayer.GetPlayerId(), null,
                                mergedBuilding.MergedBuildingType, mergedBuilding.WeightedPrefabs.GetRandomUnlockedPrefabIndex(),
                                formationOnMap.rotationDirection, formationOnMap.centerCell.Coordinates, cellCoordinates.ToArray());

            // wasBuilt is true here, so the spawned PlacedBuilding receives OnBuiltMergedBuilding.
            // The record is registered with the local player only after placement has cleared the
            // footprint.
            PlaceMergedBuilding(builtMergedBuilding, out prevBuiltBuildings, out prevMergeCellDatas, true);
            localPlayer.AddBuiltMergedBuilding(builtMergedBuilding, true);

            // While reward features appear one by one, building and undo stay blocked. The lambda
            // clears both flags once the last delayed spawn finishes. SpawnRewardFeatures calls it
            // at once if no cell qualifies, so the flags cannot stay set.
            if (mergedBuilding.RangeReward.range > 0)
            {
                isBuildingBlocked = true;
                IsUndoBlocked = true;
                float spawnDelaySec = Configurations._configs.mergedBuildings.SpawnFeatureRewardDelaySec;
                float spawnDelayStepSec = Configurations._configs.mergedBuildings.SpawnFeatureRewardDelayStepSec;
                List<HexCellData> prevRewardHexCellDatas = SpawnRewardFeatures(mergedBuilding.RangeReward, cells, spawnDelaySec, spawnDelayStepSec,
                    () =>
                    {
                        isBuildingBlocked = false;
                        IsUndoBlocked = false;
                    });
                // Snapshots of reward cells are appended after the footprint snapshots. Footprint
                // cells are excluded from rewards, so no cell appears twice.
                prevMergeCellDatas.AddRange(prevRewardHexCellDatas);
            }
        }

        /// <summary>
        /// Places a merged building from its record, for a local build or one reported by another
        /// player. The footprint comes from the configured formation rotated by the stored
        /// direction, not from the map. Each footprint cell's data is copied into
        /// prevMergeCellDatas before anything changes, centre first.
        /// </summary>
        public void PlaceMergedBuilding(BuiltMergedBuilding builtMergedBuilding, out List<BuiltBuilding> prevBuiltBuildings, out List<HexCellData> prevMergeCellDatas, bool wasBuilt, bool byOtherPlayer = false)
        {
            prevBuiltBuildings = new List<BuiltBuilding>();
            MergedBuilding mergedBuilding = Configurations._configs.mergedBuildings.GetMergedBuildingByType(builtMergedBuilding.buildingType);
            HexCell centerHexCell = hexGrid.GetCell(builtMergedBuilding.centerCoordinates);
            HexDirection rotationDirection = builtMergedBuilding.directionRotation;
            MergedBuildingFormation formation = mergedBuilding.Formation.GetRotated(rotationDirection);
            List<HexCell> cells = new List<HexCell>() { centerHexCell };
            prevMergeCellDatas = new List<HexCellData> { new HexCellData(centerHexCell.CellData) };

            // The elevation sum feeds the average used when AdjustTerrainHeight flattens the
            // footprint.
            float sumElevation = centerHexCell.Elevation;
            float maxElevation = centerHexCell.Elevation;

            foreach (HexDirection direction in Enum.GetValues(typeof(HexDirection)))
            {
                if (formation.outerElements[(int)direction].IsValidElement(Configurations._configs.mergedBuildings.ValidBlockersForMBFormations))
                {
                    HexCell neighbor = centerHexCell.GetNeighbor(direction);
                    if (neighbor != null)
                    {
                        sumElevation += neighbor.Elevation;
                        maxElevation = Mathf.Max(maxElevation, neighbor.Elevation);
                        cells.Add(neighbor);
                        prevMergeCellDatas.Add(new HexCellData(neighbor.CellData));
                    }
                }
            }

            // Without terrain adjustment, the building sits at the centre cell's own elevation.
            int actualMergedBuildingCellElevation = centerHexCell.Elevation;

            if (mergedBuilding.AdjustTerrainHeight)
            {
                float avgElevation = sumElevation / cells.Count;

                // Mathf.RoundToInt rounds halves to the nearest even number, so an exact .5 is
                // sent to Ceil instead. For example, a centre at 2 with neighbours 3, 3 and 2
                // gives 10/4 = 2.5, which becomes 3 rather than 2. For a negative average such as
                // -2.5, the difference is -0.5, so RoundToInt is used.
                if (avgElevation - (int)avgElevation == 0.5f)
                {
                    // If the remainder is 0.5, round up.
                    actualMergedBuildingCellElevation = (int)Mathf.Ceil(avgElevation);
                }
                else
                {
                    // Otherwise, perform standard midpoint rounding.
                    actualMergedBuildingCellElevation = Mathf.RoundToInt(avgElevation);
                }
            }

            // Clears each footprint cell. Any local building on the cell is recorded in
            // prevBuiltBuildings, even a None entry, but only a real type is removed from both the
            // map and the player. Extras, features and blockers are removed. Then the cell is
            // tagged with the merged type and the record's id. If several buildings share
            // coordinates, the last match is the one used.
            for (int i = 0; i < cells.Count; i++)
            {
                List<BuiltBuilding> builtBuildings = localPlayer.GetBuiltBuildings();
                BuiltBuilding? prevBuiltBuilding = null;
                for (int j = 0; j < builtBuildings.Count; j++)
                {
                    BuiltBuilding builtBuilding = builtBuildings[j];
                    if (builtBuilding.coordinates.Equals(cells[i].Coordinates))
                        prevBuiltBuilding = builtBuildings[j];
                }

                if (prevBuiltBuilding != null)
                {
                    prevBuiltBuildings.Add(prevBuiltBuilding.Value);
                    if (prevBuiltBuilding.Value.buildingType != BuildingType.None)
                    {
                        RemoveBuiltBuilding(prevBuiltBuilding.Value, false, false);
                        localPlayer.RemoveBuiltBuilding(prevBuiltBuilding.Value, false);
                    }
                }
                
                // The extra is removed from the player's records and from the map, but only when
                // it has a real type.
                BuiltExtra? prevBuiltExtra = localPlayer.GetBuiltExtras().GetByHexCell(cells[i]);
                if (prevBuiltExtra != null && prevBuiltExtra.Value.extraType != ExtraCardType.None)
                {
                    localPlayer.RemoveBuiltExtra(prevBuiltExtra.Value);
                    RemoveBuiltExtra(cells[i]);
                }
                hexGrid.RemoveFeatures(cells[i]);
                hexGrid.RemoveBlockerFeatures(cells[i]);
                
                cells[i].SetMergedBuilding(mergedBuilding.MergedBuildingType);
                cells[i].builtObjectId = builtMergedBuilding.mergedBuildingId;
            }

            // The height comes from the water level when the centre is underwater. Otherwise it
            // comes from the computed elevation, which may be the flattened average rather than
            // the centre's own height. For example, elevation 3 gives y = 6.
            Vector3 mergedBuildingPosition = centerHexCell.Position;

            if (centerHexCell.IsUnderwater)
                mergedBuildingPosition.y = centerHexCell.WaterLevel * 2f - 0.1f;
            else
                mergedBuildingPosition.y = actualMergedBuildingCellElevation * 2f;

            // When the biome or height changes, spawning is deferred until the map editor reports
            // the last footprint cell finished, so the model lands on the reshaped terrain.
            // Otherwise it spawns immediately. Either way, the prefab comes from the stored index
            // and the current seasonal event.
            if (mergedBuilding.AdjustTerrainHeight || mergedBuilding.ChangedMapBiome != HexCellBiome.None)
            {
                AdjustMapForMergedBuilding(cells, mergedBuilding.ChangedMapBiome, mergedBuilding.AdjustTerrainHeight, actualMergedBuildingCellElevation, 
                    () => PlaceMergedBuilding(centerHexCell, cells, mergedBuilding.WeightedPrefabs[builtMergedBuilding.prefabIndex].GetPrefab(currentSeasonalEventType), builtMergedBuilding.buildingType, rotationDirection, mergedBuildingPosition, wasBuilt, byOtherPlayer, null));
            }
            else
            {
                PlaceMergedBuilding(centerHexCell, cells, mergedBuilding.WeightedPrefabs[builtMergedBuilding.prefabIndex].GetPrefab(currentSeasonalEventType), builtMergedBuilding.buildingType, rotationDirection, mergedBuildingPosition, wasBuilt, byOtherPlayer, null);
            }

            // Applies another player's merge to local state. In coop, the points reward is added
            // and game-over and coop state are re-checked. The type is unlocked for the local
            // player. Range rewards spawn without a callback, so the local building and undo flags
            // are not touched.
            if (byOtherPlayer)
            {
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop && mergedBuilding.PointsReward > 0)
                {
                    AddPoints(mergedBuilding.PointsReward, null);
                    CheckGameOverAndCoopState();
                }

                localPlayer.AddToAdditionalUnlockedMergedBuildings(mergedBuilding.MergedBuildingType);

                if (mergedBuilding.RangeReward.range > 0)
                {
                    float spawnDelaySec = Configurations._configs.mergedBuildings.SpawnFeatureRewardDelaySec;
                    float spawnDelayStepSec = Configurations._configs.mergedBuildings.SpawnFeatureRewardDelayStepSec;
                    List<HexCellData> prevRewardHexCellDatas = SpawnRewardFeatures(mergedBuilding.RangeReward, cells, spawnDelaySec, spawnDelayStepSec);
                    prevMergeCellDatas.AddRange(prevRewardHexCellDatas);
                }
            }
        }

        /// <summary>
        /// Applies the terrain change to each cell, choosing one of four edits. These are biome
        /// plus elevation, biome only, elevation only, or just restoring the original biome when
        /// the cell has none. The callback is tied only to the list's last cell, matched by
        /// coordinates, so it fires once. It fires synchronously when that cell needs no edit.
        /// cells must not be empty; both callers always include the centre.
        /// </summary>
        private void AdjustMapForMergedBuilding(List<HexCell> cells, HexCellBiome changedMapBiome, bool adjustTerrainHeight, int actualMergedBuildingCellElevation, Action callback)
        {
            HexCell lastCell = cells[cells.Count - 1];
            for (int i = 0; i < cells.Count; i++)
            {
                HexCell cell = cells[i];

                if (changedMapBiome != HexCellBiome.None)
                {
                    if (adjustTerrainHeight)
                    {
                        HexMapEditor.SetCurrentBiomeAndElevationStatic(cell, changedMapBiome, actualMergedBuildingCellElevation, () => 
                        {
                            if (cell.Coordinates.Equals(lastCell.Coordinates)) callback?.Invoke();
                        });
                    }
                    else
                    {
                        HexMapEditor.SetCurrentBiomeStatic(cell, changedMapBiome, false, () =>
                        {
                            if (cell.Coordinates.Equals(lastCell.Coordinates)) callback?.Invoke();
                        });
                    }
                }
                else if (adjustTerrainHeight)
                {
                    // A cell with no current biome gets its original biome back together with the
                    // new elevation, rather than an elevation change alone.
                    if (cell.CurrentBiome == HexCellBiome.None)
                    {
                        HexMapEditor.SetCurrentBiomeAndElevationStatic(cell, cell.OriginalBiome, actualMergedBuildingCellElevation, () =>
                        {
                            if (cell.Coordinates.Equals(lastCell.Coordinates)) callback?.Invoke();
                        });
                    }
                    else
                    {
                        HexMapEditor.SetElevationStatic(cell, actualMergedBuildingCellElevation, false, () => 
                        {
                            if (cell.Coordinates.Equals(lastCell.Coordinates)) callback?.Invoke();
                        });
                    }
                }
                else if (cell.CurrentBiome == HexCellBiome.None)
                {
                    HexMapEditor.SetCurrentBiomeStatic(cell, cell.OriginalBiome, false, () =>
                    {
                        if (cell.Coordinates.Equals(lastCell.Coordinates)) callback?.Invoke();
                    });
                }
                else
                {
                    // No edit is needed here, so if this is the last cell the callback runs
                    // immediately.
                    if (cell.Coordinates.Equals(lastCell.Coordinates)) callback?.Invoke();
                }
            }
        }

        /// <summary>
        /// Spawns the pooled prefab under buildingsContainer, rotated 60 degrees per direction
        /// step; direction index 2 gives 120 degrees. Every footprint cell then points to the same
        /// GameObject and PlacedBuilding. OnBuiltMergedBuilding runs only when wasBuilt is true,
        /// while OnPlaced runs whenever the component exists.
        /// </summary>
        private PlacedBuilding PlaceMergedBuilding(HexCell centerHexCell, List<HexCell> cells, GameObject prefab, MergedBuildingType type, HexDirection rotationDirection, Vector3 position, bool wasBuilt, bool byOtherPlayer = false, Action callback = null)
        {
            Quaternion rotation = Quaternion.Euler(0, (int)rotationDirection * 60, 0);
            GameObject mergedBuildingGameObject = ObjectPool.Spawn(prefab, position, rotation, buildingsContainer);
            PlacedBuilding placedBuilding = mergedBuildingGameObject.GetComponent<PlacedBuilding>();

            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].placedBuilding = placedBuilding;
                cells[i].builtObject = mergedBuildingGameObject;
            }

            if (placedBuilding != null)
            {
                if (wasBuilt) placedBuilding.OnBuiltMergedBuilding(type, byOtherPlayer);
                placedBuilding.OnPlaced();
            }

            Placeable placeable = mergedBuildingGameObject.GetComponent<Placeable>();
            DestroyPlaceables(placeable, cells, byOtherPlayer);
            return placedBuilding;
        }

        /// <summary>
        /// Local actions reset the current preview's placeable before the new building gathers and
        /// destroys placeables on its cells. Remote actions leave the local preview as it is.
        /// </summary>
        private void DestroyPlaceables(Placeable placeable, List<HexCell> cells, bool byOtherPlayer)
        {
            if (placeable != null)
            {
                if (currentPreview != null && !byOtherPlayer) currentPreview.placeable.ResetPreviewMode();
                placeable.GatherAndDestroyPlaceables(cells);
            }
        }

        /// <summary>
        /// Undoes a merged building using the same rotated configured formation as placement, so
        /// the cleared cells match the placed ones. A None type is ignored. Each cell loses its
        /// object reference, id and merged type. On demolition, non-underwater cells get the
        /// demolition biome and, if configured, the VFX after the biome is applied. Otherwise,
        /// cells with no current biome get their original biome back.
        /// </summary>
        public void RemoveBuiltMergedBuilding(BuiltMergedBuilding builtMergedBuilding, bool byDemolition, bool byOtherPlayer = false)
        {
            if (builtMergedBuilding.buildingType != MergedBuildingType.None)
            {
                MergedBuilding mergedBuilding = Configurations._configs.mergedBuildings.GetMergedBuildingByType(builtMergedBuilding.buildingType);
                HexCell centerHexCell = hexGrid.GetCell(builtMergedBuilding.centerCoordinates);
                HexDirection rotationDirection = builtMergedBuilding.directionRotation;
                MergedBuildingFormation formation = mergedBuilding.Formation.GetRotated(rotationDirection);

                // The spawned object is destroyed through the centre cell before any cell
                // references are cleared.
                DestroyMergedBuilding(centerHexCell, builtMergedBuilding, false);
                centerHexCell.builtObject = null;
                centerHexCell.builtObjectId = "";
                centerHexCell.SetMergedBuilding(MergedBuildingType.None);

                if (byDemolition)
                {
                    if (!centerHexCell.IsUnderwater)
                    {
                        HexMapEditor.SetCurrentBiomeStatic(centerHexCell, Configurations._configs.buildings.DemolitionBiomeType, false, () =>
                        {
                            if (Configurations._configs.buildings.DemolitionVfx != null)
                                Instantiate(Configurations._configs.buildings.DemolitionVfx, centerHexCell.Position, Configurations._configs.buildings.DemolitionVfx.transform.rotation);
                        });
                    }
                }
                else

                    if (centerHexCell.CurrentBiome == HexCellBiome.None)
                    HexMapEditor.SetCurrentBiomeStatic(centerHexCell, centerHexCell.OriginalBiome, false);

                // Outer cells are collected so that transitions can be repainted once every
                // footprint cell has been reset.
                List<HexCell> outerCells = new List<HexCell>();

                foreach (HexDirection direction in Enum.GetValues(typeof(HexDirection)))
                {
                    if (formation.outerElements[(int)direction].IsValidElement(Configurations._configs.mergedBuildings.ValidBlockersForMBFormations))
                    {
                        HexCell outerCell = centerHexCell.GetNeighbor(direction);
                        if (outerCell != null)
                        {
                            outerCells.Add(outerCell);
                            outerCell.builtObject = null;
                            outerCell.builtObjectId = "";
                            outerCell.SetMergedBuilding(MergedBuildingType.None);

                            if (byDemolition)
                            {
                                if (!outerCell.IsUnderwater)
                                {
                                    HexMapEditor.SetCurrentBiomeStatic(outerCell, Configurations._configs.buildings.DemolitionBiomeType, false, () =>
                                    {
                                        if (Configurations._configs.buildings.DemolitionVfx != null)
                                            Instantiate(Configurations._configs.buildings.DemolitionVfx, outerCell.Position, Configurations._configs.buildings.DemolitionVfx.transform.rotation);
                                    });
                                }
                            }
                            else

                                if (outerCell.CurrentBiome == HexCellBiome.None)
                                HexMapEditor.SetCurrentBiomeStatic(outerCell, outerCell.OriginalBiome, false);
                        }
                    }
                }

                // Repaints transitions for the centre and each outer cell, but only when the
                // building's terrace transition type is neither None nor Destroy.
                if (mergedBuilding.TerraceTransitionTye != HexCellTransition.None && mergedBuilding.TerraceTransitionTye != HexCellTransition.Destroy)
                {
                    HexMapEditor.RepaintTransitionsStatic(centerHexCell, false, false);
                    for (int i = 0; i < outerCells.Count; i++)
                        HexMapEditor.RepaintTransitionsStatic(outerCells[i], false, false);
                }
            }
        }

        /// <summary>
        /// Collects unique cells within range of any footprint cell, excluding footprint cells and
        /// cells that already hold a building. Each candidate is tested for a feature replacement
        /// and, failing that, a biome change. Every eligible cell's state is snapshotted and
        /// returned straight away, while the actual spawns run later as coroutines in random order.
        /// The callback runs after the last spawn, or immediately if range is 0 or nothing
        /// qualifies.
        /// </summary>
        private List<HexCellData> SpawnRewardFeatures(RangeReward rangeReward,
            List<HexCell> buildingCells,
            float initialDelaySec,
            float delaySec,
            Action callback = null)
        {
            List<HexCellData> prevCellDatas = new List<HexCellData>();

            if (rangeReward.range > 0)
            {
                List<HexCell> cells = new List<HexCell>();
                List<int> cellIndices = new List<int>();
                List<int> biomeChangedIndices = new List<int>();
                
                for (int i = 0; i < buildingCells.Count; i++)
                {
                    foreach (HexCoordinates cellCoordinates in buildingCells[i].GetCellCoordsInRange(rangeReward.range))
                    {
                        HexCell cell = hexGrid.GetCell(cellCoordinates);
                        if (cell != null)
                        {
                            // Ghost cells qualify only if they are half or third cells. Those
                            // cells never receive features but can still qualify for a biome
                            // change.
                            if (cell.IsGhostCell == false || cell.IsHalfOrThirdCell)
                            {
                                if (!cell.HasBuilding && !buildingCells.Contains(cell) && !cells.Contains(cell))
                                {
                                    // Every unique candidate is added, eligible or not, so the
                                    // Contains check skips repeats from overlapping ranges.
                                    // cellIndices stores positions in this list.
                                    cells.Add(cell);

                                    bool canFeatureBeReplaced = false;
                                    bool canBeChanged = false;

                                    if (!cell.IsHalfOrThirdCell && rangeReward.rewardType != RangeRewardType.None && rangeReward.feature.CanBeSpawnedAsReward())
                                    {
                                        // Feature eligibility depends on the reward feature and
                                        // reward type. Full, Forest and Empty only fill empty
                                        // cells. The NotSameFeature types allow replacing any
                                        // different feature. The WithBlocker types also override
                                        // blockers, except where a rule below forbids it.
                                        switch (rangeReward.feature)
                                        {
                                            // Forest tolerates an Icicle blocker in the first two
                                            // groups. With a WithBlocker type it can always be
                                            // placed.
                                            case HexCellFeature.Forest:
                                                if (rangeReward.rewardType == RangeRewardType.Full ||
                                                    rangeReward.rewardType == RangeRewardType.Forest ||
                                                    rangeReward.rewardType == RangeRewardType.Empty)
                                                    canFeatureBeReplaced =
                                                        (cell.BlockerType == HexCellFeature.None ||
                                                        cell.BlockerType == HexCellFeature.Icicle) &&
                                                        cell.CurrentFeatureType == HexCellFeature.None;

                                                else if (rangeReward.rewardType == RangeRewardType.EmptyNotSameFeature ||
                                                         rangeReward.rewardType == RangeRewardType.FullNotSameFeature)
                                                    canFeatureBeReplaced =
                                                        (cell.BlockerType == HexCellFeature.None ||
                                                        cell.BlockerType == HexCellFeature.Icicle) &&
                                                        cell.CurrentFeatureType != rangeReward.feature;

                                                else if (rangeReward.rewardType == RangeRewardType.EmptyWithBlocker || 
                                                         rangeReward.rewardType == RangeRewardType.FullWithBlocker)
                                                    canFeatureBeReplaced = true;

                                                break;

                                            // Marsh is only allowed on Desert or SemiDesert. On
                                            // those, Full, Forest and Empty need no current
                                            // feature, while every other type just needs a feature
                                            // different from marsh.
                                            case HexCellFeature.Marsh:
                                                canFeatureBeReplaced =
                                                        cell.CurrentBiome == HexCellBiome.Desert ||
                                                        cell.CurrentBiome == HexCellBiome.SemiDesert;

                                                if (canFeatureBeReplaced == false)
                                                    break;

                                                if (rangeReward.rewardType == RangeRewardType.Full ||
                                                    rangeReward.rewardType == RangeRewardType.Forest ||
                                                    rangeReward.rewardType == RangeRewardType.Empty)
                                                    canFeatureBeReplaced =
                                                        cell.CurrentFeatureType == HexCellFeature.None;

                                                else
                                                    canFeatureBeReplaced =
                                                        cell.CurrentFeatureType != rangeReward.feature;

                                                break;

                                            // With a None reward feature, NotSameFeature types
                                            // pick only cells that have a feature. WithBlocker
                                            // types also take cells with a blocker other than
                                            // Icicle. Any other type accepts every cell.
                                            case HexCellFeature.None:
                                                if (rangeReward.rewardType == RangeRewardType.EmptyNotSameFeature ||
                                                    rangeReward.rewardType == RangeRewardType.FullNotSameFeature)
                                                    canFeatureBeReplaced = cell.CurrentFeatureType != HexCellFeature.None;

                                                else if (rangeReward.rewardType == RangeRewardType.EmptyWithBlocker ||
                                                         rangeReward.rewardType == RangeRewardType.FullWithBlocker)
                                                    canFeatureBeReplaced =
                                                        cell.CurrentFeatureType != HexCellFeature.None ||
                                                        (cell.BlockerType != HexCellFeature.None &&
                                                        cell.BlockerType != HexCellFeature.Icicle);

                                                else
                                                    canFeatureBeReplaced = true;
                                                break;

                                            case HexCellFeature.Crop:
                                            case HexCellFeature.Snow:
                                            case HexCellFeature.Rocks:
                                            case HexCellFeature.HighRocks:
                                            case HexCellFeature.StaticItems1:
                                            case HexCellFeature.StaticItems2:
                                            case HexCellFeature.StaticItems3:
                                            case HexCellFeature.Ice:
                                            case HexCellFeature.TreasureChest:
                                            // Every other feature needs a blocker-free cell for
                                            // Full, Forest and Empty, or for the NotSameFeature
                                            // types. WithBlocker types refuse desert, semi-desert
                                            // and Icicle cells. Other reward types leave the flag
                                            // false.
                                            default:
                                                if (rangeReward.rewardType == RangeRewardType.Full ||
                                                    rangeReward.rewardType == RangeRewardType.Forest ||
                                                    rangeReward.rewardType == RangeRewardType.Empty)
                                                {
                                                    canFeatureBeReplaced =
                                                        cell.BlockerType == HexCellFeature.None
                                                        && cell.CurrentFeatureType == HexCellFeature.None;
                                                }

                                                else if (rangeReward.rewardType == RangeRewardType.EmptyNotSameFeature ||
                                                         rangeReward.rewardType == RangeRewardType.FullNotSameFeature)
                                                {
                                                    canFeatureBeReplaced =
                                                        cell.BlockerType == HexCellFeature.None &&
                                                        cell.CurrentFeatureType != rangeReward.feature;
                                                }

                                                else if (rangeReward.rewardType == RangeRewardType.EmptyWithBlocker ||
                                                         rangeReward.rewardType == RangeRewardType.FullWithBlocker)
                                                {
                                                    canFeatureBeReplaced =
                                                        cell.CurrentBiome != HexCellBiome.Desert &&
                                                        cell.CurrentBiome != HexCellBiome.SemiDesert &&
                                                        cell.BlockerType != HexCellFeature.Icicle;
                                                }
                                                break;
                                        }
                                    }

                                    // A biome change is only tried when no feature applies, and
                                    // only for the None, Forest, FullNotSameFeature and
                                    // FullWithBlocker types. The cell must not already have the
                                    // reward biome and must not be desert or semi-desert.
                                    if (!canFeatureBeReplaced && rangeReward.biome.CanBeChangedAsReward())
                                    {
                                        if (rangeReward.rewardType == RangeRewardType.None ||
                                            rangeReward.rewardType == RangeRewardType.Forest ||
                                            rangeReward.rewardType == RangeRewardType.FullNotSameFeature ||
                                            rangeReward.rewardType == RangeRewardType.FullWithBlocker
                                            )
                                        {
                                            canBeChanged =
                                            cell.CurrentBiome != rangeReward.biome &&
                                            cell.CurrentBiome != HexCellBiome.Desert &&
                                            cell.CurrentBiome != HexCellBiome.SemiDesert;
                                        }
                                    }

                                    if (canFeatureBeReplaced || canBeChanged)
                                    {
                                        // cells.Count - 1 is the index of the cell added above, so
                                        // both index lists point into cells.
                                        cellIndices.Add(cells.Count - 1);

                                        if (canBeChanged)
                                            biomeChangedIndices.Add(cells.Count - 1);

                                        // The snapshot copies the cell data and also records the
                                        // current biome, the vertex colour derived from the
                                        // original and current biomes, and the half or third flag.
                                        HexCellData data = new HexCellData(cell.CellData);
                                        data.currentBiome = cell.CurrentBiome;
                                        data.vertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cell.OriginalBiome, cell.CurrentBiome);
                                        data.isHalfOrThirdCell = cell.IsHalfOrThirdCell;
                                        prevCellDatas.Add(data);
                                    }
                                }
                            }
                        }
                    }
                }

                // Draws candidates at random without replacement, so each one spawns exactly once.
                // Delays grow with draw order, not with distance. For example, 3 cells with a 1.0
                // s initial delay and a 0.2 s step spawn at 1.0, 1.2 and 1.4 s, and the callback
                // is attached only to the third.
                int count = cellIndices.Count();
                if (count > 0)
                {
                    for (int j = 0; j < count; j++)
                    {
                        int randomInt = Helper.RandomRange(0, cellIndices.Count);
                        int cellIndex = cellIndices[randomInt];
                        // The biome flag is read before the index is removed; biomeChangedIndices
                        // itself is never shrunk.
                        bool biomeChanged = biomeChangedIndices.Contains(cellIndex);
                        cellIndices.RemoveAt(randomInt);

                        if (j < count - 1)
                            StartCoroutine(SpawnRewardFeatureDelayed(rangeReward, cells[cellIndex], biomeChanged, initialDelaySec + (j * delaySec)));
                        else
                            StartCoroutine(SpawnRewardFeatureDelayed(rangeReward, cells[cellIndex], biomeChanged, initialDelaySec + (j * delaySec), () =>
                            {
                                callback?.Invoke();
                            }));
                    }
                }
                else
                    callback?.Invoke();
            }
            else
                callback?.Invoke();

            // Returned before any delayed spawn has run, so the snapshots reflect the cells as
            // they were before the rewards.
            return prevCellDatas;
        }
    }
}
