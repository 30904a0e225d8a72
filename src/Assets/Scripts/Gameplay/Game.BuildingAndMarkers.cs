/*
 * Handles the local player's card, marker and ping selection, and sends a click on a hex cell to
 * building, extra-card or marker placement. It also puts building objects on the grid for both
 * local and remote placements, and removes built buildings again. The selections
 * currentBuildingData, currentExtraCard, currentMarker and currentPing are shared state. Each
 * selector clears the others, so a click resolves to a single action. A local build runs Build,
 * then the public PlaceBuilding, then the private PlaceBuilding and PlaceObject. After that come
 * points, animations, the undo record in lastPlayerAction, and HandleBuildEnd, which selects the
 * same building again.
 */
using DG.Tweening;
using TerraScape.Utilities;
using UnityEngine;
using Mirror;
using TerraScape.PlayerProfile;
using UnityEngine.SceneManagement;
using TMPro;
using TerraScape.Map;
using MyBox;
using System;
using TerraScape.Configs;
using System.Collections.Generic;
using TerraScape.UI;
using TerraScape.Networking;
using TerraScape.Buildings;
using TerraScape.Map.Editor;
using TerraScape.Map.Decoration;
using TerraScape.WFC;
using TerraScape.Settings;
using UnityEngine.Video;
using TerraScape.Audio;
using TerraScape.Optimizations;
using SpawnCandidate = TerraScape.Map.Decoration.FeatureSpawner.SpawnCandidate;

namespace TerraScape.Gameplay
{
    public partial class Game : MonoBehaviour
    {
        #region ExtraCard
        /// <summary>
        /// Tries to make the given extra card the active selection. It scans the player's
        /// selectable stacks for one of this type with a count above zero. On the first match it
        /// highlights the button, loads the card config, starts a preview at Degree0 and shows the
        /// preview panel. If no stack qualifies, either because the type is not offered or its
        /// count is zero, the card button is deselected, the info panel is hidden and any preview
        /// is removed.
        /// </summary>
        private void SelectExtraCard(ExtraCardType type)
        {
            // Clearing the other selections first lets TryBuild and TryBuildMarker see only the
            // extra card as the current action.
            currentBuildingData = null;
            currentMarker = null;
            currentPing = null;

            List<CardStack> playerSelectableExtraCards = localPlayer.GetCurrentSelectableExtraCards();
            foreach (var extraCard in playerSelectableExtraCards)
            {
                if (extraCard.cardType == type && extraCard.count > 0)
                {
                    gameMenu.SelectExtraCardButtonByType(type, true);
                    currentExtraCard = Configurations._configs.extraCards.GetExtraByType(type);
                    currentRotation = Rotation.Degree0;
                    // The preview uses the card's PreviewPrefab. TryBuild later checks
                    // buildability at the hovered cell against currentExtraCard.
                    CreatePreview(currentExtraCard.PreviewPrefab);

                    if (UiManager.TryGetPanel(out BuildingPreviewPanel buildingPreviewPanel))
                    {
                        buildingPreviewPanel.SetContentActive(true);
                    }
                    // Returning on the first qualifying stack means the deselect path below runs
                    // only when no stack matched.
                    return;
                }
            }

            // Reached when the type is not offered or every matching stack has a count of zero.
            gameMenu.DeselectCurrentCardButton();
            CardInfoDynamicPanel.Instance.TryHideInfo();
            if (currentPreview != null)
            {
                DeselectPreview(currentPreview.hexCell);
            }
        }
        #endregion

        #region MapMarker
        /// <summary>
        /// Acts as a toggle for the marker buttons. With a marker already selected, choosing a
        /// different real type switches to it. Choosing the same type, or None, only removes the
        /// preview. For example, with a flag selected, pressing flag again drops its preview, while
        /// pressing another type creates that type's preview. With no marker selected, every type,
        /// including Ping and None, goes straight to SelectMapMarker.
        /// </summary>
        public void OnMapMarkerSelected(MapMarkerType type)
        {
            if (currentMarker != null)
            {
                if (currentMarker.MarkerType != type && type != MapMarkerType.None)
                {
                    currentMarker = Configurations._configs.markers.GetMarkerByType(type);
                    if (currentPreview != null)
                    {
                        // The old preview is dropped before SelectMapMarker creates the preview
                        // for the new type.
                        DeselectPreview(currentPreview.hexCell);
                    }
                    SelectMapMarker(type);
                }
                else
                {
                    if (currentPreview != null)
                    {
                        DeselectPreview(currentPreview.hexCell);
                    }
                }
            }
            else
            {
                SelectMapMarker(type);
            }
        }

        /// <summary>
        /// Stores the chosen color for all later placements, even when no marker is selected. The
        /// live preview is recolored only for a real marker other than Delete. A ping keeps
        /// currentMarker null, so pings are never recolored here. The panel highlight is updated in
        /// every case.
        /// </summary>
        public void OnMapMarkerColorSelected(MapMarkerColorType type)
        {
            currentMarkerColorType = type;
            if(currentMarker != null && currentMarker.MarkerType != MapMarkerType.None && currentMarker.MarkerType != MapMarkerType.Delete)
            {
                // The lookup can yield no color for a type. In that case the preview keeps the
                // colors it already has.
                MapMarkerColor? markerColor = Configurations._configs.markers.GetMapMarkerColorByType(currentMarkerColorType);
                if (markerColor != null)
                {
                    ColorChanger colorChanger = currentPreview.gameObject.GetComponent<ColorChanger>();
                    if (colorChanger != null)
                    {
                        colorChanger.OverrideColors(markerColor.Value.meshColor, markerColor.Value.decalColor);
                    }
                }
            }

            // check markerPanel
            MapMarkerPanelVertical.Instance.SetMarkerColorButtonActive(currentMarkerColorType);
        }

        /// <summary>
        /// Selects a marker for preview with three branches. Ping uses the single MapPing config
        /// and its PreviewPrefab, and leaves currentMarker null so TryBuildMarker takes the ping
        /// path. Any other real type uses the marker's Prefab and is tinted with the current color,
        /// unless it is Delete. None clears both marker and ping and removes the preview.
        /// </summary>
        private void SelectMapMarker(MapMarkerType type)
        {
            // Clearing the building and extra-card selections is required, because TryBuildMarker
            // does nothing while either one is set.
            currentBuildingData = null;
            currentExtraCard = null;

            if (type == MapMarkerType.Ping)
            {
                MapMarkerPanelVertical.Instance.SetMarkerButtonActive(type);
                MapMarkerPanelVertical.Instance.SetMarkerColorButtonActive(currentMarkerColorType);
                var ping = Configurations._configs.markers.MapPing;
                // Ping and marker are kept mutually exclusive. TryBuildMarker checks currentMarker
                // first and uses currentPing only when the marker is absent.
                currentPing = ping;
                currentMarker = null;
                currentRotation = Rotation.Degree0;
                CreatePreview(ping.PreviewPrefab);
            }
            else if (type != MapMarkerType.None)
            {
                MapMarkerPanelVertical.Instance.SetMarkerButtonActive(type);
                MapMarkerPanelVertical.Instance.SetMarkerColorButtonActive(currentMarkerColorType);
                var marker = Configurations._configs.markers.GetMarkerByType(type);
                currentMarker = marker;
                currentPing = null;
                currentRotation = Rotation.Degree0;
                CreatePreview(marker.Prefab);

                // The Delete marker is left untinted, since it removes markers rather than placing
                // a colored one.
                if(type != MapMarkerType.Delete)
                {
                    MapMarkerColor? markerColor = Configurations._configs.markers.GetMapMarkerColorByType(currentMarkerColorType);
                    if (markerColor != null)
                    {
                        ColorChanger colorChanger = currentPreview.gameObject.GetComponent<ColorChanger>();
                        if (colorChanger != null)
                        {
                            colorChanger.OverrideColors(markerColor.Value.meshColor, markerColor.Value.decalColor);
                        }
                    }
                }
            }
            else
            {
                currentMarker = null;
                currentPing = null;
                if (currentPreview != null)
                {
                    DeselectPreview(currentPreview.hexCell);
                }
            }
        }

        /// <summary>
        /// Places with the color currently picked in the marker panel.
        /// </summary>
        public void SelectAndPlaceMarker(HexCell hexCell, MapMarkerType type)
        {
            SelectAndPlaceMarker(hexCell, type, currentMarkerColorType);
        }

        /// <summary>
        /// Places a marker or ping on the given cell straight away, without creating a preview.
        /// Building and extra-card selections are cleared first, because TryBuildMarker ignores
        /// markers while those are set. The marker or ping is set only for the call, with
        /// keepSelected false. Both are cleared at the end whether or not the placement succeeded,
        /// so no marker selection is left behind. A type of None places nothing.
        /// </summary>
        public void SelectAndPlaceMarker(HexCell hexCell, MapMarkerType type, MapMarkerColorType colorType)
        {
            currentBuildingData = null;
            currentExtraCard = null;

            if (type == MapMarkerType.Ping)
            {
                MapMarkerPanelVertical.Instance.SetMarkerButtonActive(type);
                MapMarkerPanelVertical.Instance.SetMarkerColorButtonActive(currentMarkerColorType);
                var ping = Configurations._configs.markers.MapPing;
                currentPing = ping;
                currentMarker = null;
                // The ping path passes the explicit colorType rather than the stored one.
                TryBuildMarker(hexCell, colorType, false);
            }
            else if (type != MapMarkerType.None)
            {
                MapMarkerPanelVertical.Instance.SetMarkerButtonActive(type);
                MapMarkerPanelVertical.Instance.SetMarkerColorButtonActive(currentMarkerColorType);
                var marker = Configurations._configs.markers.GetMarkerByType(type);
                currentMarker = marker;
                currentPing = null;
                TryBuildMarker(hexCell, colorType, false);
            }

            // Reached after either branch and also for None, so the temporary selection is never
            // kept.
            currentMarker = null;
            currentPing = null;
        }

        /// <summary>
        /// Places the type stored by SelectCurrentRadialMarkerType with the color picked in the
        /// radial menu. The type is then reset to None, so a later color pick with no new type
        /// selected passes None and places nothing.
        /// </summary>
        public void SelectAndPlaceCurrentRadialMarkerWithColor(HexCell hexCell, MapMarkerColorType colorType)
        {
            SelectAndPlaceMarker(hexCell, currentRadialMarkerType, colorType);
            currentRadialMarkerType = MapMarkerType.None;
        }

        /// <summary>
        /// Only stores the type. Placement waits until a color is chosen in
        /// SelectAndPlaceCurrentRadialMarkerWithColor.
        /// </summary>
        public void SelectCurrentRadialMarkerType(MapMarkerType markerType)
        {
            currentRadialMarkerType = markerType;
        }
        #endregion

        /// <summary>
        /// Handles a click on a cell. Buildings and extra cards require a cell, the local player's
        /// turn and no isBuildingBlocked. A selected building is built if CheckBuildable allows it;
        /// otherwise the denied sound plays at the preview. An extra card is placed only when it is
        /// buildable there and the Batcher is not running; otherwise nothing happens.
        /// TryBuildMarker is then always called, outside the turn check. It returns early while a
        /// building or extra card is selected, so one click places only one kind of thing.
        /// </summary>
        public void TryBuild(HexCell hexCell)
        {
            if(hexCell != null && localPlayer.HasTurn && !isBuildingBlocked)
            {
                if (currentBuildingData.HasValue && currentBuildingData.Value.buildingType != BuildingType.None)
                {
                    if (CheckBuildable(currentBuildingData.Value.building, hexCell))
                    {
                        Build(hexCell, currentBuildingData.Value);
                    }
                    else
                    {
                        var buildDeniedSfx = Configurations._configs.buildings.BuildSfxDenied;
                        var buildDeniedVolume = Configurations._configs.buildings.BuildSfxVolumeScale;
                        // The denied sound is positioned at the current preview rather than at the
                        // clicked cell.
                        AudioSystem.Spawn3DSourceOneShot(currentPreview.position, buildDeniedSfx, buildDeniedVolume,
                            AudioChannel.SFX);
                    }
                }
                else if (currentExtraCard != null && currentExtraCard.CardType != ExtraCardType.None 
                    && CheckBuildable(currentExtraCard, hexCell) && !Batcher.Instance.IsRunning)
                {
                    BuildExtra(hexCell, currentExtraCard);
                }
            }

            // keepSelected is true here, so a marker placed by a click stays selected for further
            // clicks. SelectAndPlaceMarker passes false instead.
            TryBuildMarker(hexCell, currentMarkerColorType, true);
        }

        /// <summary>
        /// Places the selected marker or ping on a non-null cell, but only when neither a real
        /// building nor a real extra card is selected. A marker of type None falls through to the
        /// ping check. A marker that fails CheckBuildable plays the denied sound only if the
        /// playPlaceMarkerSfx setting is on. A ping has no buildability check and is always handed
        /// to SetMapPing.
        /// </summary>
        public void TryBuildMarker(HexCell hexCell, MapMarkerColorType colorType, bool keepSelected)
        {
            if(hexCell != null)
            {
                if (currentBuildingData == null || !currentBuildingData.HasValue || currentBuildingData.Value.buildingType == BuildingType.None)
                {
                    if (currentExtraCard == null || currentExtraCard.CardType == ExtraCardType.None)
                    {
                        if (currentMarker != null && currentMarker.MarkerType != MapMarkerType.None)
                        {
                            if (CheckBuildable(currentMarker, hexCell))
                            {
                                SetMapMarker(hexCell, currentMarker, colorType, keepSelected);
                            }
                            else
                            {
                                if (GameSettings.gameSettings.playPlaceMarkerSfx)
                                {
                                    var buildDeniedSfx = Configurations._configs.markers.PlaceSfxDenied;
                                    var buildDeniedVolume = Configurations._configs.markers.PlaceSfxVolumeScale;
                                    AudioSystem.Spawn3DSourceOneShot(currentPreview.position, buildDeniedSfx, buildDeniedVolume,
                                        AudioChannel.SFX);
                                }
                            }
                        }
                        else if (currentPing != null)
                        {
                            SetMapPing(hexCell, currentPing, keepSelected);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the selected building on a cell for the local player. It requires an empty cell,
        /// a real building type and an existing preview, because the points come from
        /// currentPreviewPoints. It records a BuiltBuilding, places it, updates the player's
        /// records and then splits by type. A Keep applies its upgrade step; any other building
        /// handles merges, points, animations and unlocks. It then spawns legendary range rewards,
        /// stores the undo data in lastPlayerAction and selects the same building again through
        /// HandleBuildEnd.
        /// </summary>
        public void Build(HexCell hexCell, BuildingData buildingData) // only for local player building
        {
            if (!hexCell.HasBuilding && buildingData.buildingType != BuildingType.None && currentPreview != null)
            {
                // Runs before PlaceBuilding changes the cell, using the range for this legendary
                // variant.
                PreparePointsRangeAnimation(hexCell, buildingData.building.GetRange(buildingData.legendaryBuildingType));
                
                // The points shown on the preview are used as-is and captured before
                // DeselectPreview runs further down.
                int points = currentPreviewPoints;
                if(buildingData.buildingType == BuildingType.Keep) gameMenu.SetKeepFocusButton(true);
                
                // This record goes to PlaceBuilding and is then stored on the local player. It
                // carries the local player id, the current rotation, the cell coordinates and the
                // preview points.
                BuiltBuilding builtBuilding = new BuiltBuilding(
                    localPlayer.GetPlayerId(),
                    null,
                    buildingData.buildingType, 
                    buildingData.prefabIndex, 
                    currentRotation,
                    hexCell.Coordinates, 
                    points, 
                    buildingData.legendaryBuildingType,
                    0);

                List<BuiltBuilding> modifiedBuiltBuildings = new List<BuiltBuilding>();
                List<HexCellData> prevPlaceCellDatas = new() { new HexCellData(hexCell.CellData) };
                // PlaceBuilding returns snapshots of every cell as it was before placement: the
                // target cell, the neighbors when a range-1 Keep is placed, and any reward cells.
                // These snapshots form the undo data saved in lastPlayerAction.
                var placedBuilding = PlaceBuilding(builtBuilding, out prevPlaceCellDatas);
                
                // Sandbox does not use up cards. Every other mode lowers the menu count for this
                // building and legendary type by one, and passes true to AddBuiltBuilding instead
                // of false.
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
                {
                    localPlayer.AddBuiltBuilding(builtBuilding, false);
                }
                else
                {
                    gameMenu.ReduceBuildingCount(buildingData.buildingType, buildingData.legendaryBuildingType, 1);
                    localPlayer.AddBuiltBuilding(builtBuilding, true);
                }
                
                DeselectPreview(hexCell, false);

                // A Keep gets its bonus from a keep upgrade step instead of the normal points
                // flow. Challenge mode takes the step from GameManager; other modes look it up in
                // the map info by the player's current keep level. A Keep skips merge checks,
                // influence animations and building unlocks.
                if (buildingData.buildingType == BuildingType.Keep)
                {
                    KeepUpgradeStep keepUpgradeStep;
                    if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
                    {
                        keepUpgradeStep = GameManager.GetChallengeKeepUpgradeStep();
                    }
                    else
                    {
                        // Looked up by the level the player has before SetCurrentKeepLevel below
                        // stores the new one.
                        keepUpgradeStep = this.currentMapInfo.GetKeepUpgradeStepByKeepLevel(localPlayer.GetCurrentKeepLevel());
                    }

                    // A step with zero or negative additional points shows no label and adds no
                    // points. The keep level is still updated.
                    if (keepUpgradeStep.additionalPoints > 0)
                    {
                        currentGame.gameMenu.inWorldUiPoolingSystem.GetPooledPointsLabelAnimated(hexCell, PointsLabelBuildingType.SpecialBuilding).
                            SetTotalSpecialPoints(keepUpgradeStep.additionalPoints, CheckCurrentState);
                        AddPoints(keepUpgradeStep.additionalPoints);
                    }

                    localPlayer.SetCurrentKeepLevel(keepUpgradeStep.keepLevel);
                    gameMenu.SetKeepFocusButton(true);
                    CheckNewDeckChoice(points, true);
                }
                else
                {
                    List<HexCellData> mergedCloudPrevDatas = new();
                    // CheckMergedBuilding returns the buildings it changed and snapshots of the
                    // cells it touched. Only snapshots of other cells are appended. The target
                    // cell's pre-placement snapshot is already first in the list, and a later one
                    // would hold the placed state.
                    if (CheckMergedBuilding(hexCell, out modifiedBuiltBuildings, out mergedCloudPrevDatas) && mergedCloudPrevDatas.Count > 0)
                    {
                        for (int i = 0; i < mergedCloudPrevDatas.Count; i++)
                        {
                            if (!mergedCloudPrevDatas[i].coordinates.Equals(hexCell.Coordinates))
                            {
                                prevPlaceCellDatas.Add(mergedCloudPrevDatas[i]);
                            }
                        }
                    }

                    // Adds the full preview points. The influence, base and quality values below
                    // only feed the animation breakdown.
                    AddPoints(points);

                    int influencePoints = buildingData.building.GetInfluencePointsForMapBiome(buildingData.legendaryBuildingType, 
                        hexCell.CurrentBiome);
                    int basePoints = buildingData.building.BasePoints;
                    int qualityPoints = buildingData.building.QualityPoints;

                    StartPointsAnimation(hexCell, 
                        buildingData.building.GetRange(buildingData.legendaryBuildingType), 
                        points, 
                        influencePoints,
                        basePoints, 
                        qualityPoints);

                    StartReachAnimation(hexCell, buildingData.building.GetRange(buildingData.legendaryBuildingType));

                    // Deck leveling applies only in Challenge and the two multiplayer modes. The
                    // points fed to it are either the building's placed points or a value mapped
                    // from its BuildingValue, depending on the setting.
                    if (GameData.loadedData.GetCurrentGameMode() is GameMode.Challenge or GameMode.MultiplayerVS 
                        or GameMode.MultiplayerCoop)
                    {
                        int deckPoints;

                        if (GameSettings.gameSettings.useBuildingPointsInsteadOfValueForDeckLeveling)
                        {
                            deckPoints = points;
                        }
                        else
                        {
                            deckPoints = Configurations._configs.buildings.GetPointsByBuildingValue(
                            buildingData.building.BuildingValue);
                        }
                        
                        CheckNewlyUnlockedBuildings(buildingData.building, deckPoints);
                    }
                }
                
                // spawn rewards on grid
                if (buildingData.buildingType == hexCell.BuildingType)
                {
                    // on build event
                    placedBuilding.OnBuiltBuilding(buildingData.buildingType);

                    // spawn range rewards
                    if (builtBuilding.legendaryBuildingType != LegendaryBuildingType.None)
                    {
                        // Legendary rewards spawn only when the variant's reward range is above
                        // zero. Delays are the configured first delay plus a per-reward step. The
                        // cells they change are added to the undo snapshots.
                        LegendaryBuilding legendaryBuilding = Configurations._configs.buildings
                            .GetLegendaryBuildingByType(builtBuilding.buildingType, builtBuilding.legendaryBuildingType);
                        if(legendaryBuilding.RangeReward.range > 0)
                        {
                            float firstRewardsDelay = Configurations._configs.buildings.LegendarySpawnFeatureRewardDelaySec;
                            float rewardsDelayStep = Configurations._configs.buildings.LegendarySpawnFeatureRewardDelayStepSec;
                            RangeReward rangeReward = legendaryBuilding.RangeReward;
                            List<HexCellData> prevLegendaryRangeRewardDatas = SpawnRewardFeatures(rangeReward, new List<HexCell>() { hexCell },
                                firstRewardsDelay, rewardsDelayStep, null);
                            prevPlaceCellDatas.AddRange(prevLegendaryRangeRewardDatas);
                        }
                    }
                }

                // The cell, the types, the points, the snapshots and the modified buildings saved
                // here make up the player's last action.
                onPlayerBuildingBuilt?.Invoke(buildingData.building, points);
                lastPlayerAction = new(hexCell, buildingData.buildingType, buildingData.legendaryBuildingType, points,
                    prevPlaceCellDatas, modifiedBuiltBuildings);
                // Selects the same building and legendary type again after the end handling,
                // because DeselectPreview above dropped the preview.
                HandleBuildEnd(() =>
                {
                    SelectBuilding(buildingData.buildingType, buildingData.legendaryBuildingType);
                });
            }
        }

        #region Place Creation
        /// <summary>
        /// Puts a BuiltBuilding on the grid for a local build, a remote player's build, or an
        /// upgrade. The private overload changes the cell and spawns the object. This method links
        /// the cell, and for a Keep with a range above zero every neighbor, to the building id and
        /// PlacedBuilding, then starts the Keep banners for the owner. Local placements handle Keep
        /// upgrade links and rewards here. Remote placements raise the built or upgraded callbacks,
        /// run the co-op action and also record the type as unlocked.
        /// </summary>
        public PlacedBuilding PlaceBuilding(BuiltBuilding builtBuilding, out List<HexCellData> prevPlaceCellDatas, 
            bool byOtherPlayer = false, bool isUpgrade = false)
        {
            // The out parameter must be assigned, but the private overload below replaces it with
            // its own list.
            prevPlaceCellDatas = new();

            Building building = Configurations._configs.buildings.GetBuildingByType(builtBuilding.buildingType);
            var weightedPrefab = building.GetWeightedPrefabByIndex(builtBuilding.prefabIndex);
            HexCell hexCell = hexGrid.GetCell(builtBuilding.coordinates);
            PlacedBuilding placedBuilding = PlaceBuilding(hexCell, building, builtBuilding, out prevPlaceCellDatas, byOtherPlayer);
            hexCell.builtObjectId = builtBuilding.buildingId;
            hexCell.placedBuilding = placedBuilding;

            if (building.BuildingType == BuildingType.Keep &&
                Configurations._configs.buildings.KeepBuildingRange > 0)
            {
                // With a range above zero, the whole Keep footprint points at the same object and
                // id, so a click on a neighbor resolves to the Keep.
                foreach (var neighbor in hexCell.neighbors)
                {
                    neighbor.builtObjectId = builtBuilding.buildingId;
                    neighbor.placedBuilding = placedBuilding;
                }

                KeepBanners keepBanners = placedBuilding.GetComponent<KeepBanners>();
                if (keepBanners != null)
                {
                    keepBanners.Initialize(builtBuilding.playerId);
                }
            }
            
            // Only prefabs that use terrace transition assets need their transitions repainted. A
            // Keep's neighbors are repainted too, since they now hold part of the building.
            if (weightedPrefab.useTerraceTransitionAssets)
            {
                HexMapEditor.RepaintTransitionsStatic(hexCell, false, false);

                if (building.BuildingType == BuildingType.Keep &&
                    Configurations._configs.buildings.KeepBuildingRange > 0)
                {
                    for (int i = 0; i < hexCell.neighbors.Length; i++)
                    {
                        HexMapEditor.RepaintTransitionsStatic(hexCell.neighbors[i], false, false);
                    }
                }
            }

            if (!byOtherPlayer)
            {
                // Local Keep upgrades link the neighbors to the new object. They also spawn the
                // prefab's range reward when its range reaches past the Keep footprint. For
                // example, with KeepBuildingRange 1, a reward range of 2 spawns rewards and a
                // range of 1 does not.
                if (isUpgrade && builtBuilding.buildingType == BuildingType.Keep)
                {
                    if (Configurations._configs.buildings.KeepBuildingRange == 1)
                    {
                        for (int i = 0; i < hexCell.neighbors.Length; i++)
                        {
                            if (hexCell.neighbors[i] != null)
                            {
                                hexCell.neighbors[i].placedBuilding = placedBuilding;
                            }
                        }
                    }

                    // spawn range rewards
                    if (weightedPrefab.rangeReward.range > Configurations._configs.buildings.KeepBuildingRange)
                    {
                        float firstRewardsDelay = Configurations._configs.buildings.LegendarySpawnFeatureRewardDelaySec;
                        float rewardsDelayStep = Configurations._configs.buildings.LegendarySpawnFeatureRewardDelayStepSec;
                        RangeReward rangeReward = weightedPrefab.rangeReward;
                        List<HexCellData> prevLegendaryRangeRewardDatas = SpawnRewardFeatures(rangeReward, new List<HexCell>() { hexCell },
                            firstRewardsDelay, rewardsDelayStep, null);
                        prevPlaceCellDatas.AddRange(prevLegendaryRangeRewardDatas);
                    }
                }

                localPlayer.AddToAllPlacedBuildings(builtBuilding.buildingType);
            }
            else
            {
                // Remote placements raise the building's callbacks here. Local ones get
                // OnBuiltBuilding from Build instead.
                if (placedBuilding != null)
                {
                    if (isUpgrade)
                    {
                        placedBuilding.OnUpgraded(hexCell, byOtherPlayer);
                    }
                    else
                    {
                        placedBuilding.OnBuiltBuilding(builtBuilding.buildingType, byOtherPlayer);
                    }
                    placedBuilding.OnPlaced();
                }

                if(GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
                {
                    DoCoopBuiltBuildingAction(building, builtBuilding, isUpgrade);
                }

                // A building placed by another player is also counted as unlocked for the local
                // player, not only as placed.
                localPlayer.AddToAllPlacedBuildings(builtBuilding.buildingType);
                localPlayer.AddToAllUnlockedBuildings(builtBuilding.buildingType);
            }

            return placedBuilding;
        }

        /// <summary>
        /// Changes the target cell and spawns the building object. It snapshots the cell before any
        /// change, removes an extra card built there, sets the cell's building type and removes a
        /// local marker. A range-1 Keep also levels the cell and all six sides to a shared
        /// elevation and claims the neighbors. Remote placements then link Keep neighbors and spawn
        /// Keep and legendary rewards. Local placements do this in the callers.
        /// </summary>
        private PlacedBuilding PlaceBuilding(HexCell hexCell, Building building, BuiltBuilding builtBuilding, 
            out List<HexCellData> prevPlaceCellDatas, bool byOtherPlayer = false)
        {
            // The first snapshot is the target cell as it was before anything changed. Undo relies
            // on it, and Build skips later snapshots of this cell.
            prevPlaceCellDatas = new() { new HexCellData(hexCell.CellData) } ;

            // Matches only a non-null built extra whose type is not None. It is removed from the
            // player's records and from the world before the building takes the cell.
            if (localPlayer.GetBuiltExtras().GetByHexCell(hexCell) is { extraType: not (ExtraCardType.None) } oldBuiltExtra)
            {
                localPlayer.RemoveBuiltExtra(oldBuiltExtra);
                RemoveBuiltExtra(hexCell);
            }
            hexCell.SetBuilding(builtBuilding.buildingType);

            // Markers are cleared only for local placements, because the marker list read here
            // belongs to the local player.
            if (!byOtherPlayer)
                if (localPlayer.GetPlacedMarkers().GetByHexCell(hexCell) is { } placedMarker)
                {
                    RemoveMarker(hexCell, byOtherPlayer);
                    localPlayer.OnPlayerRemovedPlacedMarker(placedMarker);
                }

            if (builtBuilding.buildingType == BuildingType.Keep && 
                Configurations._configs.buildings.KeepBuildingRange == 1)
            {
                // The average includes the center cell, which is why the count starts at 1. For
                // example, center 2 with six neighbors 3, 3, 3, 2, 2, 2 gives 17 / 7 ≈ 2.43, which
                // rounds to 2.
                float avgNeighborElevation = hexCell.Elevation;
                int neighborsGridLevel = 1;

                for (int i = 0; i < hexCell.neighbors.Length; i++)
                {
                    if (hexCell.neighbors[i] != null)
                    {
                        // Each existing neighbor is snapshotted before its elevation, biome,
                        // feature or building changes, so the whole Keep footprint can be
                        // restored.
                        prevPlaceCellDatas.Add(new HexCellData(hexCell.neighbors[i].CellData));
                        avgNeighborElevation += hexCell.neighbors[i].Elevation;
                        neighborsGridLevel++;
                    }
                }
                avgNeighborElevation /= neighborsGridLevel;

                int roundedHex;
                float value = avgNeighborElevation;
                // An exact .5 is rounded up with Ceil, because Mathf.Round sends halves to the
                // nearest even number. For example, 2.5 becomes 3 here where Mathf.Round would
                // give 2. Any other fraction goes through Mathf.Round.
                float floatingPart = value - (int) value;
                if (floatingPart == 0.5f)
                {
                    roundedHex = (int) Mathf.Ceil(value);
                } 
                else
                {
                    roundedHex = (int) Mathf.Round(value);
                }
                
                // The center gets the rounded elevation directly, while neighbors go through the
                // HexMapEditor statics below.
                hexCell.Elevation = roundedHex;

                foreach (var neighbor in hexCell.neighbors)
                {
                    if (localPlayer.GetBuiltExtras().GetByHexCell(neighbor) is { extraType: not (ExtraCardType.None) } oldBExtra)
                    {
                        localPlayer.RemoveBuiltExtra(oldBExtra);
                        RemoveBuiltExtra(neighbor);
                    }

                    if (!byOtherPlayer)
                        if (localPlayer.GetPlacedMarkers().GetByHexCell(neighbor) is { } placedMarker)
                        {
                            RemoveMarker(neighbor, byOtherPlayer);
                            localPlayer.OnPlayerRemovedPlacedMarker(placedMarker);
                        }

                    neighbor.SetBuilding(builtBuilding.buildingType);

                    // A neighbor's feature is counted in the player's game stats before it is
                    // cleared and its object destroyed, so the Keep footprint ends up
                    // feature-free.
                    if(neighbor.CurrentFeatureType != HexCellFeature.None)
                    {
                        localPlayer.AddGameStats(neighbor.CurrentFeatureType);
                        neighbor.SetCurrentFeature(HexCellFeature.None);
                        if(neighbor.featureObject != null)
                        {
                            Destroy(neighbor.featureObject);
                            neighbor.featureObject = null;
                        }
                    }
                    
                    // If the building changes the biome, neighbors get the new biome together with
                    // the leveled elevation. If not, only their elevation changes.
                    if (building.ChangedMapBiome != HexCellBiome.None)
                    {
                        HexMapEditor.SetCurrentBiomeAndElevationStatic(neighbor, building.ChangedMapBiome, 
                            roundedHex);
                    }
                    else
                    {
                        HexMapEditor.SetElevationStatic(neighbor, roundedHex);
                    }
                }
            }

            Building.WeightedPrefab weightedPrefab = building.GetWeightedPrefabByIndex(builtBuilding.prefabIndex);
            // The prefab is chosen by the recorded prefab index and the current seasonal event,
            // then placed with the building's ground type, biome change and rotation.
            var finalPlacedBuilding = PlaceObject(hexCell, weightedPrefab.GetPrefab(currentSeasonalEventType), building.GroundType, 
                building.ChangedMapBiome, builtBuilding.rotation, byOtherPlayer);

            // Remote-only steps that Build and the public overload handle for local placements.
            // Neighbors link to the new object here because it did not exist before PlaceObject.
            // Keep rewards spawn when the prefab's reward range exceeds KeepBuildingRange, and
            // legendary rewards spawn when the variant's range is above zero.
            if (byOtherPlayer)
            {
                if (builtBuilding.buildingType == BuildingType.Keep)
                {
                    if (Configurations._configs.buildings.KeepBuildingRange == 1)
                    {
                        for (int i = 0; i < hexCell.neighbors.Length; i++)
                        {
                            if (hexCell.neighbors[i] != null)
                            {
                                hexCell.neighbors[i].placedBuilding = finalPlacedBuilding;
                            }
                        }
                    }

                    // spawn range rewards
                    if (weightedPrefab.rangeReward.range > Configurations._configs.buildings.KeepBuildingRange)
                    {
                        float firstRewardsDelay = Configurations._configs.buildings.LegendarySpawnFeatureRewardDelaySec;
                        float rewardsDelayStep = Configurations._configs.buildings.LegendarySpawnFeatureRewardDelayStepSec;
                        RangeReward rangeReward = weightedPrefab.rangeReward;
                        List<HexCellData> prevLegendaryRangeRewardDatas = SpawnRewardFeatures(rangeReward, new List<HexCell>() { hexCell },
                            firstRewardsDelay, rewardsDelayStep, null);
                        prevPlaceCellDatas.AddRange(prevLegendaryRangeRewardDatas);
                    }
                }

                // spawn range rewards
                if (builtBuilding.legendaryBuildingType != LegendaryBuildingType.None)
                {
                    LegendaryBuilding legendaryBuilding = building.GetLegendaryBuildingByType(builtBuilding.legendaryBuildingType);
                    if (legendaryBuilding.RangeReward.range > 0)
                    {
                        float firstRewardsDelay = Configurations._configs.buildings.LegendarySpawnFeatureRewardDelaySec;
                        float rewardsDelayStep = Configurations._configs.buildings.LegendarySpawnFeatureRewardDelayStepSec;
                        RangeReward rangeReward = legendaryBuilding.RangeReward;
                        List<HexCellData> prevLegendaryRangeRewardDatas = SpawnRewardFeatures(rangeReward, new List<HexCell>() { hexCell }, 
                            firstRewardsDelay, rewardsDelayStep, null);
                        prevPlaceCellDatas.AddRange(prevLegendaryRangeRewardDatas);
                    }
                }
            }

            return finalPlacedBuilding;
        }

        /// <summary>
        /// Removes a building described by a BuiltBuilding record. It acts only when the type is
        /// real and the cell at its coordinates still holds that type, so a stale record changes
        /// nothing. The object is destroyed and the cell's building fields cleared. A demolition
        /// turns the cell into the demolition biome with a VFX, unless the cell is underwater. A
        /// non-demolition removal turns a Plantation back into the cell's original biome. A range-1
        /// Keep clears its neighbors the same way, and transitions are repainted last.
        /// </summary>
        public void RemoveBuiltBuilding(BuiltBuilding builtBuilding, bool byDemolition, bool byOtherPlayer = false)
        {
            if (builtBuilding.buildingType != BuildingType.None)
            {
                Building building = Configurations._configs.buildings.GetBuildingByType(builtBuilding.buildingType);
                Building.WeightedPrefab weightedPrefab = building.GetWeightedPrefabByIndex(builtBuilding.prefabIndex);
                HexCell hexCell = hexGrid.GetCell(builtBuilding.coordinates);
                if (hexCell != null && hexCell.BuildingType == builtBuilding.buildingType)
                {
                    DestroyBuilding(hexCell, builtBuilding, false);
                    hexCell.SetBuilding(BuildingType.None);
                    hexCell.builtObject = null;
                    hexCell.builtObjectId = "";
                    
                    if (byDemolition)
                    {
                        if(!hexCell.IsUnderwater)
                        {
                            // The VFX is spawned in the completion callback, after the biome
                            // change, at the cell's position.
                            HexMapEditor.SetCurrentBiomeStatic(hexCell, Configurations._configs.buildings.DemolitionBiomeType, false, () =>
                            {
                                if(Configurations._configs.buildings.DemolitionVfx != null)
                                {
                                    Instantiate(Configurations._configs.buildings.DemolitionVfx, hexCell.Position, Configurations._configs.buildings.DemolitionVfx.transform.rotation);
                                }
                            });
                        }
                    }
                    else if (hexCell.CurrentBiome == HexCellBiome.Plantation)
                    {
                        // A removal without demolition undoes only a Plantation biome; every other
                        // biome is left as it is.
                        HexMapEditor.SetCurrentBiomeStatic(hexCell, hexCell.OriginalBiome, false);
                    }

                    // Keep Neighbor Change
                    if (builtBuilding.buildingType == BuildingType.Keep &&
                        Configurations._configs.buildings.KeepBuildingRange == 1)
                    {
                        // Neighbors lose their link to the Keep object and id and their building
                        // type, undoing the footprint claim made in PlaceBuilding.
                        for (int i = 0; i < hexCell.neighbors.Length; i++)
                        {
                            if (hexCell.neighbors[i] != null)
                            {
                                hexCell.neighbors[i].placedBuilding = null;
                                hexCell.neighbors[i].builtObject = null;
                                hexCell.neighbors[i].builtObjectId = "";
                                hexCell.neighbors[i].SetBuilding(BuildingType.None);

                                if (byDemolition)
                                {
                                    // The neighbor is copied into a local because a for loop
                                    // shares one variable i across iterations. A callback that
                                    // runs after the loop moves on would otherwise read the wrong
                                    // neighbor.
                                    HexCell curCell = hexCell.neighbors[i];
                                    HexMapEditor.SetCurrentBiomeStatic(hexCell.neighbors[i], Configurations._configs.buildings.DemolitionBiomeType, false, () =>
                                    {
                                        if (Configurations._configs.buildings.DemolitionVfx != null)
                                        {
                                            Instantiate(Configurations._configs.buildings.DemolitionVfx, curCell.Position, Configurations._configs.buildings.DemolitionVfx.transform.rotation);
                                        }
                                    });
                                }
                                else if (hexCell.neighbors[i].CurrentBiome == HexCellBiome.Plantation)
                                {
                                    HexMapEditor.SetCurrentBiomeStatic(hexCell.neighbors[i], hexCell.neighbors[i].OriginalBiome, false);
                                }
                            }
                        }
                    }
                    
                    // Repainting comes after the cell and neighbors are reset, so transitions
                    // match the cleared state.
                    if (weightedPrefab.useTerraceTransitionAssets)
                    {
                        HexMapEditor.RepaintTransitionsStatic(hexCell, false, false);

                        if (builtBuilding.buildingType == BuildingType.Keep && 
                            Configurations._configs.buildings.KeepBuildingRange == 1)
                        {
                            for (int i = 0; i < hexCell.neighbors.Length; i++)
                            {
                                if (hexCell.neighbors[i] != null)
                                {
                                    HexMapEditor.RepaintTransitionsStatic(hexCell.neighbors[i], false, false);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
