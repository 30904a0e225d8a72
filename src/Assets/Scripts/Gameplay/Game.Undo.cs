/*
 * Reverses the local player's last recorded action and answers a few related game-state queries.
 * Each undo method reads a PlayerAction, negates the points it earned, returns or revokes cards
 * and buildings through AddExtra and AddBuilding, removes game stats, and puts map cells back from
 * the saved prevCellDatas and prevBuiltBuildings. Undoing a merge is callback-driven:
 * UndoRestoreMap chains HexMapEditor and hexGrid completion actions so that the merged building is
 * destroyed and its parts restored only after the last changed cell finishes updating. CanUndo
 * gates all of this by game mode, settings and the type of lastPlayerAction. The remaining methods
 * compute map coverage, forward notifications, apply a built building's points and deck progress,
 * and toggle multiplayer UI.
 */
using UnityEngine;
using System.Collections.Generic;
using TerraScape.Settings;
using TerraScape.Configs;
using TerraScape.Map;
using TerraScape.UI;
using TerraScape.Map.Editor;
using System.Linq;
using TerraScape.Utilities;
using System;
using Mirror;
using TerraScape.Audio;
using TerraScape.WFC;
using TerraScape.Networking;
using DG.Tweening;
using MyBox;

namespace TerraScape.Gameplay
{
    public partial class Game : MonoBehaviour
    {
        private bool previewIsHidden = true;
        private List<HexCoordinates> previewRangeCoordinates = new List<HexCoordinates>();
        private List<DeckType> currentNewlyUnlockedDecks = new List<DeckType>();
        private List<DeckType> currentNewlyUnlockedBuildingDecks = new List<DeckType>();

        private int previousHexCellNumber = -1;

        /// <summary>
        /// Undoes a used extra card: the earned points are subtracted, one card of that type goes
        /// back to the player, its stat is removed, and then the map is restored according to the
        /// card type.
        /// </summary>
        private void UndoLastPlayerUsedExtraAction(PlayerAction playerAction)
        {
            // For this action type enumIndex stores the extra card type, so it is cast straight
            // back.
            ExtraCardType extraType = (ExtraCardType)playerAction.enumIndex;
            // Points are negated rather than recomputed, e.g. an action that earned 4 points calls
            // AddPoints(-4).
            AddPoints(-1 * playerAction.points);
            AddExtra(extraType, 1);

            localPlayer.RemoveGameStats(extraType);

            switch (extraType)
            {
                case ExtraCardType.ImprovementCard:
                    // Only the first entry of prevBuiltBuildings is treated as the building that
                    // stood before the improvement; an empty list yields null and no map change is
                    // made.
                    BuiltBuilding? improvedBuilding = playerAction.prevBuiltBuildings.Count > 0 ? playerAction.prevBuiltBuildings[0] : (BuiltBuilding?)null;
                    if (improvedBuilding != null)
                    {
                        Building improvedBuildingConfig = Configurations._configs.buildings.GetBuildingByType(improvedBuilding.Value.buildingType);
                        localPlayer.RemoveGameStats(improvedBuildingConfig.BuildingType);
                        List<HexCellData> cellDatas = new List<HexCellData>();
                        // The building is placed again from its saved value; the cell data
                        // returned through the out parameter is not used here.
                        PlaceBuilding(improvedBuilding.Value, out cellDatas, false, false);

                        // The cell is set to the configured ChangedMapBiome only when it differs
                        // from the cell's current biome.
                        if (playerAction.cell.CurrentBiome != improvedBuildingConfig.ChangedMapBiome)
                        {
                            HexMapEditor.SetCurrentBiomeStatic(playerAction.cell, improvedBuildingConfig.ChangedMapBiome);
                        }

                        HexMapEditor.SetCurrentFeatureStatic(playerAction.cell, HexCellFeature.None);

                        // Re-registers the saved building with the local player after it has been
                        // placed again on the map.
                        localPlayer.AddBuiltBuilding(improvedBuilding.Value, false,false);
                    }
                    break;
                case ExtraCardType.UpgradeBuildingToMergedBuilding:
                    // The saved merged building is placed again and re-added to the player's list;
                    // when nothing was saved, only the points, card and stat steps above apply.
                    BuiltMergedBuilding? mergedBuilding = playerAction.prevBuiltMergedBuilding;
                    if (mergedBuilding != null)
                    {
                        MergedBuilding mergedBuildingconfig = Configurations._configs.mergedBuildings.GetMergedBuildingByType(mergedBuilding.Value.buildingType);

                        localPlayer.RemoveGameStats(mergedBuildingconfig.MergedBuildingType);

                        List<BuiltBuilding> builtBuildings = new List<BuiltBuilding>();
                        List<HexCellData> cellDatas = new List<HexCellData>();
                        PlaceMergedBuilding(mergedBuilding.Value, out builtBuildings, out cellDatas, false, false);

                        localPlayer.AddBuiltMergedBuilding(mergedBuilding.Value, false);
                    }
                    break;
                case ExtraCardType.LowerElevation:
                case ExtraCardType.RaiseElevation:
                    // Both elevation cards restore from prevCellDatas[0], so the action must carry
                    // at least one saved cell entry or the index throws.
                    HexMapEditor.SetElevationStatic(playerAction.cell, playerAction.prevCellDatas[0].elevation, false);
                    if(playerAction.cell.CurrentBiome != playerAction.prevCellDatas[0].currentBiome){
                        HexMapEditor.SetCurrentBiomeStatic(playerAction.cell, playerAction.prevCellDatas[0].currentBiome);
                    }
                    break;
                case ExtraCardType.LivingWall:
                    // A count of -1 deducts one building of the cell's current type, the same way
                    // negative counts revoke rewards in UndoLastPlayerMergeAction.
                    AddBuilding(playerAction.cell.BuildingType,LegendaryBuildingType.None,-1);
                    break;
                case ExtraCardType.GreenRock:
                case ExtraCardType.BorgeziaRock:
                case ExtraCardType.KorronRock:
                case ExtraCardType.FreylaxRock:
                case ExtraCardType.GardensoulRock:
                case ExtraCardType.ImpedisiumRock:
                case ExtraCardType.OmegonRock:
                case ExtraCardType.PhanarRock:
                // For every rock and resource card the saved biome is restored only if it changed,
                // and the saved feature is always written back.
                case ExtraCardType.AlempyResource:
                    // Only need to check previous terrain because all Mines/Quarries change it
                    if(playerAction.cell.CurrentBiome != playerAction.prevCellDatas[0].currentBiome){
                        HexMapEditor.SetCurrentBiomeStatic(playerAction.cell, playerAction.prevCellDatas[0].currentBiome);
                    }
                    HexMapEditor.SetCurrentFeatureStatic(playerAction.cell, playerAction.prevCellDatas[0].currentFeatureType);
                    break;
                case ExtraCardType.GreenStone:
                case ExtraCardType.BorgezianStone:
                case ExtraCardType.KorronStone:
                case ExtraCardType.FreylaxStone:
                case ExtraCardType.GardensoulStone:
                case ExtraCardType.ImpedisiumStone:
                case ExtraCardType.OmegonStone:
                // Stone cards are undone exactly like the rock group: biome if changed, then the
                // saved feature.
                case ExtraCardType.PhanarStone:
                    // Only need to check previous terrain because all Mines/Quarries change it
                    if(playerAction.cell.CurrentBiome != playerAction.prevCellDatas[0].currentBiome){
                        HexMapEditor.SetCurrentBiomeStatic(playerAction.cell, playerAction.prevCellDatas[0].currentBiome);
                    }
                    HexMapEditor.SetCurrentFeatureStatic(playerAction.cell, playerAction.prevCellDatas[0].currentFeatureType);
                    break;
                case ExtraCardType.NormalQuarry:
                case ExtraCardType.NormalRockQuarry:
                case ExtraCardType.NormalWaterQuarry:
                case ExtraCardType.EconomitaQuarry:
                case ExtraCardType.EconomitaRockQuarry:
                case ExtraCardType.EconomitaWaterQuarry:
                    // Quarries additionally restore the saved blocker, so they compare and reset
                    // biome, blocker and feature from the first saved cell entry.
                    if (playerAction.cell.CurrentBiome != playerAction.prevCellDatas[0].currentBiome){
                        HexMapEditor.SetCurrentBiomeStatic(playerAction.cell, playerAction.prevCellDatas[0].currentBiome);  
                    }

                    if(playerAction.cell.BlockerType != playerAction.prevCellDatas[0].blockerType){
                        HexMapEditor.SetBlockerStatic(playerAction.cell, playerAction.prevCellDatas[0].blockerType, null);
                    }

                    HexMapEditor.SetCurrentFeatureStatic(playerAction.cell, playerAction.prevCellDatas[0].currentFeatureType);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Undoes a build that also produced a merge: the merge is reversed first, then the
        /// building's own points and stats are removed and the building returns to the hand.
        /// </summary>
        private void UndoLastPlayerBuiltAndMergeAction(PlayerAction playerAction){
            UndoLastPlayerMergeAction(playerAction);
            // enumIndex holds the building type and enumIndex2 the legendary variant, which
            // AddBuilding needs to return the right card.
            BuildingType type = (BuildingType)playerAction.enumIndex;

            localPlayer.RemoveGameStats(type, playerAction.points);
            AddPoints(-1 * playerAction.points);
            AddBuilding(type,(LegendaryBuildingType)playerAction.enumIndex2,1);

            // In Challenge and both multiplayer modes deck progress is also updated, passing the
            // action's points negated, e.g. 6 points become -6.
            if(GameData.loadedData.GetCurrentGameMode() is GameMode.Challenge or GameMode.MultiplayerVS or GameMode.MultiplayerCoop){
                Building building = Configurations._configs.buildings.GetBuildingByType(type);
                CheckNewlyUnlockedBuildings(building,  -1 * playerAction.points);
            }
        }

        /// <summary>
        /// Same order as the building variant: the merge is reversed first, then the extra card's
        /// points are deducted and one card is returned.
        /// </summary>
        private void UndoLastPlayerUsedExtraAndMergeAction(PlayerAction playerAction){
            UndoLastPlayerMergeAction(playerAction);
            ExtraCardType type = (ExtraCardType)playerAction.enumIndex;

            localPlayer.RemoveGameStats(type);
            AddPoints(-1 * playerAction.points);
            AddExtra(type, 1);
        }

        /// <summary>
        /// Finds the merged building on the action cell by id, revokes its rewards, clears merged
        /// flags on the cells that held its parts, and builds a callback that destroys it and
        /// restores those parts and the centre cell.
        /// </summary>
        private void UndoLastPlayerMergeAction(PlayerAction playerAction){
            BuiltMergedBuilding? builtMergedBuildingToDestroy = null;
            List<BuiltMergedBuilding> ownBuiltMergedBuildings = localPlayer.GetOwnBuiltMergedBuildings();
            
            // The loop has no break, so if several entries share the id the last one is chosen;
            // with no match nothing is undone here.
            for(int i = 0; i < ownBuiltMergedBuildings.Count; i++){
                if(ownBuiltMergedBuildings[i].mergedBuildingId.Equals(playerAction.cell.builtObjectId)){
                    builtMergedBuildingToDestroy = ownBuiltMergedBuildings[i];
                }
            }    

            if(builtMergedBuildingToDestroy != null){
                MergedBuildingType builtMergedBuildingType = builtMergedBuildingToDestroy.Value.buildingType;
                MergedBuilding mergedBuilding = Configurations._configs.mergedBuildings.GetMergedBuildingByType(builtMergedBuildingType);

                // Rewards are revoked with negated counts, e.g. PointsReward 10 gives
                // AddPoints(-10) and a reward entry of count 2 gives a count of -2.
                AddPoints(-1 * mergedBuilding.PointsReward);

                for(int k = 0; k < mergedBuilding.ExtraCardReward.Count; k++){
                    AddExtra(mergedBuilding.ExtraCardReward[k].cardType, -1 * mergedBuilding.ExtraCardReward[k].count);
                }

                for(int j = 0; j < mergedBuilding.BuildingReward.Count; j++){
                    AddBuilding(mergedBuilding.BuildingReward[j].buildingType, mergedBuilding.BuildingReward[j].legendaryBuildingType, -1 * mergedBuilding.BuildingReward[j].count);
                }

                for(int i = 0; i < playerAction.prevBuiltBuildings.Count; i++){
                    BuiltBuilding? prevBuiltBuilding = playerAction.prevBuiltBuildings[i];

                    if(prevBuiltBuilding != null){
                        HexCell cellToRemove = hexGrid.GetCell(prevBuiltBuilding.Value.coordinates);
                        cellToRemove.SetMergedBuilding(MergedBuildingType.None);

                        // Transitions are repainted only for merged building types that define a
                        // terrace transition.
                        if(mergedBuilding.TerraceTransitionTye != HexCellTransition.None){
                            hexGrid.RepaintAllTransitions(cellToRemove, true, null);
                        }
                    }
                }

                // This work is deferred: it runs either directly or from UndoRestoreMap once the
                // last changed surrounding cell reports completion.
                Action onAllTerraformedCellsUpdatedAction = (() => {
                    DestroyMergedBuilding(playerAction.cell, builtMergedBuildingToDestroy.Value, true);

                    localPlayer.RemoveGameStats(builtMergedBuildingType);
                    localPlayer.RemoveBuiltMergedBuilding(builtMergedBuildingToDestroy.Value, false);

                    // Becomes true when a saved building stood on the action cell itself; in that
                    // case the per-building restore below handles the centre and the centre block
                    // at the end is skipped.
                    bool mergedBuildingCenterWasPreviouslyEmpty = false;

                    for(int i = 0; i < playerAction.prevBuiltBuildings.Count; i++){
                        BuiltBuilding playerActionPrevBuiltBuilding = playerAction.prevBuiltBuildings[i];

                        if(playerActionPrevBuiltBuilding.coordinates.Equals(playerAction.cell.Coordinates)){
                            mergedBuildingCenterWasPreviouslyEmpty = true;
                        }

                        BuiltBuilding? otherBuilding = playerAction.prevBuiltBuildings[i];

                        if(otherBuilding != null){
                            HexCell builtCell = hexGrid.GetCell(otherBuilding.Value.coordinates);

                            // Looks up the saved cell data for this building's cell; the break
                            // right after the match keeps k at that index, which the captured
                            // callback reads when it runs later.
                            for(int k = 0; k < playerAction.prevCellDatas.Count; k++){
                                // We need to make sure that every HexCell that previously contained these buildings, is now restored
                                if(playerAction.prevCellDatas[k].coordinates.Equals(builtCell.Coordinates)){
                                    // Runs after the cell's terrain is back: other cells get their
                                    // saved building id, type and placement again, while the
                                    // centre cell only gets its saved feature; the preview is
                                    // refreshed in both cases.
                                    Action onLastCellUpdatedAction = new Action(() => {
                                        if(!builtCell.Coordinates.Equals(playerAction.cell.Coordinates)){
                                            builtCell.builtObjectId = otherBuilding.Value.buildingId;
                                            builtCell.SetBuilding(otherBuilding.Value.buildingType);
                                            List<HexCellData> cellDatas = new List<HexCellData>();
                                            PlaceBuilding(otherBuilding.Value, out cellDatas, false, false);
                                            localPlayer.AddBuiltBuilding(otherBuilding.Value, false, false);
                                        }else{
                                            HexMapEditor.SetCurrentFeatureStatic(playerAction.cell, playerAction.prevCellDatas[k].currentFeatureType);     
                                        }

                                        PreviewSystem.UpdateCurrentPreview();
                                    });

                                    // When elevation changed, the elevation-only setter is used if
                                    // the biome already matches, otherwise biome and elevation are
                                    // set together; both finish by invoking the callback.
                                    if(builtCell.Elevation != playerAction.prevCellDatas[k].elevation){ 
                                        if(builtCell.CurrentBiome == playerAction.prevCellDatas[k].currentBiome){
                                            HexMapEditor.SetElevationStatic(builtCell, playerAction.prevCellDatas[k].elevation, false, onLastCellUpdatedAction);
                                        }else{
                                            HexMapEditor.SetCurrentBiomeAndElevationStatic(builtCell, playerAction.prevCellDatas[k].currentBiome, playerAction.prevCellDatas[k].elevation, onLastCellUpdatedAction);
                                        }  
                                    }else{
                                        // With unchanged elevation the callback runs at once only
                                        // for terrace-transition types whose biome already
                                        // matches; otherwise setting the saved biome triggers it.
                                        if(mergedBuilding.TerraceTransitionTye != HexCellTransition.None && builtCell.CurrentBiome == playerAction.prevCellDatas[k].currentBiome){
                                            onLastCellUpdatedAction.Invoke();
                                        }else{
                                            HexMapEditor.SetCurrentBiomeStatic(builtCell, playerAction.prevCellDatas[k].currentBiome, true, onLastCellUpdatedAction);
                                        }
                                    }

                                    break;
                                }
                            }
                        }
                    }

                    // Restores the centre cell when no saved building stood there: the merged flag
                    // is cleared and elevation, biome or feature are set from its saved entry.
                    if(!mergedBuildingCenterWasPreviouslyEmpty){
                        playerAction.cell.SetMergedBuilding(MergedBuildingType.None);

                        for(int i = 0; i < playerAction.prevCellDatas.Count; i++){
                            if(playerAction.prevCellDatas[i].coordinates.Equals(playerAction.cell.Coordinates)){
                                // Elevation is restored before the feature only when the biome is
                                // unchanged; the return after the matched entry stops the loop, so
                                // the captured i still points at that entry when the callback
                                // runs.
                                if(playerAction.cell.Elevation != playerAction.prevCellDatas[i].elevation && playerAction.cell.CurrentBiome == playerAction.prevCellDatas[i].currentBiome){
                                    HexMapEditor.SetElevationStatic(playerAction.cell, playerAction.prevCellDatas[i].elevation, false, new Action(() => {
                                        HexMapEditor.SetCurrentFeatureStatic(playerAction.cell, playerAction.prevCellDatas[i].currentFeatureType);
                                    }));
                                }else{
                                     // For terrace-transition types with an unchanged biome,
                                     // transitions are repainted and then the feature is set; in
                                     // every other case feature and biome are set in one call.
                                     if(mergedBuilding.TerraceTransitionTye != HexCellTransition.None && playerAction.cell.CurrentBiome == playerAction.prevCellDatas[i].currentBiome){
                                        hexGrid.RepaintAllTransitions(playerAction.cell, false, new Action(() => {
                                            HexMapEditor.SetCurrentFeatureStatic(playerAction.cell, playerAction.prevCellDatas[i].currentFeatureType);
                                        }));
                                    }else{
                                        HexMapEditor.SetCurrentFeatureOrBlockerAndBiomeStatic(playerAction.cell, playerAction.prevCellDatas[i].currentFeatureType, playerAction.prevCellDatas[i].currentBiome);
                                    }
                                }

                                return;
                            }
                        }
                    } 
                });

                // More than one saved cell means surrounding terrain may need restoring first;
                // exactly one runs the callback directly; a null or empty list runs neither, so
                // the merged building is not destroyed.
                if(playerAction.prevCellDatas != null && playerAction.prevCellDatas.Count > 1){
                    UndoRestoreMap(playerAction, onAllTerraformedCellsUpdatedAction);
                }else if(playerAction.prevCellDatas != null && playerAction.prevCellDatas.Count == 1){
                     onAllTerraformedCellsUpdatedAction.Invoke();
                }
            }
        }

        /// <summary>
        /// Collects the surrounding cells whose terrain differs from the saved data, restores each,
        /// and attaches onAllTerraformedCellsUpdatedAction to the last one so it runs after that
        /// cell's update.
        /// </summary>
        private void UndoRestoreMap(PlayerAction playerAction, Action onAllTerraformedCellsUpdatedAction){
            HexCell cell = hexGrid.GetCell(playerAction.cell.Coordinates);

            List<HexCell> terraformedCellsInArea = new List<HexCell>();
            List<HexCellData> cellDatasOfTerraformedCellsInArea = new List<HexCellData>();

            for(int i = 0; i < playerAction.prevCellDatas.Count; i++){
                HexCell otherCell = hexGrid.GetCell(playerAction.prevCellDatas[i].coordinates);

                // The action cell itself is excluded; UndoLastPlayerMergeAction restores it
                // separately.
                if(!otherCell.Coordinates.Equals(playerAction.cell.Coordinates)){
                    // A cell is skipped only when both it and the action cell hold a Keep.
                    if(cell.BuildingType != BuildingType.Keep || otherCell.BuildingType != BuildingType.Keep){
                        bool foundBuiltBuildingOnCell = false;

                        // Cells that held a saved building are left out because the
                        // merged-building callback rebuilds them, terrain included.
                        for(int l = 0; playerAction.prevBuiltBuildings != null && l < playerAction.prevBuiltBuildings.Count; l++){
                            BuiltBuilding builtBuilding = playerAction.prevBuiltBuildings[l];
                            if(builtBuilding.coordinates.Equals(otherCell.Coordinates)){
                                foundBuiltBuildingOnCell = true;
                                break;
                            }
                        }

                        if(!foundBuiltBuildingOnCell){
                            HexCellData prevCellData = playerAction.prevCellDatas[i];
                            
                            // A cell counts as changed if any of elevation, feature, blocker or
                            // biome differs from its saved entry, e.g. a cell raised by one level
                            // is included even when its biome matches.
                            if(otherCell.Elevation != prevCellData.elevation || otherCell.CurrentFeatureType != prevCellData.currentFeatureType || otherCell.BlockerType != prevCellData.blockerType || otherCell.CurrentBiome != prevCellData.currentBiome){
                                terraformedCellsInArea.Add(otherCell);
                                cellDatasOfTerraformedCellsInArea.Add(playerAction.prevCellDatas[i]);
                            }
                        }
                    }
                }
            }

            if(cellDatasOfTerraformedCellsInArea.Count > 0){
                for(int i = 0; i < cellDatasOfTerraformedCellsInArea.Count; i++){
                    // Declared inside the loop body so each callback captures this iteration's
                    // cell and data rather than the last iteration's.
                    HexCell cellToSetElevation = terraformedCellsInArea[i];
                    HexCellData prevCellData = cellDatasOfTerraformedCellsInArea[i];

                    Action onCellUpdatedAction = new Action(() => {
                        // If the saved entry records an ImprovementCard extra on this cell, its
                        // stat is removed and an ImprovementCard extra is placed again at the cell
                        // using the current rotation.
                        if(prevCellData.extraType == ExtraCardType.ImprovementCard){
                            localPlayer.RemoveGameStats(prevCellData.extraType);
                            BuiltExtra builtExtra = new BuiltExtra(localPlayer.GetPlayerId(), null, ExtraCardType.ImprovementCard, 0, currentRotation, cellToSetElevation.Coordinates);
                            PlaceExtra(builtExtra, false);
                        }
                    });

                    Action doAfterCellUpdate = onCellUpdatedAction;

                    // Only the last collected cell also fires the completion callback, e.g. with
                    // three changed cells, indices 0 and 1 run just their own action and index 2
                    // runs its own action and then the merged-building restore.
                    if (i == cellDatasOfTerraformedCellsInArea.Count-1){
                        doAfterCellUpdate = (() => {
                            onCellUpdatedAction.Invoke();
                            onAllTerraformedCellsUpdatedAction.Invoke();
                        });
                    }

                    // When elevation differs it is restored first, then only the first differing
                    // property among feature, blocker and biome is applied; the feature and
                    // blocker setters also write the saved biome.
                    if(cellToSetElevation.Elevation != prevCellData.elevation){
                        if(cellToSetElevation.CurrentFeatureType != prevCellData.currentFeatureType){
                            HexMapEditor.SetElevationStatic(cellToSetElevation, prevCellData.elevation, false, new Action(() => {
                                HexMapEditor.SetCurrentFeatureOrBlockerAndBiomeStatic(cellToSetElevation, prevCellData.currentFeatureType, prevCellData.currentBiome, doAfterCellUpdate);
                            }));
                        }else if(cellToSetElevation.BlockerType != prevCellData.blockerType){
                            // The merged flag is cleared before the blocker is written back.
                            cellToSetElevation.SetMergedBuilding(MergedBuildingType.None);

                            HexMapEditor.SetElevationStatic(cellToSetElevation, prevCellData.elevation, false, new Action(() => {
                                HexMapEditor.SetCurrentFeatureOrBlockerAndBiomeStatic(cellToSetElevation, prevCellData.blockerType, prevCellData.currentBiome, doAfterCellUpdate);
                            }));
                        }else if(cellToSetElevation.CurrentBiome != prevCellData.currentBiome){
                            HexMapEditor.SetElevationStatic(cellToSetElevation, prevCellData.elevation, false, new Action(() => {
                                HexMapEditor.SetCurrentBiomeStatic(cellToSetElevation, prevCellData.currentBiome, true, doAfterCellUpdate);
                            }));
                        }else{
                           HexMapEditor.SetElevationStatic(cellToSetElevation, prevCellData.elevation, false, doAfterCellUpdate);
                        }
                    }else if(cellToSetElevation.CurrentFeatureType != prevCellData.currentFeatureType){
                        hexGrid.RepaintAllTransitions(cellToSetElevation, true, new Action(() => {
                            HexMapEditor.SetCurrentFeatureOrBlockerAndBiomeStatic(cellToSetElevation, prevCellData.currentFeatureType, prevCellData.currentBiome, doAfterCellUpdate);
                        }));
                    }else if(cellToSetElevation.BlockerType != prevCellData.blockerType){
                        cellToSetElevation.SetMergedBuilding(MergedBuildingType.None);

                        hexGrid.RepaintAllTransitions(cellToSetElevation, true, new Action(() => {
                            HexMapEditor.SetCurrentFeatureOrBlockerAndBiomeStatic(cellToSetElevation, prevCellData.blockerType, prevCellData.currentBiome, doAfterCellUpdate);
                        }));
                    }else if(cellToSetElevation.CurrentBiome != prevCellData.currentBiome){
                        // A biome-only change still passes through SetElevationStatic with the
                        // already-matching elevation before the saved biome is set.
                        HexMapEditor.SetElevationStatic(cellToSetElevation, prevCellData.elevation, false, new Action(() => {
                           HexMapEditor.SetCurrentBiomeStatic(cellToSetElevation, prevCellData.currentBiome, true, doAfterCellUpdate);
                        }));
                    } else {
                        hexGrid.RepaintAllTransitions(cellToSetElevation, true, doAfterCellUpdate);
                    }
                }
            }else{
                // No changed surrounding cells, so the merged-building restore runs immediately.
                onAllTerraformedCellsUpdatedAction.Invoke();
            }
        }

        /// <summary>
        /// Undoes recycling: the points gained are deducted and the recycled count of that building
        /// and legendary variant is returned, e.g. count 3 returns three cards.
        /// </summary>
        private void UndoLastPlayerRecycledBuildingAction(PlayerAction playerAction){
            BuildingType type = (BuildingType)playerAction.enumIndex;

            AddPoints(-1 * playerAction.points);
            AddBuilding(type,(LegendaryBuildingType)playerAction.enumIndex2,playerAction.count);
        }

        /// <summary>
        /// Same as the building variant but for extra cards, returning playerAction.count cards of
        /// the stored type.
        /// </summary>
        private void UndoLastPlayerRecycledExtraAction(PlayerAction playerAction){
            ExtraCardType type = (ExtraCardType)playerAction.enumIndex;

            AddPoints(-1 * playerAction.points);
            AddExtra(type,playerAction.count);
        }

        /// <summary>
        /// Undo is allowed only when it is not blocked, the mode permits it (Challenge or Free with
        /// their settings enabled, Sandbox always, any other mode never) and the last action is one
        /// of the six reversible types.
        /// </summary>
        public bool CanUndo()
        {
            if (IsUndoBlocked)
            {
                return false;
            }
                
            bool result = false;

            // e.g. in Free mode with enableUndoInFreePlay off, this returns false even when a
            // reversible last action exists.
            if (((GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge && GameSettings.gameSettings.enableUndoInChallenges) ||
                (GameData.loadedData.GetCurrentGameMode() == GameMode.Free && GameSettings.gameSettings.enableUndoInFreePlay) ||
                GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox))
            {
                if(lastPlayerAction != null){
                    switch(lastPlayerAction.actionType){
                        case PlayerAction.PlayerActionType.Built:
                        case PlayerAction.PlayerActionType.BuiltAndMerged:
                        case PlayerAction.PlayerActionType.UsedExtra:
                        case PlayerAction.PlayerActionType.RecycledBuilding:
                        case PlayerAction.PlayerActionType.RecycledExtra:
                        case PlayerAction.PlayerActionType.UsedExtraAndMerged:
                            result = true;
                            break;
                    }
                }
            }

            return result;
        }

        private void UpdateUndoButtonState()
        {
            gameMenu.SetUndoInteractable(CanUndo());
        }

        /// <summary>
        /// Returns the percentage of cells not counted as shadow sheep, e.g. 200 cells with 50
        /// shadow sheep give (150 / 200) * 100 = 75; with zero cells the float division gives NaN.
        /// </summary>
        public float GetCoverage(){
            int hexCellCount;

            int biomeCount;
            int elementCount;
            int shadowSheepCount;

            int biomeWaterCount = 0;
            int biomeRockCount = 0;
            int lightThicketCount = 0;
            int darkThicketCount = 0;
            int wildlifeCount = 0;

            // Only the total cell count and the shadow sheep count are used; the other counts are
            // discarded.
            hexGrid.GetCellCount(out hexCellCount, out biomeCount, out elementCount, out shadowSheepCount, out biomeWaterCount, out biomeRockCount, out lightThicketCount, out darkThicketCount, out wildlifeCount);

            return ((((float)hexCellCount - (float)shadowSheepCount)) / hexCellCount) * 100;

        }

        /// <summary>
        /// Forwards to the local player, which holds the notification entries.
        /// </summary>
        public void AddNotificationEntryData(NotificationEntryData notificationEntryData){
            localPlayer.AddNotificationEntryData(notificationEntryData);
        }

        public List<NotificationEntryData> GetNotificationEntryData(){
            return localPlayer.GetNotificationEntryData();
        }

        /// <summary>
        /// Applies a built building's effects: a newly placed Keep sets the keep level, points are
        /// added, game-over and coop state are checked, and the building's deck is progressed or
        /// levelled.
        /// </summary>
        private void DoCoopBuiltBuildingAction(Building building, BuiltBuilding builtBuilding, bool isUpgrade = false)
        {
            // Upgrades skip this, so only a freshly placed Keep takes the keep level from the
            // map's upgrade step for the current level and enables the keep focus button.
            if (builtBuilding.buildingType == BuildingType.Keep && !isUpgrade)
            {
                KeepUpgradeStep upgradeStep = currentMapInfo.GetKeepUpgradeStepByKeepLevel(localPlayer.GetCurrentKeepLevel());

                localPlayer.SetCurrentKeepLevel(upgradeStep.keepLevel);
                gameMenu.SetKeepFocusButton(true);
            }

            AddPoints(builtBuilding.points);

            // Checked after the points are added, so the check sees the new total.
            CheckGameOverAndCoopState();

            if (building.MainBuildingInDeck != DeckType.None)
            {
                int pointsToIncreaseDeckLevel;

                // Deck progress uses either the building's earned points or a fixed amount mapped
                // from its BuildingValue, e.g. with the setting on, a building that earned 3
                // points adds 3.
                if (GameSettings.gameSettings.useBuildingPointsInsteadOfValueForDeckLeveling == true)
                {
                    pointsToIncreaseDeckLevel = builtBuilding.points;
                }
                else
                {
                    pointsToIncreaseDeckLevel = Configurations._configs.buildings.GetPointsByBuildingValue(building.BuildingValue);
                }

                // An already unlocked deck goes through the newly-unlocked-buildings check; a
                // locked deck has its level increased instead.
                if (localPlayer.GetUnlockedDecks().Contains(building.MainBuildingInDeck))
                {
                    CheckNewlyUnlockedBuildings(building, pointsToIncreaseDeckLevel);
                }
                else
                {
                    localPlayer.IncreaseDeckLevel(building, pointsToIncreaseDeckLevel);
                }
            }
        }

        #region Multiplayer
        public void OnPlayersListChanged(List<NetworkPlayer> players)
        {
            Debug.LogFormat("GAME - OnPlayersListChanged");
            // The panel is updated only in multiplayer modes; other modes ignore the player list
            // change.
            if (GameData.loadedData.IsCurrentGameModeMultiplayer())
            {
                IngameMultiplayerPanel.Instance.UpdatePlayers(players);
            }
        }

        public void SetMultiplayerConponentsInteractable(bool interactable)
        {
            Debug.LogFormat("GAME - SetMultiplayerConponentsInteractable {0}", interactable);
            if (GameData.loadedData.IsCurrentGameModeMultiplayer())
            {
                // Enabling refreshes the turn button, pending deck choice, deck tree and undo
                // state; the deck selection button is shown only when selections are left for the
                // current points and at least one deck is unlocked.
                if (interactable == true)
                {
                    UpdateEndCurrentTurnButton();
                    CheckNewDeckChoice(localPlayer.GetCurrentPoints(), false);
                    gameMenu.SetDeckTreeButtonActive(true);
                    bool isdeckSelectionActive = localPlayer.GetNumberOfLeftDeckSelections(localPlayer.GetCurrentPoints()) > 0 ? true : false;
                    gameMenu.SetDeckSelectionButtonActive(isdeckSelectionActive == true && localPlayer.GetUnlockedDecks().Count > 0 ? true : false);
                    UpdateUndoButtonState();
                }
                else
                {
                    DisableMultiplayerComponents();
                }
            }
        }

        /// <summary>
        /// Turns off all turn-dependent controls, including undo and the next-turn button, and
        /// hides the pooled in-world button on the player's Keep.
        /// </summary>
        public void DisableMultiplayerComponents()
        {
            Debug.LogFormat("GAME - DisableMultiplayerComponents");
            if (GameData.loadedData.IsCurrentGameModeMultiplayer())
            {
                gameMenu.HideNewDeckSelection();
                gameMenu.SetDeckSelectionButtonActive(false);
                gameMenu.SetKeepUpgradeButtonActive(false);
                gameMenu.SetDeckTreeButtonActive(false);
                gameMenu.SetUndoInteractable(false);
                UpdateEndCurrentTurnButton();
                IngameMultiplayerPanel.Instance.SetNextTurnButtonInteractable(false);
                List<BuiltBuilding> keepBuilding = localPlayer.GetOwnBuiltBuildings().GetAllOwnByType(localPlayer.GetPlayerId(), BuildingType.Keep);

                // The Keep button is hidden only when exactly one owned Keep is found; with none
                // or several it is left as is.
                if(keepBuilding.Count == 1){
                    HexCell keepBuildingCell = hexGrid.GetCell(keepBuilding[0].coordinates);
                    gameMenu.inWorldUiPoolingSystem.GetPooledBuildingButton(keepBuildingCell).HidePooledObject();
                }
            }
        }

        /// <summary>
        /// Game over in multiplayer hides the building panel, shows results and map rating, then
        /// disables turn controls so no further actions can be started.
        /// </summary>
        public void EndMultiplayerGame(List<NetworkPlayer> players)
        {
            Debug.LogFormat("GAME - EndMultiplayerGame");
            if (GameData.loadedData.IsCurrentGameModeMultiplayer())
            {
                gameMenu.HideBuildingsPanelOnGameOver();
                IngameMultiplayerPanel.Instance.ShowMultiplayerGameOverPanel(players);
                gameMenu.ShowMapRatingPanel(false);
                DisableMultiplayerComponents();
            }
        }

        #endregion
    }
}
