/*
 * Places, removes and changes the objects on hex cells: reward features and biomes, extra cards,
 * pooled building and marker objects, and the keep upgrade. A local extra build runs through
 * BuildExtra, which captures the cell's prior state, calls DoLocalExtraAction, PlaceExtra and then
 * PerformExtraAction. The callback of PerformExtraAction records lastPlayerAction once the map
 * edit completes, and BuildExtra then registers the extra with localPlayer, adds points and starts
 * the animations. Another player's extra enters through PlaceExtra with byOtherPlayer set, and
 * PlaceExtra then runs the map action itself. The HexCell fields builtObject, placedBuilding,
 * builtObjectId and placedMarker are shared by every placement and removal method here. Pooled
 * objects are despawned with the prefab, or the extra type, that matches how they were spawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using MyBox;
using TerraScape.Configs;
using TerraScape.Map;
using TerraScape.Map.Editor;
using UnityEngine;

namespace TerraScape.Gameplay {
    public partial class Game : MonoBehaviour {

        #region Rewards

        /// <summary>
        /// Coroutine with three outcomes: a biome-only change, a feature or blocker change with an
        /// optional biome change, or nothing. When nothing changes, the callback is invoked right
        /// here. Otherwise the callback is handed to the HexMapEditor call. VFX are spawned only
        /// when the playSpawnFeatureVfx setting is on, and only for a change that the editor
        /// reports as actually made.
        /// </summary>
        private IEnumerator SpawnRewardFeatureDelayed(RangeReward rangeReward, HexCell cell, bool changeBiomeOnly, float delaySec, Action callback = null) {
            // Everything below runs one frame after the coroutine starts, so the caller finishes
            // its current frame before the cell is touched.
            yield return 0;

            if (changeBiomeOnly) {
                // A biome that cannot be changed as a reward, or one the cell already has, leaves
                // the cell as it is. The callback still fires in that case, so a caller waiting on
                // it is not left hanging.
                if (rangeReward.biome.CanBeChangedAsReward() && cell.CurrentBiome != rangeReward.biome) {
                    // The last lambda receives whether the biome really changed. The VFX is
                    // spawned at the cell position, using the rotation stored on the VFX prefab.
                    HexMapEditor.SetCurrentBiomeWithDelayStatic(cell, rangeReward.biome, delaySec, true, callback, changedBiome => {
                        if (Settings.GameSettings.gameSettings.playSpawnFeatureVfx) {
                            if (changedBiome) {
                                if (Configurations._configs.mapFeatures.ChangeBiomeVfx != null) {
                                    Instantiate(Configurations._configs.mapFeatures.ChangeBiomeVfx, cell.Position, Configurations._configs.mapFeatures.ChangeBiomeVfx.transform.rotation);
                                }
                            }
                        }
                    });
                } else {
                    callback?.Invoke();
                }
            } else if (rangeReward.rewardType != RangeRewardType.None) {
                // A Mine extra on the cell is removed first. RemoveBuiltExtra despawns its pooled
                // object and clears the cell's extra type and id before the feature is written.
                if (cell.ExtraType == ExtraCardType.Mine) {
                    RemoveBuiltExtra(cell);
                }
                
                // HexCellBiome.None here means "leave the biome alone". Legendary features and
                // crumbling boulders never change the biome. Example: a Feature reward with biome
                // Snow on a Meadow cell gives Snow, but the same reward on a Snow cell gives None.
                var biome = HexCellBiome.None;
                if (rangeReward.biome.CanBeChangedAsReward() && rangeReward.rewardType != RangeRewardType.LegendaryFeature && rangeReward.rewardType != RangeRewardType.CrumblingBoulder && cell.CurrentBiome != rangeReward.biome) {
                    biome = rangeReward.biome;
                }
                
                // The callback is forwarded to the editor. The lambda gets two flags, one for the
                // feature or blocker change and one for the biome change.
                HexMapEditor.SetCurrentFeatureOrBlockerAndBiomeWithDelayStatic(cell,rangeReward.feature,biome,delaySec,callback,(changedFeature, changedBiome) => {
                    if (Settings.GameSettings.gameSettings.playSpawnFeatureVfx) {
                        if (changedFeature) {
                            // A reward feature of None means the existing feature is being
                            // cleared, so the removal VFX plays instead of the spawn VFX.
                            if (rangeReward.feature != HexCellFeature.None) {
                                if (Configurations._configs.mapFeatures.SpawnFeatureVfx != null) {
                                    Instantiate(Configurations._configs.mapFeatures.SpawnFeatureVfx, cell.Position, Configurations._configs.mapFeatures.SpawnFeatureVfx.transform.rotation);
                                }
                            } else {
                                if (Configurations._configs.mapFeatures.RemoveFeatureVfx != null) {
                                    Instantiate(Configurations._configs.mapFeatures.RemoveFeatureVfx, cell.Position, Configurations._configs.mapFeatures.RemoveFeatureVfx.transform.rotation);
                                }
                            }
                        }
                        
                        // Testing biome against None keeps the biome VFX for changes this call
                        // requested, not for whatever else the editor reports.
                        if (changedBiome && biome != HexCellBiome.None) {
                            if (Configurations._configs.mapFeatures.ChangeBiomeVfx != null) {
                                Instantiate(Configurations._configs.mapFeatures.ChangeBiomeVfx, cell.Position, Configurations._configs.mapFeatures.ChangeBiomeVfx.transform.rotation);
                            }
                        }
                    }
                });
                
            } else {
                // A reward type of None with changeBiomeOnly false changes nothing, so the caller
                // is released at once.
                callback?.Invoke();
            }
            
        }

        #endregion
        
        #region Extra Cards
        /// <summary>
        /// Builds the selected extra card on hexCell for the local player. It does nothing unless
        /// the card type is real and a preview is active, and it reuses currentPreviewPoints as the
        /// awarded points instead of recounting them.
        /// </summary>
        private void BuildExtra(HexCell hexCell, ExtraCard extra) {
            if (extra.CardType != ExtraCardType.None) {

                if (currentPreview != null) {
                    // Collect previous states
                    int animationDelayCounter = 0;
                    // These copies are taken before DoLocalExtraAction and PlaceExtra modify the
                    // cell, because the PlayerAction built later needs the cell and building state
                    // from before the build.
                    var prevExtraCellData = new HexCellData(hexCell.CellData);
                    // Both lookups use the cell's builtObjectId, and either may be null when no
                    // building or merged building sits on the cell.
                    var builtBuilding = localPlayer.GetBuiltBuildings().GetByID(hexCell.builtObjectId);
                    var builtMergedBuilding = localPlayer.GetBuiltMergedBuildings().GetByID(hexCell.builtObjectId);
                    
                    // Points Range effect kicks in before we count the points
                    if (extra.Points != 0) {
                        PreparePointsRangeAnimation(hexCell, animationDelayCounter);
                    }
                    // The points shown in the preview become the final points for the extra, the
                    // point gain and the PlayerAction.
                    var endPoints = currentPreviewPoints;
                    var prevBuiltCellDatas = new List<HexCellData> {new HexCellData(hexCell.CellData)};
                    var prevBuiltBuildings = new List<BuiltBuilding>();
                    if (builtBuilding != null) {
                        prevBuiltBuildings.Add(builtBuilding.Value);
                    }

                    // Local Action
                    DoLocalExtraAction(hexCell, extra.CardType, builtBuilding, builtMergedBuilding);
                    
                    // The built extra carries the owner's player id, card type, points, rotation
                    // and coordinates. This is the same record that AddBuiltExtra stores and that
                    // PlaceExtra reads.
                    var extraToBuild = new BuiltExtra(localPlayer.GetPlayerId(), null, extra.CardType, endPoints, currentRotation, hexCell.Coordinates);

                    // byOtherPlayer is false, so PlaceExtra neither performs the map action nor
                    // adds points. Both are handled here in BuildExtra.
                    var placedBuilding = PlaceExtra(extraToBuild, false);
                    
                    // Perform Extra Action
                    PerformExtraAction(hexCell, extraToBuild.extraType, () => {
                        var prevMergedBuildingCellDatas = new List<HexCellData> { new HexCellData(hexCell.CellData) };
                        // Cells of a merged building found after the action are appended to
                        // prevBuiltCellDatas. The built cell itself is skipped because it is
                        // already the first entry.
                        if (CheckMergedBuilding(hexCell, out prevBuiltBuildings, out prevMergedBuildingCellDatas)) {
                            if (prevMergedBuildingCellDatas.Count > 0) {
                                for (int i = 0; i < prevMergedBuildingCellDatas.Count; i++) {
                                    if (!prevMergedBuildingCellDatas[i].coordinates.Equals(hexCell.Coordinates)) {
                                        prevBuiltCellDatas.Add(prevMergedBuildingCellDatas[i]);
                                    }
                                }
                            }
                        }
                        
                        // The PlayerAction is assigned inside the callback, so it exists only
                        // after the extra's map edit and any follow-up biome change have finished.
                        lastPlayerAction = new PlayerAction( hexCell, extra.CardType, endPoints, prevExtraCellData, builtBuilding, builtMergedBuilding, prevBuiltCellDatas,prevBuiltBuildings);
                    });
                    
                    // In Sandbox the card count is not reduced, and no replaced building, merged
                    // building or feature is recorded.
                    if (GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox) {
                        localPlayer.AddBuiltExtra(extraToBuild, false, true, BuildingType.None, MergedBuildingType.None, HexCellFeature.None);
                    } else {
                        // A replaced type is recorded only when the card's kind matches what it
                        // replaced: a Mine over a building, or a MergedMine over a merged
                        // building. Every other combination records None.
                        var replacedBuiltBuildingType = extra.CardType == ExtraCardType.Mine && builtBuilding != null ? builtBuilding.Value.buildingType : BuildingType.None;
                        var replacedBuiltMergedBuildingType = extra.CardType == ExtraCardType.MergedMine && builtMergedBuilding != null ? builtMergedBuilding.Value.buildingType : MergedBuildingType.None;
                        var replacedFeatureType = HexCellFeature.None;
                        
                        // The feature type removed by a CrumblingBoulder, or the blocker type
                        // removed by a NaturalBarrier, is read from the snapshot taken before the
                        // map edit.
                        if (extra.CardType == ExtraCardType.CrumblingBoulder && prevExtraCellData.currentFeatureType != HexCellFeature.None) {
                            replacedFeatureType = prevExtraCellData.currentFeatureType;
                            
                        } else if (extra.CardType == ExtraCardType.NaturalBarrier && prevExtraCellData.blockerType != HexCellFeature.None) {
                            replacedFeatureType = prevExtraCellData.blockerType;
                        }
                        
                        gameMenu.ReduceExtraCardCount(extra.CardType);
                        localPlayer.AddBuiltExtra(extraToBuild, true,true,replacedBuiltBuildingType,replacedBuiltMergedBuildingType,replacedFeatureType);
                    }
                    
                    // The points are added whether or not they are zero. With zero points no
                    // points animation is started, and the game-over check is called directly
                    // instead.
                    AddPoints(endPoints);
                    if (extra.Points != 0) {
                        StartPointsAnimation(hexCell, animationDelayCounter, endPoints);
                    } else {
                        CheckAndHandleGameOverStateWhenCountingFinished();
                    }
                    StartReachAnimation(hexCell,animationDelayCounter);
                    // OnBuiltExtra is called with byOtherPlayer false after the preview is
                    // deselected. This is the local counterpart of the call that PlaceExtra makes
                    // for remote extras.
                    DeselectPreview(hexCell, false);
                    if (placedBuilding != null) {
                        placedBuilding.OnBuiltExtra(extra.CardType, false);
                    }
                    
                    // When the setting allows, the same extra card type is selected again after
                    // the build.
                    HandleBuildEnd(() => {
                        SelectExtraCard(extra.CardType);
                    });
                }
            }
        }
        
        
        /// <summary>
        /// Puts an extra's object and cell state on the grid, for the local player as well as for
        /// other players. It returns the placed building, or null when the extra is not buildable
        /// or nothing was spawned.
        /// </summary>
        public Buildings.PlacedBuilding PlaceExtra(BuiltExtra builtExtra, bool byOtherPlayer = false) {
            ExtraCard extraCard = Configurations._configs.extraCards.GetExtraByType(builtExtra.extraType);
            var cell = hexGrid.GetCell(builtExtra.coordinates);
            
            // If cell contains extra, destroy it first otherwise we would only despawn it as pooled object
            if (cell.ExtraType != ExtraCardType.None) {
                // Looks for the player's record of the extra already on this cell, matching both
                // coordinates and type. The extraType check below also rejects an entry whose type
                // is None.
                BuiltExtra? prevExtra = localPlayer.GetBuiltExtras().FirstOrDefault(x => x.coordinates.Equals(cell.Coordinates) && x.extraType == cell.ExtraType);
                if (prevExtra != null && prevExtra.Value.extraType != ExtraCardType.None) {
                    // Remove Prev Built Extra completely from player
                    localPlayer.RemoveBuiltExtra(prevExtra.Value);
                    // The old extra is removed from the player's records and despawned from the
                    // cell before the new one is written. Otherwise its pooled object would still
                    // be tracked on the cell.
                    RemoveBuiltExtra(cell);
                }
            }
            
            Buildings.PlacedBuilding placedBuilding = null;
            // Non-buildable extras spawn no object, and they affect the map only through
            // PerformExtraAction.
            if (extraCard.Buildable) {
                HexMapEditor.SetCurrentFeatureStatic(cell, HexCellFeature.None);
                
                // RemoveBuiltExtra resets builtObjectId to an empty string. The lookups in
                // BuildExtra read this same id.
                cell.builtObjectId = builtExtra.extraId;
                cell.SetExtra(extraCard.CardType);
                placedBuilding = PlaceObject(cell, extraCard.Prefab, extraCard.GroundType, extraCard.ChangedMapBiome, builtExtra.rotation, byOtherPlayer);
                if (placedBuilding != null) {
                    cell.placedBuilding = placedBuilding;
                    
                    // For a remote extra OnBuiltExtra is called here. For a local one, BuildExtra
                    // calls it after deselecting the preview.
                    if (byOtherPlayer) {
                        placedBuilding.OnBuiltExtra(builtExtra.extraType, byOtherPlayer);
                    }

                    placedBuilding.OnPlaced();
                }
                
            }
            
            // A remote extra runs its map action with no callback. In coop the extra's points go
            // to the shared score here, and then the game-over and coop state is checked.
            if (byOtherPlayer) {
                PerformExtraAction(cell, builtExtra.extraType);
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop) {
                    AddPoints(builtExtra.points);
                    CheckGameOverAndCoopState();
                }
            }

            return placedBuilding;
        }
        
        /// <summary>
        /// Runs before PlaceExtra. A Mine removes the building on the cell after counting it in the
        /// game stats, a MergedMine removes the merged building, and a CityHall adds one building
        /// of the cell's building type. Other types, and a null cell, do nothing.
        /// </summary>
        private void DoLocalExtraAction(HexCell cell, ExtraCardType type, BuiltBuilding? building, BuiltMergedBuilding? builtMergedBuilding) {
            if (cell != null) {
                switch (type) {
                    case ExtraCardType.Mine:
                        if (building != null) {
                            // The stats are recorded while the building value is still at hand,
                            // before it is removed from the grid and from the player.
                            localPlayer.AddGameStats(building.Value.buildingType);
                            RemoveBuiltBuilding(building.Value, true);
                            localPlayer.RemoveBuiltBuilding(building.Value, true);
                        }

                        break;
                    case ExtraCardType.MergedMine:
                        if (builtMergedBuilding != null) {
                            RemoveBuiltMergedBuilding(builtMergedBuilding.Value, true);
                            localPlayer.RemoveBuiltMergedBuilding(builtMergedBuilding.Value, true);
                        }
                
                        break;
                    case ExtraCardType.CityHall:
                        AddBuilding(cell.BuildingType,LegendaryBuildingType.None, 1,false);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Applies an extra's effect to the map and invokes the callback when the effect has
        /// finished. Most map-changing cases chain through ChangeBiomeAfterExtraAction. The
        /// grant-deck cases hand the callback straight to the biome setter, and the default case
        /// invokes it immediately.
        /// </summary>
        private void PerformExtraAction(HexCell cell, ExtraCardType type, Action callback = null) {
            if (cell != null) {
                var extra = Configurations._configs.extraCards.GetExtraByType(type);
                
                switch (type) {
                    case ExtraCardType.CrumblingBoulder:
                        // The feature or blocker is cleared with no replacement, and the biome
                        // step runs only after the editor's completion fires.
                        HexMapEditor.SetCurrentFeatureOrBlockerStatic(cell, HexCellFeature.None, null, isBlocker => {
                            ChangeBiomeAfterExtraAction(extra,cell,callback);
                        });
                        break;
                    case ExtraCardType.NaturalBarrier:
                        HexMapEditor.SetCurrentFeatureOrBlockerStatic(cell, HexCellFeature.None, null, isBlocker => {
                            ChangeBiomeAfterExtraAction(extra,cell,callback);
                        });
                        break;
                    case ExtraCardType.RaiseElevation:
                        // Moves the cell up by one step, for example from elevation 3 to 4.
                        // LowerElevation below moves it down by one.
                        HexMapEditor.SetElevationStatic(cell, cell.Elevation + 1, false, () => {
                            ChangeBiomeAfterExtraAction(extra,cell,callback);
                        });
                        break;
                    case ExtraCardType.LowerElevation:
                        HexMapEditor.SetElevationStatic(cell, cell.Elevation - 1, false, () => {
                            ChangeBiomeAfterExtraAction(extra,cell,callback);
                        });
                        break;
                    case ExtraCardType.Nature:
                    case ExtraCardType.Meadow:
                    case ExtraCardType.Stone:
                    case ExtraCardType.Sand:
                    case ExtraCardType.Snow:
                    case ExtraCardType.Ice:
                    case ExtraCardType.Magma:
                    case ExtraCardType.Cursed:
                        // Any extra already on the cell is removed before the biome change.
                        if (cell.ExtraType != ExtraCardType.None) {
                            RemoveBuiltExtra(cell);
                        }

                        HexMapEditor.SetCurrentBiomeStatic(cell, extra.ChangedMapBiome, false, () => {
                            ChangeBiomeAfterExtraAction(extra,cell,callback);
                        });
                        break;
                    case ExtraCardType.GrantNatureDeckCard:
                    case ExtraCardType.GrantMeadowDeckCard:
                    case ExtraCardType.GrantStoneDeckCard:
                    case ExtraCardType.GrantSandDeckCard:
                    case ExtraCardType.GrantSnowDeckCard:
                    case ExtraCardType.GrantIceDeckCard:
                    case ExtraCardType.GrantMagmaDeckCard:
                    case ExtraCardType.GrantCursedDeckCard:
                        // Unlike the biome cards above, these pass true to the setter and skip
                        // ChangeBiomeAfterExtraAction, so the callback runs on the setter's own
                        // completion.
                        HexMapEditor.SetCurrentBiomeStatic(cell, extra.ChangedMapBiome, true,callback);
                        break;
                    case ExtraCardType.Mountains:
                    case ExtraCardType.Plains:
                    case ExtraCardType.Forest:
                    case ExtraCardType.Hills:
                        if (cell.ExtraType != ExtraCardType.None) {
                            RemoveBuiltExtra(cell);
                        }

                        HexMapEditor.SetCurrentBiomeStatic(cell, extra.ChangedMapBiome, false, () => {
                            ChangeBiomeAfterExtraAction(extra,cell,callback);
                        });
                        break;
                    default:
                        callback?.Invoke();
                        break;

                }
                
                // Play Build Sfx from non buildable extra here, otherwise it gets called by each placed building script
                if (!extra.Buildable && extra.BuildSfx != null) {
                    Audio.AudioSystem.Spawn3DSourceOneShot(cell.Position, extra.BuildSfx, extra.BuildSfxVolumeScale);
                }
            } else {
                // Even with a null cell the callback is invoked, so the code that waits on it,
                // such as recording the PlayerAction in BuildExtra, still runs.
                callback?.Invoke();
            }
        }
        
        /// <summary>
        /// Despawns the extra's object, then clears the extra type and id. The order matters,
        /// because DestroyExtra checks ExtraType and would do nothing once it is None. Cells
        /// without an extra are left untouched.
        /// </summary>
        public void RemoveBuiltExtra(HexCell cell) {
            if (cell != null) {
                if (cell.ExtraType != ExtraCardType.None) {
                    DestroyExtra(cell);
                    
                    cell.SetExtra(ExtraCardType.None);
                    cell.builtObjectId = "";
                }    
            }
        }
        
        public void RemoveBuiltExtra(BuiltExtra extra, bool byOtherPlayer = false) {
            // Finds the cell at the extra's coordinates and removes whatever extra sits there.
            RemoveBuiltExtra(hexGrid.GetCell(extra.coordinates));
        }
        #endregion
        
        #region Objects and Markers

        /// <summary>
        /// Spawns a pooled building or extra object on the cell and ties it to the cell. It also
        /// consumes any feature on the cell and applies the object's biome. It returns the object's
        /// PlacedBuilding component, or null when there is no prefab or no spawned object.
        /// </summary>
        private Buildings.PlacedBuilding PlaceObject(HexCell hexCell, GameObject prefab, GroundType groundType, HexCellBiome changedMapBiome, Rotation rotation,  bool byOtherPlayer = false) {
            Vector3 buildPosition;
            if (groundType == GroundType.Underwater) {
                // Underwater objects sit just below the water surface rather than on the cell.
                // Example: WaterLevel 3 gives a height of 3 × 2 − 0.1 = 5.9.
                buildPosition = new Vector3(hexCell.Position.x, hexCell.WaterLevel * 2f -0.1f , hexCell.Position.z);
            } else {
                buildPosition = hexCell.Position;
            }

            if (prefab != null) {
                // Only the Y axis is rotated, by the degree value that GameHelper returns for the
                // rotation.
                var hexCellRotation = Quaternion.Euler(0,GameHelper.GetDegreeFromRotation(rotation) , 0);
                var newObj = Optimizations.ObjectPool.Spawn(prefab, buildPosition, hexCellRotation, buildingsContainer);
                // builtObject is assigned before the null check, so it holds whatever Spawn
                // returned.
                hexCell.builtObject = newObj;
                if (newObj != null) {
                    
                    var placedBuilding = newObj.GetComponent<Buildings.PlacedBuilding>();
                    hexCell.placedBuilding = placedBuilding;
                    
                    if (placedBuilding != null) {
                        placedBuilding.OnPlaced();
                    }
                    
                    var placeable = newObj.GetComponent<Placeable>();
                    // Passes this cell to DestroyPlaceables together with the new object's
                    // Placeable component and the byOtherPlayer flag.
                    DestroyPlaceables(placeable, new List<HexCell>() {hexCell}, byOtherPlayer) ;
                    
                    // Listeners are notified of remote changes only when currentBuildingData is
                    // set, and they receive its building and legendary type.
                    if (byOtherPlayer && currentBuildingData != null) {
                        onChangesByOtherPlayer?.Invoke(currentBuildingData.Value.building, currentBuildingData.Value.legendaryBuildingType);
                    }
                    
                    // Handle Feature
                    var redrawProps = false;
                    // Placing an object consumes the cell's feature: it is counted in the stats,
                    // cleared, and its object destroyed outright rather than despawned. Props are
                    // redrawn afterwards unless the cell's FeatureType is Barrier.
                    if (hexCell.CurrentFeatureType != HexCellFeature.None) {
                        localPlayer.AddGameStats(hexCell.CurrentFeatureType);
                        hexCell.SetCurrentFeature(HexCellFeature.None);
                        if (hexCell.featureObject != null) {
                            Destroy(hexCell.featureObject);
                            hexCell.featureObject = null;
                        }

                        if (hexCell.FeatureType != HexCellFeature.Barrier) {
                            redrawProps = true;
                        }
                    }

                    // When the object changes the cell's biome, the biome setter is called and no
                    // separate prop redraw is requested. When the biome is unchanged or none is
                    // given, the props are redrawn only if the feature was cleared.
                    if (changedMapBiome != HexCellBiome.None) {
                        if (hexCell.CurrentBiome != changedMapBiome) {
                            HexMapEditor.SetCurrentBiomeStatic(hexCell, changedMapBiome);
                        } else {
                            if (redrawProps) {
                                HexMapEditor.RedrawPropsStatic(hexCell);
                            }
                        }
                    } else {
                        if (redrawProps) {
                            HexMapEditor.RedrawPropsStatic(hexCell);
                        }
                    }
                    
                    return placedBuilding;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Spawns a marker or ping with no rotation, using the cell's IsUnderwater flag rather than
        /// a ground type to pick its height. Only markers are stored on the cell and recoloured
        /// from the marker colour config.
        /// </summary>
        private Buildings.PlacedBuilding PlaceMarkerOrPing(HexCell hexCell, GameObject prefab, bool isMarker, MapMarkerColorType markerColorType = MapMarkerColorType.Board,  bool byOtherPlayer = false) {
            Vector3 buildPosition;
            if (hexCell.IsUnderwater) {
                buildPosition = new Vector3(hexCell.Position.x, hexCell.WaterLevel * 2f -0.1f , hexCell.Position.z);
            } else {
                buildPosition = hexCell.Position;
            }
            
            if (prefab != null) {
                var newObj = Optimizations.ObjectPool.Spawn(prefab, buildPosition, Quaternion.identity, buildingsContainer);
                if (isMarker) {
                    hexCell.placedMarker = newObj;
                    // Looks up the colours for the requested marker colour type. When no entry is
                    // found, the spawned marker keeps its own colours.
                    var markerColor = Configurations._configs.markers.GetMapMarkerColorByType(markerColorType);
                    if (markerColor != null) {
                        var colorChanger = newObj.GetComponent<Utilities.ColorChanger>();
                        if (colorChanger != null) {
                            colorChanger.OverrideColors(markerColor.Value.meshColor, markerColor.Value.decalColor);
                        }
                    }
                }
                
                if (newObj != null) {
                    
                    var placedBuilding = newObj.GetComponent<Buildings.PlacedBuilding>();
                    if (placedBuilding != null) {
                        placedBuilding.OnPlaced();
                    }
                    
                    if (byOtherPlayer && currentBuildingData != null) {
                        onChangesByOtherPlayer?.Invoke(currentBuildingData.Value.building, currentBuildingData.Value.legendaryBuildingType);
                    }
                    
                    return placedBuilding;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Moves an existing marker to the cell's current position, using the same underwater rule
        /// as PlaceMarkerOrPing. Cells without a marker, or whose marker type is None, are ignored.
        /// </summary>
        public void UpdatePlacedMarkerPosition(HexCell hexCell) {
            if (hexCell != null && hexCell.placedMarker != null && hexCell.MapMarkerType != MapMarkerType.None) {
                Vector3 buildPosition;
                if (hexCell.IsUnderwater) {
                    buildPosition = new Vector3(hexCell.Position.x, hexCell.WaterLevel * 2f -0.1f , hexCell.Position.z);
                } else {
                    buildPosition = hexCell.Position;
                }

                hexCell.placedMarker.transform.position = buildPosition;
            }
        }
        
        /// <summary>
        /// The despawn is keyed by the cell's extra type, so this has to run while ExtraType is
        /// still set.
        /// </summary>
        private void DestroyExtra(HexCell hexCell) {
            if (hexCell != null && hexCell.builtObject != null && hexCell.ExtraType != ExtraCardType.None) {
                // Destroy without creating pool
                Optimizations.ObjectPool.DespawnExtraCardByType(hexCell.builtObject,hexCell.ExtraType);
            }
        }
        
        /// <summary>
        /// Despawns a building's object, but only if the cell still holds that building type,
        /// unless forceDestroy is set. The prefab is resolved from the stored prefabIndex and the
        /// current seasonal event, and passed to Despawn together with the object.
        /// </summary>
        private void DestroyBuilding(HexCell hexCell, BuiltBuilding builtBuilding, bool forceDestroy = false) {
            if (hexCell != null && hexCell.builtObject != null) {
                if (forceDestroy || hexCell.BuildingType == builtBuilding.buildingType) {
                    var buildingPrefab = Configurations._configs.buildings.GetBuildingByType(builtBuilding.buildingType);
                    var prefabToDestroy = buildingPrefab.GetWeightedPrefabByIndex(builtBuilding.prefabIndex).GetPrefab(currentSeasonalEventType);
                    Optimizations.ObjectPool.Despawn(prefabToDestroy, hexCell.builtObject);    
                }
            }
        }
        
        /// <summary>
        /// Same as DestroyBuilding, for merged buildings, indexing WeightedPrefabs directly with
        /// the stored prefabIndex.
        /// </summary>
        private void DestroyMergedBuilding(HexCell hexCell, BuiltMergedBuilding builtMergedBuilding, bool forceDestroy = false) {
            if (hexCell != null && hexCell.builtObject != null) {
                if (forceDestroy || hexCell.MergedBuildingType == builtMergedBuilding.buildingType) {    
                    var buildingPrefab = Configurations._configs.mergedBuildings.GetMergedBuildingByType(builtMergedBuilding.buildingType);
                    var prefabToDestroy = buildingPrefab.WeightedPrefabs[builtMergedBuilding.prefabIndex].GetPrefab(currentSeasonalEventType);
                    Optimizations.ObjectPool.Despawn(prefabToDestroy, hexCell.builtObject);    
                }
            }
        }

        /// <summary>
        /// Despawns the marker object using the prefab configured for the cell's marker type.
        /// </summary>
        private void DestroyMapMarker(HexCell hexCell) {
            if (hexCell != null && hexCell.placedMarker != null && hexCell.MapMarkerType != MapMarkerType.None) {
                
                var placedMarkerConfig = Configurations._configs.markers.GetMarkerByType(hexCell.MapMarkerType);
                Optimizations.ObjectPool.Despawn(placedMarkerConfig.Prefab, hexCell.placedMarker);
            } 
        }
        
        #endregion

        #region State
        /// <summary>
        /// Runs after a build. Nothing happens unless the game is still running or has been won.
        /// The selection callback fires only when keepBuildingsSelected is on and the local player
        /// has the turn, and the end-turn button is refreshed in either case.
        /// </summary>
        private void HandleBuildEnd(Action keepSelectedCallback) {
            var gameOverState = localPlayer.GetGameOverState();
            if (gameOverState == GameOverState.running || gameOverState == GameOverState.SPWon || gameOverState == GameOverState.ChallengeWon || gameOverState == GameOverState.MPWon) {
                if (Settings.GameSettings.gameSettings.keepBuildingsSelected && localPlayer.HasTurn && keepSelectedCallback != null) {
                    keepSelectedCallback.Invoke();
                }

                UpdateEndCurrentTurnButton();
            }
        }

        /// <summary>
        /// Raises the keep one upgrade step. Free, MultiplayerVS and Sandbox use the player's own
        /// keeps, coop uses every keep, and any other mode finds none and does nothing. Exactly one
        /// keep is required, and more than one only logs an error.
        /// </summary>
        public void UpgradeKeep() {
            var allKeeps = new List<BuiltBuilding>();
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox) {
                allKeeps = localPlayer.GetOwnBuiltBuildings().GetAllOwnByType(localPlayer.GetPlayerId(), BuildingType.Keep);
            } else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop) {
                allKeeps = localPlayer.GetBuiltBuildings().GetAllByType(BuildingType.Keep);
            }

            if (allKeeps.Count == 1) {
                var keep = allKeeps[0];
                var currentKeepStep = localPlayer.GetCurrentKeepUpgradeStep();
                KeepUpgradeStep? nextkeepLevel = localPlayer.GetNextKeepUpgradeStep();
                if (nextkeepLevel != null) {
                    var nextKeepStep = nextkeepLevel.Value;
                    // The upgrade happens only when the next step needs a higher player level than
                    // the current one. The slot notices and deck check further down run
                    // regardless, whenever a next step exists.
                    if (currentKeepStep.playerLevel < nextKeepStep.playerLevel) {
                        Debug.LogFormat("GAME: UpgradeKeep {0} -> {1} (variant: {2})",currentKeepStep.keepLevel,nextKeepStep.keepLevel,nextKeepStep.keepVariant);
                        
                        // if keep variant changed, change keep model
                        var changeModel = true;
                        // A new keep variant needs a different model. The prefab index is the
                        // first weighted prefab whose buildingVariant matches, or 0 if none does.
                        // Example: variants at indexes 0, 1 and 2, with the next variant at 2,
                        // give prefabIndex 2.
                        if (currentKeepStep.keepVariant != nextkeepLevel.Value.keepVariant) {
                            var keepConfig = Configurations._configs.buildings.GetBuildingByType(BuildingType.Keep);
                            
                            var prefabIndex = 0;
                            for (int i = 0; i < keepConfig.WeightedPrefabs.Count; i++) {
                                if (keepConfig.WeightedPrefabs[i].buildingVariant == nextKeepStep.keepVariant) {
                                    prefabIndex = i;
                                    break;
                                }
                            }
                            
                            var upgradedKeepIsBuiltBuilding = new BuiltBuilding(keep) {
                                upgradeLevel = nextKeepStep.keepLevel,
                                prefabIndex = prefabIndex,
                                points = nextKeepStep.additionalPoints,
                            };
                            
                            // In coop the model is kept when the keep is already at or above the
                            // new upgrade level, and only the stats are updated.
                            if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop) {
                                // compare upgrade level instead of player level since building upgrade object has no player
                                if (upgradedKeepIsBuiltBuilding.upgradeLevel <= keep.upgradeLevel) {
                                    changeModel = false;
                                }
                            }
                            
                            if (changeModel) {
                                // The old keep is removed before the upgraded one is placed.
                                // OnUpgraded is then called on the newly placed building at the
                                // keep's cell.
                                RemoveBuiltBuilding(keep, false);
                                PlaceBuilding(upgradedKeepIsBuiltBuilding, out var prevMergedBuildingCellDatas).OnUpgraded(hexGrid.GetCell(upgradedKeepIsBuiltBuilding.coordinates));
                                localPlayer.UpgradeBuilding(keep, upgradedKeepIsBuiltBuilding);    
                            } else {
                                localPlayer.AddGameStats(upgradedKeepIsBuiltBuilding.buildingType, upgradedKeepIsBuiltBuilding.points);
                            }
                        } else {
                            // The variant is unchanged, so only the keep's data is upgraded and
                            // the existing model stays.
                            localPlayer.UpgradeBuilding(keep, new BuiltBuilding(keep) { upgradeLevel = nextKeepStep.keepLevel, points = nextKeepStep.additionalPoints });
                        }
                        
                        // Handle upgrade
                        localPlayer.SetCurrentKeepLevel(nextKeepStep.keepLevel);
                        gameMenu.AddKeepHasBeenUpgradedNotificationEntry(nextKeepStep.keepLevel);
                        // Sets the flag for rolling new random decks, and records the upgrade as
                        // the last player action with no cell.
                        rollNewRandomDecks = true;
                        lastPlayerAction = new PlayerAction(PlayerAction.PlayerActionType.UpgradedKeep,null,0,0,0,0);

                        // Keep upgrade bonus
                        if (nextKeepStep.additionalPoints > 0) {
                            // The bonus is animated and added only when the model was swapped.
                            // Otherwise the state is checked directly without adding the bonus.
                            if (changeModel) {
                                // SetTotalSpecialPoints ultimately triggers end of turn actions
                                currentGame.gameMenu.inWorldUiPoolingSystem
                                    .GetPooledPointsLabelAnimated(hexGrid.GetCell(keep.coordinates), UI.PointsLabelBuildingType.SpecialBuilding)
                                    .SetTotalSpecialPoints(nextKeepStep.additionalPoints, CheckCurrentState);
                                
                                AddPoints(nextKeepStep.additionalPoints);
                            } else {
                                CheckGameOverAndCoopState();
                            }
                        } else {
                            CheckGameOverAndCoopState();
                        }
                    }
                    
                    // When both slot counts grow, the deck notice is shown now and the extra
                    // notice follows with a delay. When only the extra count grows, its notice is
                    // shown at once.
                    if (nextKeepStep.selectableDecks > currentKeepStep.selectableDecks) {
                        gameMenu.ShowDeckSelectionSlotNotice();

                        if (nextKeepStep.selectableExtras > currentKeepStep.selectableExtras) {
                            gameMenu.ShowExtraSelectionSlotNoticeWithDelay();
                        }
                    } else {
                        if (nextKeepStep.selectableExtras > currentKeepStep.selectableExtras) {
                            gameMenu.ShowExtraSelectionSlotNotice();
                        }
                    }
                    
                    // Checks wheter next deck has to be changed to match keep level
                    CheckNewDeckChoice(localPlayer.GetCurrentPoints(), true);
                    // Updates the keep progress display with the player's current points, after
                    // the deck choice has been checked against them.
                    gameMenu.SetKeepCurrentProgress(localPlayer.GetCurrentPoints());
                }
            } else if (allKeeps.Count > 1) {
                Debug.LogErrorFormat("GAME: TryUpgradeKeep - Invalid keep count");
            } 
        }
        
        /// <summary>
        /// Centres the camera on the first of the local player's own keeps. Nothing happens when
        /// the player has none.
        /// </summary>
        public void FocusKeep() {
            var availableKeeps = localPlayer.GetOwnBuiltBuildings().GetAllOwnByType(localPlayer.playerData.playerId,BuildingType.Keep);
            if (availableKeeps != null && availableKeeps.Count > 0) {
                var keep = availableKeeps[0];
                FocusCoordinates(keep.coordinates);
            }
        }

        public void FocusBuilding(BuiltBuilding building) {
            FocusCoordinates(building.coordinates);
        }
        
        public void FocusExtra(BuiltExtra extra) {
            FocusCoordinates(extra.coordinates);
        }

        /// <summary>
        /// Moves the camera to the cell at these coordinates, using the zoom level configured for
        /// focusing buildings.
        /// </summary>
        public void FocusCoordinates(HexCoordinates coordinates) {
            HexMapCamera.FocusStatic(hexGrid.GetCell(coordinates).Position,Configurations._configs.buildings.FocusZoomLevel);
        }
        #endregion
    }
}
