/*
 * Manages the turn, game-over and placement-preview side of the game state for the local player.
 * Turn-ending rules depend on the game mode, keep level and deck choices, and game-over checks
 * feed HandleGameOver, which disables the deck and keep buttons once a game over is accepted. A
 * preview object is spawned from the pool when something is selected. ShowPreview then moves it
 * toward the hovered cell each call, tests placement through CheckBuildable and
 * CheckBuildableGround, and recomputes range highlights and points through UpdatePreview when the
 * cell changes. HidePreview and DeselectPreview undo the highlights and points and clear the
 * selection fields, with DeselectPreview also returning the preview to the pool.
 */
using UnityEngine;
using LumenWorks.Framework.IO.Csv;
using TerraScape.Map;
using TerraScape.Networking;
using TerraScape.UI;
using TerraScape.Optimizations;
using TerraScape.Configs;
using TerraScape.TickSystem;
using TerraScape.Buildings;
using static TerraScape.Configs.Configurations;
using MyBox;
using System.Collections.Generic;

namespace TerraScape.Gameplay
{
    /// <summary>
    /// General script that manages the game state.
    /// </summary>
    public partial class Game : MonoBehaviour
    {
        /// <summary>
        /// Returns whether the local player has met the conditions to end the turn; any mode other
        /// than the two multiplayer modes always yields false.
        /// </summary>
        bool CouldEndCurrentTurn()
        {
            // In VS a keep level of 0 or more counts as chosen, and a deck or extra choice must
            // also have been made this turn.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
            {
                //VS can only end if a keep level was chosen and a new deck was selected or extra was played
                bool chosenKeep = localPlayer.GetCurrentKeepLevel() >= 0;
                bool choseDeckOrExtra = localPlayer.GetChoseDeckOrExtraThisTurn();
                return chosenKeep && choseDeckOrExtra;
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                // In coop, level 0 is enough only up to overall turn 1; from turn 2 on the keep
                // must be at level 1 or higher, so at overall turn 3 with keep level 0 this is
                // false.
                bool checkIfFirstChosenKeep = localPlayer.turnData.overallTurn <= 1 && localPlayer.GetCurrentKeepLevel() >= 0;
                bool checkIfNotFirstAndUpgradeSelected = localPlayer.turnData.overallTurn > 1 && localPlayer.GetCurrentKeepLevel() >= 1;
                bool chosenKeep = checkIfFirstChosenKeep || checkIfNotFirstAndUpgradeSelected;
                // A turn with no deck selections left can end without a deck or extra choice;
                // otherwise that choice is required.
                bool allDeckSelectionsDone = localPlayer.GetNumberOfLeftDeckSelections() <= 0;
                bool choseDeckOrExtra = localPlayer.GetChoseDeckOrExtraThisTurn();
                return chosenKeep && (allDeckSelectionsDone || choseDeckOrExtra);
            }

            return false;
        }
        
        /// <summary>
        /// Refreshes the end-turn button first, then forces a game-over check even while the deck
        /// button progress is still animating.
        /// </summary>
        public void CheckGameOverAndCoopState()
        {
            UpdateEndCurrentTurnButton();
            CheckAndHandleGameOverState(true);
        }


        /// <summary>
        /// Runs the normal game-over check first, so the auto end-turn is only tried while the game
        /// is still running or after a multiplayer win.
        /// </summary>
        private void CheckCurrentState()
        {
            CheckAndHandleGameOverState();
            if (localPlayer.GetGameOverState() == GameOverState.running || localPlayer.GetGameOverState() == GameOverState.MPWon)
            {
                TryAutoEndCurrentTurn();
            }
        }

        /// <summary>
        /// While the deck button progress is animating, the check is passed as a callback to
        /// AddPoints with zero points, so the score is unchanged and the check runs from that
        /// callback instead of mid-animation.
        /// </summary>
        private void CheckAndHandleGameOverStateWhenCountingFinished()
        {
            if (gameMenu.IsDeckButtonProgressUpdating() == false)
            {
                CheckAndHandleGameOverState(true);
            }
            else
            {
                AddPoints(0, () =>
                {
                    CheckAndHandleGameOverState(true);
                });
            }
        }

        /// <summary>
        /// Evaluates the win or lose condition from the current points and handles it at once,
        /// without the recycle step that CheckAndHandleGameOverState applies to a full map.
        /// </summary>
        private void ForceCheckAndHandleGameOverState()
        {
            GameOverState gameOverState = GameOver.CheckWinLoseCondition(localPlayer.GetCurrentPoints());
            HandleGameOver(gameOverState, true);
        }

        /// <summary>
        /// immediate selects the immediate handler, which is also the only one given forceGameOver;
        /// the buttons are changed only when the chosen handler returns true.
        /// </summary>
        public void HandleGameOver(GameOverState gameOverState, bool immediate = false, bool forceGameOver = false)
        {
            if (immediate ? GameOver.HandleGameOverStateImmediate(gameOverState, forceGameOver) : GameOver.HandleGameOverState(gameOverState))
            {
                // Recording a GameOver action is what later stops CheckAndHandleGameOverState from
                // recycling again, since that check looks at the last action type.
                lastPlayerAction = new PlayerAction(PlayerAction.PlayerActionType.GameOver, null);

                gameMenu.SetDeckSelectionButtonActive(false);
                gameMenu.SetKeepUpgradeButtonActive(false, null);
            }
        }

        /// <summary>
        /// Does nothing without a local player; unless forced, it also waits while the deck button
        /// progress is updating so the result reflects the final point count.
        /// </summary>
        private void CheckAndHandleGameOverState(bool forceCheckWhileUpdating = false)
        {
            if (localPlayer != null && (forceCheckWhileUpdating || gameMenu.IsDeckButtonProgressUpdating() == false))
            {
                GameOverState gameOverState = GameOver.CheckWinLoseCondition(localPlayer.GetCurrentPoints());
                // A full map in single player, won or lost, first triggers RecycleAll and returns
                // instead of ending the game.
                if (gameOverState == GameOverState.SPMapFullWon || gameOverState == GameOverState.SPMapFullLost)
                {
                    //only recycle if the last action wasn't a game over (so no loop)
                    if (lastPlayerAction.actionType != PlayerAction.PlayerActionType.RecycledGameOver)
                    {
                        // Returning here skips HandleGameOver for this call; a later check after
                        // the recycle decides the outcome.
                        RecycleAll();
                        return;
                    }
                }
                // Reached for every other state and for a full map whose last action was already a
                // recycled game over.
                HandleGameOver(gameOverState);
            }
        }

        public void SetLocalPlayerGameOverState(GameOverState gameOver)
        {
        }

        /// <summary>
        /// Spawns a pooled preview under the buildings container at the origin, turned to the
        /// current rotation, then notifies listeners.
        /// </summary>
        private void CreatePreview(GameObject prefab)
        {
            // The stored rotation step is turned into degrees around the vertical axis, so a new
            // preview keeps the rotation chosen before a variant cycle.
            float degrees = GameHelper.GetDegreeFromRotation(currentRotation);
            Quaternion quaternion = Quaternion.Euler(0, degrees, 0);

            currentPreview = ObjectPool.Spawn(prefab, Vector3.zero, quaternion, buildingsContainer).GetComponent<BuildingPreview>();
            currentPreview.InitializePreview(prefab);

            // When no building is selected, listeners get a null building and legendary type 0.
            onCreatePreview?.Invoke(currentBuildingData.HasValue ? currentBuildingData.Value.building : null, currentBuildingData.HasValue ? currentBuildingData.Value.legendaryBuildingType : (LegendaryBuildingType)0);
        }

        /// <summary>
        /// checks if the given building can be built at the given hexcell
        /// </summary>
        /// <param name="building">building to check</param>
        /// <param name="hexCell">target hexcell of the preview</param>
        /// <returns></returns>
        public bool CheckBuildable(Building building, HexCell hexCell)
        {
            // A keep with a positive building range must fit on the cell and its full ring of six
            // neighbours; every other building only needs its own cell checked.
            if (building.BuildingType == BuildingType.Keep && Configurations._configs.buildings.KeepBuildingRange > 0)
            {
                // The centre cell is tested first; if it fails, the neighbour loop is skipped and
                // the result is false.
                bool buildable = CheckBuildableGround(building.GroundType, hexCell);

                bool noRoadAtEdges = true;

                if (buildable)
                {
                    // Each neighbour i is paired with the one before it, so for i = 0 prev is (0 +
                    // 6 - 1) % 6 = 5 and the pairs wrap around the ring.
                    for (int i = 0; i < 6; i++)
                    {
                        int prev = (i + 6 - 1) % 6;
                        HexCell neighbourCell = hexCell.GetNeighbor((HexDirection)i);
                        // A missing neighbour fails here too, because CheckBuildableGround returns
                        // false for a null cell, so a keep at the map border is never buildable.
                        buildable &= CheckBuildableGround(building.GroundType, neighbourCell);
                        // The previous neighbour must exist as well, because its edge to this
                        // neighbour is read below.
                        if (!buildable || hexCell.GetNeighbor((HexDirection)prev) == null)
                        {
                            buildable = false;
                            break;
                        }

                        //since a road may only be at the edge once, the opposite neighbor only has to be checked for all sides except one here
                        HexEdgeType edgeType = hexCell.GetEdgeType(neighbourCell);
                        // Besides the edge from the centre to each neighbour, the edge between two
                        // adjacent neighbours is read, so the outer ring of the footprint is
                        // covered as well.
                        HexEdgeType prevType = hexCell.GetNeighbor((HexDirection)prev).GetEdgeType(neighbourCell);

                        // Any Road or TerraScape edge, whether spoke or ring, makes the placement
                        // fail even when every cell's ground fits.
                        noRoadAtEdges = noRoadAtEdges && (edgeType != HexEdgeType.Road && edgeType != HexEdgeType.TerraScape
                                                && prevType != HexEdgeType.Road && prevType != HexEdgeType.TerraScape);
                    }
                }

                return buildable && noRoadAtEdges;
            }

            // A building of type None is never buildable.
            return building.BuildingType != BuildingType.None && CheckBuildableGround(building.GroundType, hexCell);
        }

        /// <summary>
        /// checks if the given building can be built at the given hexcell (overload for extra cards c:)
        /// </summary>
        /// <param name="extra">building to check</param>
        /// <param name="hexCell">target hexcell of the preview</param>
        /// <returns></returns>
        public bool CheckBuildable(ExtraCard extra, HexCell hexCell)
        {
            // An extra card of type None is never buildable; otherwise only its ground type
            // decides.
            return extra.CardType != ExtraCardType.None && CheckBuildableGround(extra.GroundType, hexCell);
        }

        /// <summary>
        /// checks if the given map marker can be blidled at the given hexcell (overload for map markers c:)
        /// </summary>
        /// <param name="marker">building to check</param>
        /// <param name="hexCell">target hexcell of the preview</param>
        /// <returns></returns>
        public bool CheckBuildable(MapMarker marker, HexCell hexCell)
        {
            // A marker of type None is never buildable; otherwise only its ground type decides.
            return marker.MarkerType != MapMarkerType.None && CheckBuildableGround(marker.GroundType, hexCell);
        }

        /// <summary>
        /// checks for validity according to ground type
        /// </summary>
        /// <param name="groundType">the ground type of something</param>
        /// <param name="hexCell">target hexcell of the preview</param>
        /// <returns></returns>
        public bool CheckBuildableGround(GroundType groundType, HexCell hexCell)
        {
            // Null and ghost cells are always rejected.
            if (hexCell != null && hexCell.IsGhostCell == false) //no checks for ghostcells
            {
                // Flags that stay true by default; a case lowers elevationLow or waterLow only
                // when it adds that requirement.
                bool elevationLow = true;
                bool waterLow = true;
                // The local named underwater is true when the cell has any current feature, which
                // is not the same test as the cell's IsUnderwater property used below.
                bool underwater = hexCell.CurrentFeatureType != HexCellFeature.None;
                bool noBlocker = hexCell.BlockerType == HexCellFeature.None;
                bool noBuilding = !hexCell.HasBuilding;
                // specialPolicy starts false, so every case that breaks out instead of returning
                // must set it or the cell fails.
                bool specialPolicy = false;
                bool underWaterLava = true;

                switch (groundType)
                {
                    // Land accepts only cells that already carry a building, as long as that
                    // building is not a keep.
                    case GroundType.Land:
                        return !noBuilding && hexCell.BuildingType != BuildingType.Keep;
                    case GroundType.BeachOnly:
                        // In sandbox a keep cell also qualifies; in other modes any building
                        // except a keep does.
                        return GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox ? hexCell.BuildingType != BuildingType.None //in sandbox you can build on buildable
                        :
                        hexCell.BuildingType != BuildingType.None && hexCell.BuildingType != BuildingType.Keep;
                    case GroundType.MergedOnly: //just upgraded hexes
                        return hexCell.MergedBuildingType != MergedBuildingType.None;
                    case GroundType.Special:
                        return hexCell.ExtraType != ExtraCardType.None;
                    case GroundType.Undefined:
                        // Cases from here to WaterNoRiverOrObject return directly and ignore the
                        // shared checks at the end.
                        return underwater;
                    case GroundType.Balanced:
                        return !underwater;
                    case GroundType.Unbuilt:
                        return hexCell.IsUnbuilt;
                    case GroundType.NoRiverOrObject:
                        return noBlocker && hexCell.IsUnbuilt;
                    case GroundType.Empty:
                        return noBuilding;
                    case GroundType.NoRiverOrObject_Including_Building:
                        return noBlocker && noBuilding;
                    case GroundType.PointDependent:
                        return hexCell.MapMarkerType != MapMarkerType.None;
                    case GroundType.Any:
                        return true;
                    case GroundType.Water:
                        return noBlocker;
                    case GroundType.Blocked:
                        return !noBlocker;
                    case GroundType.WaterNoRiverOrObject:
                        return noBlocker && !hexCell.HasRiver;

                    // Cases that break instead of returning fall through to the combined test,
                    // which also needs no building and no blocker.
                    case GroundType.Underwater:
                        specialPolicy = hexCell.IsUnderwater;
                        break;
                    case GroundType.River:
                        specialPolicy = !hexCell.IsUnderwater && hexCell.HasRiver;
                        break;
                    case GroundType.Desert:
                        specialPolicy = hexCell.CurrentBiome == HexCellBiome.Desert;
                        break;
                    case GroundType.UnderwaterOrDesert:
                        specialPolicy = hexCell.IsUnderwater || hexCell.CurrentBiome == HexCellBiome.Desert;
                        break;

                    // The deep ground types return directly: no building, no blocker, not
                    // underwater, and a biome other than the one each case compares against.
                    case GroundType.DeepPlateau:
                        return noBuilding && noBlocker && !hexCell.IsUnderwater && hexCell.CurrentBiome != HexCellBiome.Tundra;
                    case GroundType.DeepSnow:
                        return noBuilding && noBlocker && !hexCell.IsUnderwater && hexCell.CurrentBiome != HexCellBiome.Snow;
                    case GroundType.DeepGrasslands:
                        return noBuilding && noBlocker && !hexCell.IsUnderwater && hexCell.CurrentBiome != HexCellBiome.Plain;
                    case GroundType.DeepJungle:
                        return noBuilding && noBlocker && !hexCell.IsUnderwater && hexCell.CurrentBiome != HexCellBiome.Dirt;
                    case GroundType.DeepMountain:
                        return noBuilding && noBlocker && !hexCell.IsUnderwater && hexCell.CurrentBiome != HexCellBiome.Forest;
                    case GroundType.DeepDesert:
                        return noBuilding && noBlocker && !hexCell.IsUnderwater && hexCell.CurrentBiome != HexCellBiome.Desert;
                    case GroundType.DeepHighlands:
                        return noBuilding && noBlocker && !hexCell.IsUnderwater && hexCell.CurrentBiome != HexCellBiome.Jungle;
                    case GroundType.DeepVolcano:
                        return noBuilding && noBlocker && !hexCell.IsUnderwater && hexCell.CurrentBiome != HexCellBiome.Marsh;


                    case GroundType.InlandPlain:
                        // InlandPlain needs elevation above 1, e.g. a cell at elevation 1 fails
                        // even if it is dry and riverless.
                        elevationLow = hexCell.Elevation > 1;
                        specialPolicy = !hexCell.IsUnderwater && !hexCell.HasRiver; //check inland
                        break;
                    case GroundType.InlandHill:
                        // InlandHill needs elevation below 5, so with no building, no blocker, no
                        // river and not underwater, elevation 4 passes and elevation 5 fails.
                        elevationLow = hexCell.Elevation < 5;
                        specialPolicy = !hexCell.IsUnderwater && !hexCell.HasRiver;
                        break;

                    case GroundType.Stone:
                        // A cell with a river passes the blocker test here even if it has a
                        // blocker.
                        noBlocker |= hexCell.HasRiver;
                        specialPolicy = !hexCell.IsUnderwater && hexCell.CurrentBiome != HexCellBiome.Desert;
                        break;
                    case GroundType.SandstoneLevelTwo:
                        noBlocker |= hexCell.HasRiver;
                        // waterLow here requires the cell to have no current feature.
                        waterLow = !underwater;
                        specialPolicy = !hexCell.IsUnderwater && hexCell.CurrentBiome != HexCellBiome.Desert;
                        break;
                    case GroundType.SandstoneUpgraded:
                        // Here a river counts against the cell, just as a blocker does.
                        noBlocker &= !hexCell.HasRiver;
                        waterLow = !underwater;
                        specialPolicy = !hexCell.IsUnderwater && hexCell.CurrentBiome != HexCellBiome.Desert;
                        break;
                    case GroundType.IronOre:
                        noBlocker |= hexCell.HasRiver;
                        specialPolicy = !hexCell.IsUnderwater;
                        break;
                    case GroundType.IronOreLevelTwo:
                        noBlocker |= hexCell.HasRiver;
                        waterLow = !underwater;
                        specialPolicy = !hexCell.IsUnderwater;
                        break;
                    case GroundType.IronOreLevelThree:
                        noBlocker &= !hexCell.HasRiver;
                        specialPolicy = !hexCell.IsUnderwater;
                        break;
                    case GroundType.IronOreUpgraded:
                        noBlocker &= !hexCell.HasRiver;
                        waterLow = !underwater;
                        specialPolicy = !hexCell.IsUnderwater;
                        break;
                    case GroundType.CoalmineLevelThree:
                        waterLow = !underwater;
                        specialPolicy = !hexCell.IsUnderwater && !hexCell.HasRiver;
                        break;
                    case GroundType.GraniteLevelFour:
                        waterLow = !underwater;
                        specialPolicy = hexCell.IsUnderwater;
                        break;
                    case GroundType.Terraspace:
                        specialPolicy = !hexCell.IsUnderwater && !hexCell.HasRiver;
                        break;
                    default:
                        // Any ground type not listed above gets this rule: no river, no blocker,
                        // dry and not desert.
                        noBlocker &= !hexCell.HasRiver;
                        specialPolicy = !hexCell.IsUnderwater && hexCell.CurrentBiome != HexCellBiome.Desert;
                        break;
                }

                // Combined test for every case that broke out of the switch.
                return noBuilding && noBlocker && specialPolicy && underWaterLava && elevationLow && waterLow;
            }

            return false;
        }

        /// <summary>
        /// A null cell hides the preview; any other cell shows it there.
        /// </summary>
        public void ShowOrHideCurrentPreview(HexCell hexCell)
        {
            if (hexCell != null)
            {
                ShowPreview(hexCell);
            }
            else
            {
                HidePreview();
            }
        }

        public void ShowPreview(HexCell hexCell)
        {
            // Needs both a preview and a cell; otherwise the else branch tears down the shown
            // state once.
            if (currentPreview != null && hexCell != null)
            {
                // The preview is shown only while a building, extra card, marker or ping is still
                // selected.
                if (currentBuildingData.HasValue || currentExtraCard != null || currentMarker != null || currentPing != null) //show only when something still is selected
                {
                    // Each selected kind adds its own check with OR, so one passing check is
                    // enough.
                    bool buildable = false;

                    //check if buildable
                    if (currentBuildingData.HasValue) buildable |= CheckBuildable(currentBuildingData.Value.building, hexCell);
                    if (currentExtraCard != null) buildable |= CheckBuildable(currentExtraCard, hexCell);
                    if (currentMarker != null) buildable |= CheckBuildable(currentMarker, hexCell);
                    if (currentPing != null) buildable |= CheckBuildableGround(currentPing.GroundType, hexCell);


                    previewIsHidden = false;

                    // With this option on, an unbuildable spot hides the preview model and its
                    // collidables instead of showing them.
                    bool hideNotBuildable = Configurations._configs.buildingPreviewSettings.hidePreviewIfNotBuildable;

                    if (Configurations._configs.buildingPreviewSettings.colorizePreview)
                    {
                        currentPreview.Colorize(buildable, false);
                    }
                    currentPreview.SetCellBiome(hexCell.OriginalBiome, hexCell.CurrentBiome);

                    // Read before SetActive so that a preview that was hidden can jump straight to
                    // the cell below.
                    bool wasActive = currentPreview.IsActive;
                    currentPreview.SetActive(hideNotBuildable == false || buildable);

                    UpdatePreviewPlaceables(hideNotBuildable == false || buildable);

                    Vector3 targetPosition = hexCell.Position;

                    if (hexCell.IsUnderwater)
                    {
                        // Underwater cells place the preview just under the water surface, e.g.
                        // WaterLevel 3 gives a height of 3 * 2 - 0.1 = 5.9.
                        targetPosition.y = hexCell.WaterLevel * 2f - 0.1f;
                    }

                    float distance = Vector3.Distance(currentPreview.position, targetPosition);

                    // Zero distance for a preview that was inactive skips the lerp from its stale
                    // position and goes straight to the snap branch.
                    if(wasActive == false)
                    {
                        previewSnapped = false;
                        distance = 0;
                    }

                    if (distance > 0.01f)
                    {
                        // Each call moves the preview part of the way, scaled by the configured
                        // factor and frame time, until it is within 0.01 units.
                        currentPreview.position = Vector3.Lerp(currentPreview.transform.position, targetPosition, Configurations._configs.buildingPreviewSettings.previewPositioningLerpFactor * Time.deltaTime);
                        previewSnapped = false;
                    }
                    else if(previewSnapped == false)
                    {
                        previewSnapped = true;
                        currentPreview.position = targetPosition;
                        UpdatePreviewOnSnap(hexCell, buildable);
                    }

                    // Range highlights and points are recomputed only when the hovered cell
                    // changes; HidePreview resets the stored number to -1 so the next show always
                    // counts as a change.
                    if(hexCell.CellNumber != previousHexCellNumber)
                    {
                        previousHexCellNumber = hexCell.CellNumber;

                        if(InternalUpdatePreview)
                        {
                            UpdatePreview(hexCell, buildable);
                        }
                    }
                    
                    BuildingPreview.Buildable = buildable;

                    onShowPreview?.Invoke(BuildingPreview, currentBuildingData.HasValue ? currentBuildingData.Value.building : null, currentBuildingData.HasValue ? currentBuildingData.Value.legendaryBuildingType : (LegendaryBuildingType)0, hexCell);

                    // An unbuildable spot shows zero preview points next to the current score.
                    gameMenu.SetPreviewPoints(localPlayer.GetCurrentPoints(), buildable ? currentPreviewPoints : 0);
                }
            }
            else if(previewIsHidden == false)
            {
                hexCell.pointsLabel?.HidePooledObject();
                hexCell.Highlight(false, Configurations._configs.buildingPreviewSettings.colorPreviewNotBuildable, true);

                if (previewRangeCoordinates != null)
                {
                    foreach (HexCoordinates coordinates in previewRangeCoordinates)
                    {
                        HexCell cell = hexGrid.GetCell(coordinates);
                        if (cell != null)
                        {
                            cell.Highlight(false, new Color(1, 1, 1, 0), true);
                            cell.pointsLabel?.HidePooledObject();
                            cell.PreviewBiome = HexCellBiome.None;
                        }
                    }
                }
                BuildingPreview.Buildable = false;

                previewIsHidden = true;
                currentPreviewPoints = 0;

                onHidePreview?.Invoke(BuildingPreview, currentBuildingData.Value.building, hexCell);

                gameMenu.SetPreviewPoints(localPlayer.GetCurrentPoints(), currentPreviewPoints);
            }
        }

        /// <summary>
        /// The first selected kind wins, in the order building, extra card, marker, ping; the old
        /// range is passed in and the new one comes back through the out parameter.
        /// </summary>
        public void UpdatePreview(HexCell hexCell, bool buildable)
        {
            if (currentPreview != null)
            {
                if (currentBuildingData.HasValue)
                {
                    // The returned value becomes the points shown in ShowPreview for a buildable
                    // spot.
                    currentPreviewPoints = currentPreview.UpdateBuildingPreview(hexCell, buildable, currentBuildingData.Value.building, currentBuildingData.Value.legendaryBuildingType, previewRangeCoordinates, Configurations._configs.buildingPreviewSettings, hexGrid, out previewRangeCoordinates);
                }
                else if (currentExtraCard != null)
                {
                    currentPreviewPoints = currentPreview.UpdateExtraPreview(hexCell, buildable, currentExtraCard, previewRangeCoordinates, Configurations._configs.buildingPreviewSettings, hexGrid, out previewRangeCoordinates);
                }
                else if (currentMarker != null)
                {
                    currentPreviewPoints = currentPreview.UpdateMarkerOrPingPreview(hexCell, buildable, previewRangeCoordinates, Configurations._configs.buildingPreviewSettings, hexGrid, out previewRangeCoordinates);
                }
                else if (currentPing != null)
                {
                    currentPreviewPoints = currentPreview.UpdateMarkerOrPingPreview(hexCell, buildable, previewRangeCoordinates, Configurations._configs.buildingPreviewSettings, hexGrid, out previewRangeCoordinates);
                }
            }
        }

        public void UpdatePreviewOnSnap(HexCell hexCell, bool buildable)
        {
            if (currentPreview.placeable != null)
            {
            }
        }

        /// <summary>
        /// With nullcheck true the call is skipped when there is no preview; previewIsHidden makes
        /// repeated calls do nothing until the preview is shown again.
        /// </summary>
        public void HidePreview(bool nullcheck = false)
        {
            if (nullcheck == false || currentPreview != null)
            {
                if (previewIsHidden == false)
                {
                    previewIsHidden = true;

                    if (currentPreview != null)
                    {
                        currentPreview.SetActive(false);
                        UpdatePreviewPlaceables(false);
                    }

                    // Every highlighted range cell is reset and its points label hidden; listeners
                    // get one hide call per cell, but only for a selected building.
                    if (previewRangeCoordinates != null && previewRangeCoordinates.Count > 0)
                    {
                        foreach (HexCoordinates coordinates in previewRangeCoordinates)
                        {
                            HexCell cell = hexGrid.GetCell(coordinates);

                            if (cell != null)
                            {
                                cell.Highlight(false, new Color(1, 1, 1, 0), true);
                                cell.pointsLabel?.HidePooledObject();
                                cell.PreviewBiome = HexCellBiome.None;


                                if (currentBuildingData.HasValue)
                                {
                                    onHidePreview?.Invoke(BuildingPreview, currentBuildingData.Value.building, cell);
                                }
                            }
                        }

                        // Clearing empties the list in place, which includes a list handed in
                        // through SetPreviewRangeCoordinates.
                        previewRangeCoordinates.Clear();
                    }

                    // -1 matches no cell, so the next ShowPreview always recomputes the range.
                    previousHexCellNumber = -1;
                    currentPreviewPoints = 0;

                    gameMenu.SetPreviewPoints(localPlayer.GetCurrentPoints(), currentPreviewPoints);
                }
            }
        }

        public void DeselectCurrentPreview()
        {
            if (currentPreview != null)
            {
                DeselectPreview(currentPreview.hexCell);
            }
        }

        /// <summary>
        /// Deselects only when both the building type and the legendary type match the current
        /// selection.
        /// </summary>
        public void DeselectCurrentPreviewIfThis(BuildingType building, LegendaryBuildingType legendaryBuildingType)
        {
            if (currentPreview != null)
            {
                if(currentBuildingData.HasValue && currentBuildingData.Value.legendaryBuildingType == legendaryBuildingType && currentBuildingData.Value.buildingType == building)
                {
                    DeselectPreview(currentPreview.hexCell);
                }
            }
        }

        public void DeselectCurrentPreviewIfThis(ExtraCardType extra)
        {
            if (currentPreview != null && currentExtraCard != null && currentExtraCard.CardType == extra)
            {
                DeselectPreview(currentPreview.hexCell);
            }
        }

        /// <summary>
        /// Tears down the whole selection: UI panel and marker buttons, pooled preview, rotation,
        /// cell preview biomes, highlights and selection fields.
        /// </summary>
        public void DeselectPreview(HexCell hexCell, bool deselectUiElements = true)
        {
            if(UiManager.TryGetPanel(out BuildingPreviewPanel buildingPreviewPanel) && buildingPreviewPanel.isActive)
            {
                buildingPreviewPanel.SetContentActive(false);
            }

            MapMarkerPanelVertical.Instance.DeselectAllMarkerButtons();

            //hide Preview
            if (currentPreview != null)
            {
                currentPreview.ResetPreview();
                // The preview is returned to the pool here but the field is cleared only later, so
                // HidePreview below still sees it and deactivates it.
                ObjectPool.Despawn(currentPreview.Prefab, currentPreview.gameObject);
            }
            currentRotation = Rotation.Degree0;
            if (hexCell != null && currentBuildingData.HasValue)
            {
                hexCell.onPreview?.Invoke(hexCell, true); //reset the view
                hexCell.PreviewBiome = HexCellBiome.None;
                // For a keep with a building range, the centre and all present neighbours are
                // given the building's changed map biome as their preview biome after the view
                // reset.
                if (currentBuildingData.Value.buildingType == BuildingType.Keep && Configurations._configs.buildings.KeepBuildingRange > 0)
                {
                    hexCell.PreviewBiome = currentBuildingData.Value.building.ChangedMapBiome;

                    foreach (HexCell cell in hexCell.neighbors)
                    {
                        if (cell != null)
                        {
                            cell.onPreview?.Invoke(cell, true); //reset the view
                            cell.PreviewBiome = currentBuildingData.Value.building.ChangedMapBiome;
                        }
                    }
                }
            }

            // Called before the selection fields are cleared, because HidePreview reads
            // currentBuildingData to notify listeners for each range cell.
            HidePreview();

            //hide UI
            if (deselectUiElements)
            {
                gameMenu.DeselectCurrentCardButton();
                CardInfoDynamicPanel.Instance.TryHideInfo();
            }
            currentPreviewPoints = 0;

            currentPreview = null;
            currentBuildingData = null;
            currentExtraCard = null;
            currentMarker = null;
            currentPing = null;

            // Fired last, after all selection fields are null.
            onDeselectPreview?.Invoke();
        }

        private void UpdatePreviewPlaceables(bool buildable)
        {
            currentPreview.UpdateCollidables(buildable);
        }

        /// <summary>
        /// increments the current rotation by 60° in the given direction
        /// </summary>
        /// <param name="direction">1 or -1, left or right</param>
        public void RotatePreview(int direction)
        {
            if (currentBuildingData.HasValue)
            {
                // The building's RotationStep is passed along with the direction to produce the
                // next rotation.
                Rotation newRotation = GameHelper.GetRotatedRotation(currentRotation, direction, currentBuildingData.Value.building.RotationStep);

                int oldDegree = GameHelper.GetDegreeFromRotation(currentRotation);
                int newDegree = GameHelper.GetDegreeFromRotation(newRotation);
                int difference = newDegree - oldDegree;

                currentRotation = newRotation;
                currentPreview.Rotate(difference);
            }
        }

        /// <summary>
        /// Stores the list reference itself, not a copy, so later HidePreview calls clear the
        /// caller's list.
        /// </summary>
        public void SetPreviewRangeCoordinates(List<HexCoordinates> coordinates)
        {
            previewRangeCoordinates = coordinates;
        }

        /// <summary>
        /// Replaces the preview with the next unlocked prefab variant of the selected building;
        /// keeps are fixed outside sandbox.
        /// </summary>
        public void CycleVariantInPreview()
        {
            if (currentPreview != null && currentBuildingData.HasValue)
            {
                if (currentBuildingData.Value.buildingType == BuildingType.Keep && GameData.loadedData.GetCurrentGameMode() != GameMode.Sandbox)
                {
                    return;
                }

                // With a count of 1 the loop below never runs and the preview stays as it is.
                int count = currentBuildingData.Value.building.WeightedPrefabs.Count;

                //searches for next non-metalocked prefab in list (aka do nothing when there aren't any - the first prefab is always unlocked anyway, so no error possible)
                for (int i = 1; i < count; i++)
                {
                    // Offsets 1 to count - 1 visit every other index once, wrapping; e.g. count 4
                    // and index 2 try 3, 0, then 1.
                    int index = (currentBuildingData.Value.prefabIndex + i) % count; //find next
                    if (currentBuildingData.Value.building.WeightedPrefabs[index].IsNotMetaUnlockableOrMetaUnlocked())
                    {
                        currentPreview.ResetPreview();
                        ObjectPool.Despawn(currentPreview.Prefab, currentPreview.gameObject);

                        // The new prefab index is stored before the preview is recreated, so the
                        // next cycle continues from it.
                        currentBuildingData = new BuildingData(currentBuildingData.Value.building, currentBuildingData.Value.legendaryBuildingType, index); //next prefab
                        // The seasonal event type chooses which prefab of the variant is spawned.
                        CreatePreview(currentBuildingData.Value.building.WeightedPrefabs[index].GetPrefab(currentSeasonalEventType));
                        return;
                    }
                }
            }
        }

        public void SetCurrentPreviewPoints(int points)
        {
            currentPreviewPoints = points;
        }

        /// <summary>
        /// Recomputes deck selection state from the player's current points.
        /// </summary>
        public void CheckDeckSelectionsChange()
        {
            OnDeckSelectionsChange(localPlayer.GetCurrentPoints());
        }

        private void OnDeckSelectionsChange(int points)
        { 
            // The remaining count is computed for the given points and pushed to the menu before
            // new selections are allowed or refused.
            int availableSelections = localPlayer.GetNumberOfLeftDeckSelections(points);
            gameMenu.SetLeftDeckSelections(availableSelections);

            // A new deck selection is allowed once points reach the current threshold, e.g. 120
            // points against a threshold of 100.
            bool deckThresholdReached = points >= localPlayer.GetCurrentDeckThreshhold();
            AllowNewDeckSelection(deckThresholdReached, points);
        }

        private void CheckAllowNewDeckSelection(int points)
        {
            // Only the free and both multiplayer modes use the point threshold here; other modes
            // leave deck selection unchanged.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                bool deckThresholdReached = points >= localPlayer.GetCurrentDeckThreshhold();
                AllowNewDeckSelection(deckThresholdReached, points);
            }
        }
    }

}
