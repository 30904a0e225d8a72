/*
 * Drives the ghost of a building that follows the cursor over the hex grid. It tints the ghost's
 * renderers by whether placement is allowed, then scores and highlights the cells around the
 * target cell. Original renderer colors are captured into flat per-material lists, either at once
 * or after a ColorChanger on the same object finishes colorizing, and Colorize later walks those
 * lists in the same order to tint or restore. Callers run InitializePreview before any coloring,
 * then call one Update*Preview method per hovered cell, passing back the coordinate list the
 * previous call returned so old highlights get cleared. For buildings, UpdateRange sums base,
 * biome, building and map feature points over the range, and UpdateBigBuildingPreviewPoints adds
 * merged buildings and keeps once per building rather than once per cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.UI;
using TerraScape.Utilities;
using TerraScape;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.Buildings
{    
    /// <summary>
    /// Sits on the preview object; Awake caches its Placeable and PlacedBuilding siblings, and the
    /// preview methods forward to them only when they exist.
    /// </summary>
    public class BuildingPreview : MonoBehaviour
    {
        [Header("Color")]
        [SerializeField] private List<MeshRenderer> coloredMeshes = new List<MeshRenderer>();
        [SerializeField] private List<SkinnedMeshRenderer> coloredSkinnedMeshes = new List<SkinnedMeshRenderer>();
        /// <summary>
        /// Applied while the preview is marked not buildable, unless a reset restores the saved
        /// colors instead.
        /// </summary>
        [SerializeField] private Color notBuildableColor = new Color(1, 0, 0, 1);
        [SerializeField] private Color buildableColor = new Color(0, 1, 0, 1);
        /// <summary>
        /// When false, a buildable preview keeps its saved original colors and only the
        /// not-buildable state gets tinted.
        /// </summary>
        [SerializeField] private bool tintIfBuildable = true;
        /// <summary>
        /// Shader property read when colors are saved and written when tinting;
        /// FormerlySerializedAs keeps values that were stored under the older field name.
        /// </summary>
        [SerializeField, FormerlySerializedAs("shaderColorName")] private string buildingShaderColorName = "_BaseColor";
        [Header("Other")]
        [SerializeField] private List<GameObject> hiddenObjects = new List<GameObject>();

        [Header("Reach")]
        [SerializeField] private PreviewReach previewReachPrefab = default;
        [SerializeField] private bool useReachPrefabInsteadOfTileColoring = true;

        public GameObject Prefab { get; set; }
        /// <summary>
        /// Reads activeSelf, so it reports this object's own flag even while a parent is inactive.
        /// </summary>
        public bool IsActive { get => gameObject.activeSelf; set => gameObject.SetActive(value); }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Placeable placeable { get; private set; }
        public bool Buildable { get => buildable; set => buildable = value; }
        /// <summary>
        /// Cell currently under the preview. UpdateBuildingPreview uses the old value to clear the
        /// cell being left, and UpdateRange and UpdateBigBuildingPreviewPoints read it as the
        /// center of the range.
        /// </summary>
        public HexCell hexCell { get; private set; }

        /// <summary>
        /// Tint state last applied by Colorize. ChangeMaterialColor reads this field rather than a
        /// parameter, so Colorize assigns it before walking the renderers.
        /// </summary>
        private bool buildable = true;
        /// <summary>
        /// Lets Colorize skip repeated calls with an unchanged state; ResetPreview clears it so the
        /// next Colorize always repaints.
        /// </summary>
        private bool colorized = false;
        /// <summary>
        /// True whenever a ColorChanger is present. Original colors are then read from renderer
        /// property blocks instead of shared materials, and ResetColors restores them by writing
        /// blocks instead of clearing them.
        /// </summary>
        private bool hasPropertyBlock = false;
        /// <summary>
        /// Colorize does nothing until a save has completed, because the saved lists are what it
        /// indexes into.
        /// </summary>
        private bool originalColorsSaved = false;
        /// <summary>
        /// Ignores a nested call while a save is still filling the lists.
        /// </summary>
        private bool isSavingOriginalColors = false;
        /// <summary>
        /// One color per material slot, in the order of coloredMeshes and then each renderer's
        /// sharedMaterials. Colorize relies on that same order.
        /// </summary>
        private List<Color> originalColors = new List<Color>();
        private List<Color> originalSkinnedColors = new List<Color>();
        private PlacedBuilding placedBuilding;
        /// <summary>
        /// One block reused for every renderer. It is created only in InitializePreview, so
        /// Colorize and ResetColors depend on that call having run first.
        /// </summary>
        private MaterialPropertyBlock colorBlock;
        private PreviewReach previewReach;

        /// <summary>
        /// Creates the reach object from the prefab on first access and returns the cached instance
        /// afterwards.
        /// </summary>
        private PreviewReach PreviewReach
        {
            get
            {
                if (previewReach == null)
                {
                    previewReach = Instantiate(previewReachPrefab);
                }

                return previewReach;
            }
        }

        /// <summary>
        /// Caches sibling components and captures original colors as early as possible.
        /// InitializePreview captures them again later.
        /// </summary>
        void Awake()
        {
            // Leaves a Placeable assigned before Awake untouched and only looks one up when none
            // is set.
            if (placeable == null)
            {
                placeable = GetComponent<Placeable>();
            }
            placedBuilding = GetComponent<PlacedBuilding>();
            OnBeforeSaveOrigonalColors();
        }

        /// <summary>
        /// Removes the handler that OnBeforeSaveOrigonalColors may have added, so a destroyed
        /// preview is not called back.
        /// </summary>
        private void OnDestroy()
        {
            var colorChanger = gameObject.GetComponent<ColorChanger>();

            // Uses the same condition as the subscription, so only the case that subscribed
            // unsubscribes.
            if (colorChanger != null && !colorChanger.ChangedMeshColor)
            {
                colorChanger.onColorChanged -= SaveOriginalColors;
            }
        }

        /// <summary>
        /// Puts a freshly spawned preview into its preview state and leaves it inactive until a
        /// caller shows it through SetActive.
        /// </summary>
        public void InitializePreview(GameObject prefab)
        {
            // Must come before any Colorize or ResetColors call, since both write through this
            // block.
            colorBlock = new MaterialPropertyBlock();
            // Recaptures colors so the saved lists match the renderers as they are at this point.
            OnBeforeSaveOrigonalColors();
            Prefab = prefab;
            HideObjects();
            placeable?.InitializePreviewMode();
            // Null-conditional calls let this work on previews that lack these components.
            placedBuilding?.SetPlacedElementsState(false);
            // Previews start hidden; the caller activates them once a cell is hovered.
            SetActive(false);
        }

        /// <summary>
        /// Undoes InitializePreview's changes: leaves preview mode, shows the hidden objects and
        /// restores the original colors.
        /// </summary>
        public void ResetPreview()
        {
            buildable = false;
            placeable?.ResetPreviewMode();
            HideObjects(false);
            // Runs before colorized is cleared, so the restore pass here is forced by the reset
            // flag and not by that field.
            ResetColors();
            // Forces the next Colorize to repaint even if it asks for the same state as before.
            colorized = false;
        }

        /// <summary>
        /// Captures colors now, or after a ColorChanger on this object has colorized the meshes, so
        /// the saved values include that color rather than an earlier one.
        /// </summary>
        private void OnBeforeSaveOrigonalColors()
        {
            var colorChanger = gameObject.GetComponent<ColorChanger>();
            // Fixes where SaveOriginalColors and ResetColors read and write colors for the rest of
            // this component's life.
            hasPropertyBlock = colorChanger != null;

            // A ColorChanger that has not colored the meshes yet is asked to do so, and saving
            // waits for its onColorChanged event.
            if (colorChanger != null && !colorChanger.ChangedMeshColor)
            {
                colorChanger.onColorChanged += SaveOriginalColors;
                colorChanger.Colorize();
            }
            else
            {
                // No ColorChanger, or one that has already colored the meshes, means the current
                // colors are final and can be saved right away.
                SaveOriginalColors();
            }
        }

        /// <summary>
        /// Rebuilds both saved lists from scratch, one entry per material slot of each non-null
        /// renderer, and marks them as ready for Colorize.
        /// </summary>
        private void SaveOriginalColors()
        {
            if (!isSavingOriginalColors)
            {
                isSavingOriginalColors = true;
                // Clearing first keeps repeated saves from appending duplicates, which would shift
                // every index Colorize uses.
                originalColors.Clear();

                for (int i = 0; i < coloredMeshes.Count; i++)
                {
                    if (coloredMeshes[i] != null)
                    {
                        // Adds one entry per slot even though a property block covers the whole
                        // renderer. Colorize advances its index once per slot, so the counts must
                        // match.
                        for (int j = 0; j < coloredMeshes[i].sharedMaterials.Length; j++)
                        {
                            if (hasPropertyBlock)
                            {
                                // Reads the renderer-level block, so every slot of one renderer
                                // stores the same color.
                                MaterialPropertyBlock materialBlock = new MaterialPropertyBlock();
                                coloredMeshes[i].GetPropertyBlock(materialBlock);
                                originalColors.Add(materialBlock.GetColor(buildingShaderColorName));
                            }
                            else
                            {
                                // Without a ColorChanger the color is read straight from the
                                // shared material asset.
                                originalColors.Add(coloredMeshes[i].sharedMaterials[j].GetColor(buildingShaderColorName));
                            }
                        }
                    }
                }

                // Skinned renderers get their own list with its own index, walked separately by
                // Colorize.
                originalSkinnedColors.Clear();

                for (int i = 0; i < coloredSkinnedMeshes.Count; i++)
                {
                    if (coloredSkinnedMeshes[i] != null)
                    {
                        for (int j = 0; j < coloredSkinnedMeshes[i].sharedMaterials.Length; j++)
                        {
                            if (hasPropertyBlock)
                            {
                                MaterialPropertyBlock materialBlock = new MaterialPropertyBlock();
                                coloredSkinnedMeshes[i].GetPropertyBlock(materialBlock);
                                originalSkinnedColors.Add(materialBlock.GetColor(buildingShaderColorName));
                            }
                            else
                            {
                                originalSkinnedColors.Add(coloredSkinnedMeshes[i].sharedMaterials[j].GetColor(buildingShaderColorName));
                            }
                        }
                    }
                }

                isSavingOriginalColors = false;
                // Only now may Colorize run; a save that never fires leaves the preview untinted.
                originalColorsSaved = true;
            }
        }

        /// <summary>
        /// Puts the renderers back to their saved look; how this is done depends on where
        /// SaveOriginalColors read the colors from.
        /// </summary>
        private void ResetColors()
        {
            if (hasPropertyBlock)
            {
                // The reset flag makes ChangeMaterialColor write each saved color back into the
                // property block instead of a tint.
                Colorize(true, true);
            }
            else
            {
                for (int i = 0; i < coloredMeshes.Count; i++)
                {
                    if (coloredMeshes[i] != null)
                    {
                        // Passing null removes the block, so the shared materials' own colors show
                        // again.
                        coloredMeshes[i].SetPropertyBlock(null);
                    }
                }

                for (int i = 0; i < coloredSkinnedMeshes.Count; i++)
                {
                    if (coloredSkinnedMeshes[i] != null)
                    {
                        coloredSkinnedMeshes[i].SetPropertyBlock(null);
                    }
                }
            }
        }

        /// <summary>
        /// Calls SetActive on the game object only when the state actually changes.
        /// </summary>
        public void SetActive(bool active)
        {
            if (IsActive != active)
            {
                IsActive = active;
            }
        }

        /// <summary>
        /// Tints every colored renderer for the given state, or writes back the saved colors when
        /// reset is true.
        /// </summary>
        public void Colorize(bool buildable = false, bool reset = false)
        {
            // Before the first save finishes, the lists may be empty or stale, so the call is
            // dropped.
            if (originalColorsSaved)
            {
                // For example, Colorize(false) twice in a row repaints only the first time;
                // Colorize(true) afterwards repaints because the state differs.
                if (!colorized || buildable != this.buildable || reset)
                {
                    colorized = true;
                    this.buildable = buildable;

                    // Walks the saved list in the same order SaveOriginalColors filled it:
                    // renderers in list order, then each of their material slots.
                    int colorIdx = 0;

                    for (int i = 0; i < coloredMeshes.Count; i++)
                    {
                        if (coloredMeshes[i] == null)
                        {
                            // Mirrors the null skip in SaveOriginalColors, so no index is consumed
                            // for a missing renderer.
                            continue;
                        }

                        for (int j = 0; j < coloredMeshes[i].sharedMaterials.Length; j++)
                        {
                            ChangeMaterialColor(coloredMeshes[i], j, originalColors[colorIdx], reset);
                            colorIdx++;
                        }
                    }

                    // Starts at zero again because skinned renderers index their own list.
                    colorIdx = 0;

                    for (int i = 0; i < coloredSkinnedMeshes.Count; i++)
                    {
                        if (coloredSkinnedMeshes[i] == null)
                        {
                            continue;
                        }

                        for (int j = 0; j < coloredSkinnedMeshes[i].sharedMaterials.Length; j++)
                        {
                            ChangeMaterialColor(coloredSkinnedMeshes[i], j, originalSkinnedColors[colorIdx], reset);
                            colorIdx++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the biome pair to the PlacedBuilding when one exists; otherwise the call has no
        /// effect.
        /// </summary>
        public void SetCellBiome(HexCellBiome biome, HexCellBiome currentBiome)
        {
            if (placedBuilding != null)
            {
                placedBuilding.SetCellBiome(biome, currentBiome);
            }
        }

        /// <summary>
        /// Chooses the color for one slot and writes it to the renderer through the shared
        /// colorBlock.
        /// </summary>
        private void ChangeMaterialColor(Renderer renderer, int materialIndex, Color color, bool reset)
        {
            Color targetColor = color;

            // With reset the saved color is used as is. Otherwise not buildable gives
            // notBuildableColor, buildable with tinting gives buildableColor, and buildable
            // without tinting keeps the saved color.
            if (!reset)
            {
                if (!buildable)
                {
                    targetColor = notBuildableColor;
                }
                else if (buildable && tintIfBuildable)
                {
                    targetColor = buildableColor;
                }
            }

            // The block is renderer-wide, so the slot index does not pick a material here.
            colorBlock.SetColor(buildingShaderColorName, targetColor);
            renderer.SetPropertyBlock(colorBlock);
        }

        /// <summary>
        /// Passing false shows the objects again; ResetPreview uses that form.
        /// </summary>
        public void HideObjects(bool hide = true)
        {
            foreach (var hiddenObject in hiddenObjects)
            {
                hiddenObject.SetActive(!hide);
            }
        }

        /// <summary>
        /// Turns the preview about the world-up axis by the given degrees. Calls add up, so two
        /// calls of 60 leave it at 120 degrees.
        /// </summary>
        public void Rotate(int rotationDegree)
        {
            transform.Rotate(0, rotationDegree, 0);
        }

        public void UpdateCollidables(bool buildable)
        {
        }

        /// <summary>
        /// Moves a building preview onto a cell and returns the influence points to show for
        /// placing there. The new range is returned through newRangeCoordinates for the caller to
        /// pass into the next call.
        /// </summary>
        public int UpdateBuildingPreview(HexCell hexCell, bool buildable, Building currentBuilding, LegendaryBuildingType currentLegendaryType, List<HexCoordinates> previewRangeCoordinates, BuildingPreviewSettings buildingPreviewSettings, HexGrid hexGrid, out List<HexCoordinates> newRangeCoordinates)
        {  
            // No previous cell exists on the first call, so there is nothing to clear.
            if (this.hexCell != null)
            {
                // Uses the current building's type to decide whether the previous cell's neighbors
                // were keep cells, which assumes the preview showed the same building type last
                // time.
                if ((currentBuilding.BuildingType == BuildingType.Keep && Configurations._configs.buildings.KeepBuildingRange > 0))
                {
                    // Disable preview range for keep cells which are a fixed part of the keep building
                    var keepCells = this.hexCell.neighbors;

                    foreach (var neighbor in keepCells)
                    {
                        // Neighbors of the cell being left get onPreview with true, the same value
                        // the center cell gets below.
                        neighbor.onPreview?.Invoke(neighbor, true);
                    }
                }

                // The cell being left receives true; the newly entered cell receives false just
                // below.
                this.hexCell.onPreview?.Invoke(this.hexCell, true);
            }
            
            // Assigned before UpdateRange runs, because UpdateRange takes this field as the center
            // of the range.
            this.hexCell = hexCell;
            hexCell.onPreview?.Invoke(this.hexCell, false);
            int additionalPoints = 0;
            // The list is still empty when passed to ResetPreviousRange, so every previous cell is
            // fully un-highlighted. UpdateRange then assigns the real new range.
            newRangeCoordinates = new List<HexCoordinates>();
            ResetPreviousRange(previewRangeCoordinates, newRangeCoordinates, hexGrid);
            // additionalPoints comes back as the biome part of the total, which the label shows on
            // its own.
            int influencePoints = UpdateRange(currentBuilding, currentLegendaryType, buildingPreviewSettings, hexGrid, out additionalPoints, out newRangeCoordinates);

            if (buildable)
            {
                // Keeps may use a fixed score taken from the next upgrade step instead of the
                // summed range points.
                if (currentBuilding.BuildingType == BuildingType.Keep)
                {
                    KeepUpgradeStep upgradeStep;

                    // Challenge mode takes the step from GameManager; every other mode asks the
                    // local player for its next step.
                    if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
                    {
                        upgradeStep = GameManager.GetChallengeKeepUpgradeStep();
                    }
                    else
                    {
                        upgradeStep = Game.currentGame.localPlayer.GetNextKeepUpgradeStep();
                    }

                    // A step with zero additionalPoints keeps the UpdateRange total and shows no
                    // label. For example, with a range total of 5 and a step value of 8, 8 is
                    // shown and returned.
                    if (upgradeStep.additionalPoints != 0)
                    {
                        influencePoints = upgradeStep.additionalPoints;
                        int qualityPoints = currentBuilding.QualityPoints;
                        Game.currentGame.gameMenu.inWorldUiPoolingSystem.GetPooledPointsLabel(hexCell).SetTotalPoints(influencePoints, hexCell.CurrentBiome, additionalPoints, currentBuilding.BasePoints, qualityPoints);
                    }
                }
                else
                {
                    int qualityPoints = currentBuilding.QualityPoints;
                    // Non-keep buildings always label the target cell with the full range total.
                    Game.currentGame.gameMenu.inWorldUiPoolingSystem.GetPooledPointsLabel(hexCell).SetTotalPoints(influencePoints, hexCell.CurrentBiome, additionalPoints, currentBuilding.BasePoints, qualityPoints);
                }

                // Only a buildable placement previews a biome change; a blocked one just gets the
                // not-buildable highlight below.
                if (currentBuilding.ChangeMapBiomeOnPreview)
                {
                    hexCell.PreviewBiome = currentBuilding.ChangedMapBiome;
                }
            }
            else
            {
                // A blocked cell shows no points label, only the warning highlight.
                hexCell.pointsLabel?.HidePooledObject();
                hexCell.Highlight(true, buildingPreviewSettings.colorPreviewNotBuildable);
            }

            // Runs after UpdateRange, so these neighbor settings override whatever UpdateRange
            // gave the keep's own cells.
            if (currentBuilding.BuildingType == BuildingType.Keep && Configurations._configs.buildings.KeepBuildingRange > 0)
            {
                // enable preview range for keep cells which are fixed part of the keep building
                var neighbours = hexCell.neighbors;

                foreach (var neighbour in neighbours)
                {
                    // Matches the true sent to the old neighbors at the start of this method.
                    neighbour.onPreview?.Invoke(neighbour, false);

                    // Keep cells follow the same rule as the center: a biome preview when
                    // buildable, the warning color when not.
                    if (buildable && currentBuilding.ChangeMapBiomeOnPreview)
                    {
                        neighbour.PreviewBiome = currentBuilding.ChangedMapBiome;
                    }
                    else if (!buildable)
                    {
                        neighbour.Highlight(true, buildingPreviewSettings.colorPreviewNotBuildable);
                    }

                    // Keep cells carry no labels of their own; the keep's points are shown on the
                    // center cell.
                    neighbour.pointsLabel?.HidePooledObject();
                }
            }

            // Either the UpdateRange total or, for a keep, the upgrade step's value.
            return influencePoints;
        }

        /// <summary>
        /// Previews an extra card on one cell and returns the points it would give, taken from the
        /// card or from a demolition penalty.
        /// </summary>
        public int UpdateExtraPreview(HexCell hexCell, bool buildable, ExtraCard currentExtraCard, List<HexCoordinates> previewRangeCoordinates, BuildingPreviewSettings buildingPreviewSettings, HexGrid hexGrid, out List<HexCoordinates> newRangeCoordinates)
        {
            this.hexCell = hexCell;
            int points = currentExtraCard.Points;
            int additionalPoints = 0;
            newRangeCoordinates = new List<HexCoordinates>() { this.hexCell.Coordinates }; // only one cell will be highlighted
            ResetPreviousRange(previewRangeCoordinates, newRangeCoordinates, hexGrid);

            if (buildable)
            {
                // A demolition shows the quality penalty of the building on the cell; with no
                // matching config the value becomes 0.
                if (currentExtraCard.CardType == ExtraCardType.Demolition)
                {
                    var building = Configurations._configs.buildings.GetBuildingByType(hexCell.BuildingType);
                    points = building?.QualityPenalty ?? 0;
                    Game.currentGame.gameMenu.inWorldUiPoolingSystem.GetPooledPointsLabel(hexCell).SetTotalPoints(points, hexCell.CurrentBiome, additionalPoints, 0, 0);
                }

                // For merged buildings the penalty comes from the merged building config, again
                // falling back to 0.
                if(currentExtraCard.CardType == ExtraCardType.MergedBuildingDemolition)
                {
                    var mergedBuilding = Configurations._configs.mergedBuildings.GetMergedBuildingByType(hexCell.MergedBuildingType);
                    points = mergedBuilding?.DemolitionPenalty ?? 0;
                    Game.currentGame.gameMenu.inWorldUiPoolingSystem.GetPooledPointsLabel(hexCell).SetTotalPoints(points, hexCell.CurrentBiome, additionalPoints, 0, 0);
                }
                else if(currentExtraCard.Points != 0)
                {
                    // Other cards show a label only when they carry points, so cards worth nothing
                    // stay unlabeled.
                    Game.currentGame.gameMenu.inWorldUiPoolingSystem.GetPooledPointsLabel(hexCell).SetTotalPoints(points, hexCell.CurrentBiome, additionalPoints, 0, 0);
                }

                // Lets the card preview a biome change on the target cell.
                if(currentExtraCard.ChangeMapBiomeOnPreview)
                {
                    hexCell.PreviewBiome = currentExtraCard.ChangedMapBiome;
                }

                // A buildable card always gets the extra-card highlight, whatever points it
                // carries.
                hexCell.Highlight(true, buildingPreviewSettings.colorPreviewExtra);
            }
            else
            {
                // Same blocked-cell treatment as for buildings: no label, warning color.
                hexCell.pointsLabel?.HidePooledObject();
                hexCell.Highlight(true, buildingPreviewSettings.colorPreviewNotBuildable);
            }

            return points;
        }

        /// <summary>
        /// Previews a marker or ping on one cell; it always returns 0 and shows a zero label when
        /// placement is allowed.
        /// </summary>
        public int UpdateMarkerOrPingPreview(HexCell hexCell, bool buildable, List<HexCoordinates> previewRangeCoordinates, BuildingPreviewSettings buildingPreviewSettings, HexGrid hexGrid, out List<HexCoordinates> newRangeCoordinates)
        {
            this.hexCell = hexCell;
            // Markers and pings carry no points, so the label and the return value stay at zero.
            int points = 0;
            int additionalPoints = 0;
            newRangeCoordinates = new List<HexCoordinates>() { this.hexCell.Coordinates }; // only one cell will be highlighted
            ResetPreviousRange(previewRangeCoordinates, newRangeCoordinates, hexGrid);
            if (buildable)
            {
                Game.currentGame.gameMenu.inWorldUiPoolingSystem.GetPooledPointsLabel(hexCell).SetTotalPoints(points, hexCell.CurrentBiome, additionalPoints, 0, 0);
                // The marker color tells the cell apart from a building or card preview.
                hexCell.Highlight(true, buildingPreviewSettings.colorPreviewMarker);
            }
            else
            {
                hexCell.pointsLabel?.HidePooledObject();
                hexCell.Highlight(true, buildingPreviewSettings.colorPreviewNotBuildable);
            }

            return points;
        }

        /// <summary>
        /// Clears the highlight, label and biome preview of cells that were in the old range but
        /// are not in the new one; a null old list means there is nothing to clear.
        /// </summary>
        private void ResetPreviousRange(List<HexCoordinates> previousRangeCoordinates, List<HexCoordinates> newRangeCoordinates, HexGrid hexGrid)
        {
            if (previousRangeCoordinates != null)
            {
                foreach (var cell in previousRangeCoordinates)
                {
                    // Coordinates outside the grid return no cell and are skipped.
                    var hexCell = hexGrid.GetCell(cell);

                    if (hexCell != null)
                    {
                        // A linear search per cell, so cost grows with the product of both range
                        // sizes.
                        if (!newRangeCoordinates.Contains(cell))
                        {
                            // Transparent white stands for "no highlight".
                            hexCell.Highlight(false, new Color(1f, 1f, 1f, 0f));
                            hexCell.pointsLabel?.HidePooledObject();
                            // Drops any biome preview that an earlier buildable placement set on
                            // this cell.
                            hexCell.PreviewBiome = HexCellBiome.None;
                        }
                        else
                        {
                            // reset border only and don't recolor preview area to prevent blinking
                            if (hexCell.MergedBuildingType != MergedBuildingType.None)
                            {
                                // Cells that stay in range keep their highlight; only merged
                                // building labels are hidden, since UpdateBigBuildingPreviewPoints
                                // places those again.
                                hexCell.pointsLabel?.HidePooledObject();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Highlights every cell in the building's range and sums their points into a total,
        /// starting from the building's base points.
        /// </summary>
        private int UpdateRange(Building currentBuilding, LegendaryBuildingType currentLegendaryType, BuildingPreviewSettings buildingPreviewSettings, HexGrid hexGrid, out int additionalPoints, out List<HexCoordinates> newRangeCoordinates)
        {
            // The total starts from base points, and each scoring cell adds to it below.
            int points = currentBuilding.BasePoints;
            int biomePoints = 0;
            additionalPoints = 0;
            // For a keep the range is at least KeepBuildingRange; with a range of 1 and
            // KeepBuildingRange of 2, range becomes 2.
            int range = currentBuilding.GetRange(currentLegendaryType);
            if (currentBuilding.BuildingType == BuildingType.Keep)
            {
                // adjust preview to keep range
                range = Mathf.Max(range, Configurations._configs.buildings.KeepBuildingRange);
            }
            // Assigned here so the caller gets the full range, including cells that later turn out
            // null or ghost.
            newRangeCoordinates = this.hexCell.GetCellCoordsInRange(range);
            bool foundMergedBuilding = false;
            bool foundKeep = false;
            for (int i = 0; i < newRangeCoordinates.Count; i++)
            {
                HexCell hexCell = hexGrid.GetCell(newRangeCoordinates[i]);

                // Ghost cells and coordinates outside the grid get no highlight, label or points.
                if (hexCell != null && !hexCell.IsGhostCell)
                {
                    int blockerPoints = 0;
                    int mapPoints = 0;
                    int buildingPoints = 0;

                    // Clears earlier biome previews; the caller sets biome previews again
                    // afterwards for buildable placements.
                    hexCell.PreviewBiome = HexCellBiome.None;

                    // The target cell, and for a keep also its direct neighbors, score the biome.
                    // Other cells score whatever is on them.
                    if (hexCell == this.hexCell || currentBuilding.BuildingType == BuildingType.Keep && Configurations._configs.buildings.KeepBuildingRange > 0 && this.hexCell.neighbors.Contains(hexCell))  // Preview the Biome Boni of hex cells in the range of the selected building. Use player keep influence at preview also because keep extra points are added later for main keep
                    {
                        // Reads the center cell's biome even when the cell being visited is a keep
                        // neighbor, so each keep cell adds the same value.
                        int biomePoint = currentBuilding.GetInfluencePointsForMapBiome(currentLegendaryType, this.hexCell.CurrentBiome);
                        
                        // For a keep with six neighbors on the grid and a biome worth +2, seven
                        // cells each add 2, raising points, biomePoints and additionalPoints by
                        // 14.
                        if (this.hexCell.CurrentBiome != HexCellBiome.None && biomePoint != 0)
                        {
                            biomePoints += biomePoint;
                            points += biomePoint;
                            additionalPoints += biomePoint;
                            // include biome points, since keep point result would be <= 0 otherwise, also used for keep upgrades
                            hexCell.Highlight(true, biomePoint == 0 ? buildingPreviewSettings.colorPreviewBuildable : biomePoints > 0 ? buildingPreviewSettings.colorPreviewBuildableBiomePositive : buildingPreviewSettings.colorPreviewBuildableBiomeNegative, false);
                        }
                        else
                        {
                            // A biome with no value, or no biome, leaves these cells with the
                            // plain buildable color.
                            hexCell.Highlight(true, buildingPreviewSettings.colorPreviewBuildable, false); // reset borders only
                        }
                    }
                    else if (hexCell.BuildingType != BuildingType.None)
                    {
                        // Points this building gets from an existing building within its range.
                        var points2 = currentBuilding.GetInfluencePointsForBuilding(currentLegendaryType, hexCell.BuildingType);

                        if (points2 != 0)
                        {
                            Color colorRangeBuilding;

                            // Positive points flagged for highlighting get their own color, ahead
                            // of the ordinary positive color.
                            if (points2 > 0 && currentBuilding.HasHighlightInfluencePointsForBuilding(currentLegendaryType, hexCell.BuildingType))
                            {
                                colorRangeBuilding = buildingPreviewSettings.colorRangeBuildingPositiveHighlighted;
                            }
                            else
                            {
                                colorRangeBuilding = points2 == 0 ? buildingPreviewSettings.colorRangeBuildingNeutral : points2 > 0 ? buildingPreviewSettings.colorRangeBuildingPositive : buildingPreviewSettings.colorRangeBuildingNegative;
                            }

                            hexCell.Highlight(true, colorRangeBuilding);

                            // a keep in the keep range is highlighted, its points are added once for the whole keep later
                            if (hexCell.BuildingType == BuildingType.Keep && Configurations._configs.buildings.KeepBuildingRange > 0)
                            {
                                // The keep's points are skipped here and added once for the whole
                                // keep in UpdateBigBuildingPreviewPoints.
                                foundKeep = true;
                            }
                            else
                            {
                                // Stored so the cell's label shows what it adds.
                                buildingPoints = points2;
                                points += points2;
                            }
                        }
                        else
                        {
                            hexCell.pointsLabel?.HidePooledObject();
                            hexCell.Highlight(true, buildingPreviewSettings.colorRangeBuildingNeutral);
                        }
                    }
                    else if (hexCell.MergedBuildingType != MergedBuildingType.None)
                    {
                        var mergedBuildingType = hexCell.MergedBuildingType;
                        // Merged buildings are colored per cell here, but their points are left to
                        // UpdateBigBuildingPreviewPoints so each one counts once.
                        var points2 = currentBuilding.GetInfluencePointsForMergedBuilding(currentLegendaryType, mergedBuildingType);

                        if (points2 != 0)
                        {
                            // Set only for non-zero points, so the grouping pass runs only when a
                            // big building actually scores.
                            foundMergedBuilding = true;
                            hexCell.Highlight(true, points2 == 0 ? buildingPreviewSettings.colorRangeMergedBuildingNeutral : points2 > 0 ? buildingPreviewSettings.colorRangeMergedBuildingPositive : buildingPreviewSettings.colorRangeMergedBuildingNegative);
                        }
                        else
                        {
                            hexCell.pointsLabel?.HidePooledObject();
                            hexCell.Highlight(true, buildingPreviewSettings.colorRangeMergedBuildingNeutral);
                        }
                    }
                    else
                    {
                        // Records whether the blocker got the highlight color, so a feature on the
                        // same cell does not downgrade it.
                        bool highlightBlocker = false;

                        // An empty cell may carry both a blocker and a feature, and each is scored
                        // through the map feature table.
                        if(hexCell.BlockerType != HexCellFeature.None)
                        {
                            blockerPoints = currentBuilding.GetInfluencePointsForMapFeature(currentLegendaryType, hexCell.BlockerType);

                            if (blockerPoints != 0)
                            {
                                // Blocker and feature points add up. A blocker of +1 and a feature
                                // of -2 give -1 for the cell.
                                points += blockerPoints;
                                Color colorRangeMap;

                                // The highlight color applies only to positive points that are
                                // flagged for highlighting.
                                if (blockerPoints > 0 && currentBuilding.HasHighlightInfluencePointsForMapFeature(currentLegendaryType, hexCell.BlockerType))
                                {
                                    colorRangeMap = buildingPreviewSettings.colorRangeMapPositiveHighlight;
                                    highlightBlocker = true;
                                }
                                else
                                {
                                    colorRangeMap = blockerPoints == 0 ? buildingPreviewSettings.colorRangeMapNeutral : blockerPoints > 0 ? buildingPreviewSettings.colorRangeMapPositive : buildingPreviewSettings.colorRangeMapNegative;
                                }

                                hexCell.Highlight(true, colorRangeMap);
                            }
                            else
                            {
                                hexCell.pointsLabel?.HidePooledObject();
                                hexCell.Highlight(true, buildingPreviewSettings.colorRangeMapNeutral);
                            }
                        }
                       
                        // The feature is checked whether or not a blocker was scored.
                        if (hexCell.CurrentFeatureType != HexCellFeature.None)
                        {
                            var mapPoints2 = currentBuilding.GetInfluencePointsForMapFeature(currentLegendaryType, hexCell.CurrentFeatureType);

                            if (mapPoints2 != 0)
                            {
                                // Added on top of any blocker points from above.
                                points += mapPoints2;
                                Color colorRangeMap;

                                // A highlighted blocker keeps the highlight color even when the
                                // feature alone would not earn it.
                                if (highlightBlocker || mapPoints2 > 0 && currentBuilding.HasHighlightInfluencePointsForMapFeature(currentLegendaryType, hexCell.CurrentFeatureType))
                                {
                                    colorRangeMap = buildingPreviewSettings.colorRangeMapPositiveHighlight;
                                }
                                else
                                {
                                    colorRangeMap = mapPoints2 == 0 ? buildingPreviewSettings.colorRangeMapNeutral : mapPoints2 > 0 ? buildingPreviewSettings.colorRangeMapPositive : buildingPreviewSettings.colorRangeMapNegative;
                                }

                                hexCell.Highlight(true, colorRangeMap);
                                mapPoints = mapPoints2;
                            }
                            else if (blockerPoints == 0)
                            {
                                // only change to neutral if not changed by blockerPoints
                                hexCell.pointsLabel?.HidePooledObject();
                                hexCell.Highlight(true, buildingPreviewSettings.colorRangeMapNeutral);
                            }
                        }
                        else if (hexCell.CurrentFeatureType == HexCellFeature.None && hexCell.BlockerType == HexCellFeature.None)
                        {
                            // Cells with neither a blocker nor a feature get the plain range color
                            // and no points.
                            hexCell.pointsLabel?.HidePooledObject();
                            hexCell.Highlight(true, buildingPreviewSettings.colorRange);
                        }
                    }

                    // Show points for all cells in the range, no exceptions
                    Game.currentGame.gameMenu.inWorldUiPoolingSystem.GetPooledPointsLabel(hexCell).SetPoints(buildingPoints, hexCell.BuildingType, mapPoints, hexCell.CurrentFeatureType, blockerPoints, hexCell.BlockerType);
                }
            }

            // Big buildings found in range add their points once each, on top of the per-cell
            // total.
            if (foundMergedBuilding || foundKeep)
            {
                points += UpdateBigBuildingPreviewPoints(currentBuilding, currentLegendaryType, buildingPreviewSettings, hexGrid);
            }

            // Base points plus biome, building and map feature points, plus any big building
            // points.
            return points;
        }

        //only set points visually (without points label)
        private int UpdateBigBuildingPreviewPoints(Building currentBuilding, LegendaryBuildingType currentLegendaryType, BuildingPreviewSettings buildingPreviewSettings, HexGrid hexGrid)
        {
            // Groups the range cells of merged buildings and keeps by built object, then adds each
            // one's points once and places its label.
            int points = 0;
            // Uses the building's unadjusted range, without the keep minimum applied in
            // UpdateRange.
            List<HexCoordinates> buildableArea = this.hexCell.GetCellCoordsInRange(currentBuilding.GetRange(currentLegendaryType));
            List<BigBuildingPreviewData> bigBuildingPreviewDatas = new List<BigBuildingPreviewData>();

            // Each cell of the same big building adds to that building's group.
            foreach (var bairCoord in buildableArea)
            {
                var hexCell = hexGrid.GetCell(bairCoord);

                // The target cell is left out, and so are cells that belong to neither a merged
                // building nor a keep.
                if (hexCell != null  && !hexCell.IsGhostCell && hexCell != this.hexCell && (hexCell.MergedBuildingType != MergedBuildingType.None || hexCell.BuildingType == BuildingType.Keep))
                {
                    // builtObjectId is the grouping key, so several cells of one big building fold
                    // into a single entry.
                    int index = bigBuildingPreviewDatas.FindIndex(x => x.buildingId == hexCell.builtObjectId);
                    if (index < 0)
                    {
                        // The first cell found opens a group with a count of one and its own
                        // position as the running sum.
                        BigBuildingPreviewData newBigPreviewBuildingData = new BigBuildingPreviewData(hexCell.builtObjectId, hexCell, hexCell.Position, 1, hexCell, float.MaxValue);
                        bigBuildingPreviewDatas.Add(newBigPreviewBuildingData);
                    }
                    else
                    {
                        var cachedData = bigBuildingPreviewDatas[index];
                        // The running sum and count are used later to average the label position.
                        cachedData.cellAggregatedPosition += hexCell.Position;
                        cachedData.cellCount++;

                        // World distance to the target cell picks the cell nearest the preview as
                        // the label's anchor.
                        float distance = Vector3.Distance(this.hexCell.WorldPosition, hexCell.WorldPosition);

                        if (distance < cachedData.smallestDistance)
                        {
                            cachedData.nearestCell = hexCell;
                            cachedData.smallestDistance = distance;
                        }

                        bigBuildingPreviewDatas[index] = cachedData;
                    }
                }
            }
            
            // Nothing to score when no big building cell lies within the unadjusted range.
            if (bigBuildingPreviewDatas.Count > 0)
            {            
                // Only big buildings owned by the local player are matched, so groups for anyone
                // else's buildings add no points.
                List<BuiltMergedBuilding> builtMergedBuildingsOwnedByPlayer = Game.currentGame.localPlayer.GetBuiltMergedBuildings();
                List<BuiltBuilding> builtKeepBuildingsOwnedByPlayer = Game.currentGame.localPlayer.GetBuiltBuildings().GetAllByType(BuildingType.Keep);

                for (int i = 0; i < bigBuildingPreviewDatas.Count; i++)
                {
                    // Merged buildings are tried first; a group with no match is then checked
                    // against the player's keeps.
                    int builtMergedBuildingIndex = builtMergedBuildingsOwnedByPlayer.FindIndex(x => x.mergedBuildingId.Equals(bigBuildingPreviewDatas[i].buildingId));

                    if (builtMergedBuildingIndex > -1) // It's merged building
                    {
                        var builtMergedBuilding = builtMergedBuildingsOwnedByPlayer[builtMergedBuildingIndex];

                        // A merged building of type None adds no points.
                        if (builtMergedBuilding.buildingType != MergedBuildingType.None)
                        {
                            // Counted once per merged building, however many of its cells lie in
                            // range.
                            var points2 = currentBuilding.GetInfluencePointsForMergedBuilding(currentLegendaryType, builtMergedBuilding.buildingType);

                            if (points2 != 0)
                            {
                                points += points2;
                                // The building's center cell supplies the neighbors that
                                // CenteredOuterCells averages over.
                                HexCell centerOffsetHexCell = hexGrid.GetCell(builtMergedBuilding.centerCoordinates);

                                // set merged building range points to pooled object
                                PointsLabel newMergedRangeBuildingPool = Game.currentGame.gameMenu.inWorldUiPoolingSystem.GetPooledPointsLabel(bigBuildingPreviewDatas[i].nearestCell);
                                // The label sits on the nearest range cell unless a custom
                                // position is set below.
                                newMergedRangeBuildingPool.SetMergedBuildingRangePoints(points2, builtMergedBuilding.buildingType);

                                // The position mode comes from the preview settings, and only the
                                // two listed modes move the label.
                                if (buildingPreviewSettings.mergedBuildingPointsPosition == MergedBuildingPointsPosition.AveragedRangeCells)
                                {
                                    // Averages the in-range cell positions. Three cells at x = 0,
                                    // 1 and 2 place the label at x = 1.
                                    Vector3 customPosition = bigBuildingPreviewDatas[i].cellAggregatedPosition / bigBuildingPreviewDatas[i].cellCount;
                                    newMergedRangeBuildingPool.SetCustomPosition(customPosition);
                                }
                                else if (buildingPreviewSettings.mergedBuildingPointsPosition == MergedBuildingPointsPosition.CenteredOuterCells)
                                {
                                    MergedBuilding builtMergedBuildingConfig = Configurations._configs.mergedBuildings.GetMergedBuildingByType(builtMergedBuilding.buildingType);
                                    // The formation, rotated by the building's stored rotation,
                                    // tells which outer cells are real parts of it.
                                    MergedBuildingFormation mergedBuildingFormation = builtMergedBuildingConfig.GetRotatedFormation(builtMergedBuilding.directionRotation, false);
                                    // Starts at one because the center cell's position is already
                                    // in the sum.
                                    int cellCount = 1;

                                    Vector3 centerPosition = hexGrid.GetCell(builtMergedBuilding.centerCoordinates).Position;

                                    // Casting each direction to int indexes outerElements, so the
                                    // formation's element order must match the HexDirection order.
                                    foreach (HexDirection dir in Enum.GetValues(typeof(HexDirection)))
                                    {
                                        // Only elements that the config accepts as valid add their
                                        // neighbor cell to the average.
                                        if (mergedBuildingFormation.outerElements[((int)dir)].IsValidElement(Configurations._configs.mergedBuildings.ValidBlockersForMBFormations))
                                        {
                                            HexCell directionNeighbor = centerOffsetHexCell.GetNeighbor(dir);
                                            centerPosition += directionNeighbor.Position;
                                            cellCount++;
                                        }
                                    }
                                    // A center plus three valid outer cells gives the mean of four
                                    // positions.
                                    Vector3 customPosition = centerPosition / cellCount;
                                    newMergedRangeBuildingPool.SetCustomPosition(customPosition);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Groups that match no merged building are checked against the player's
                        // keeps by building id.
                        int keepBuildingIndex = builtKeepBuildingsOwnedByPlayer.FindIndex(x => x.buildingId.Equals(bigBuildingPreviewDatas[i].buildingId));

                        if (keepBuildingIndex > -1) // It's keep
                        {
                            var builtKeepBuilding = builtKeepBuildingsOwnedByPlayer[keepBuildingIndex];
                            // Counted once for the whole keep, which is why UpdateRange skipped
                            // keep cells.
                            var points2 = currentBuilding.GetInfluencePointsForBuilding(currentLegendaryType, BuildingType.Keep);

                            if (points2 != 0)
                            {
                                points += points2;

                                // set keep range points to pooled object              
                                PointsLabel newKeepRangeBuildingPool = Game.currentGame.gameMenu.inWorldUiPoolingSystem.GetPooledPointsLabel(bigBuildingPreviewDatas[i].nearestCell);
                                // Labeled as building range points of type Keep, not as merged
                                // building points.
                                newKeepRangeBuildingPool.SetBuildingRangePoints(points2, BuildingType.Keep);
                                
                                if (buildingPreviewSettings.mergedBuildingPointsPosition == MergedBuildingPointsPosition.AveragedRangeCells)
                                {
                                    Vector3 customPosition = bigBuildingPreviewDatas[i].cellAggregatedPosition / bigBuildingPreviewDatas[i].cellCount;
                                    newKeepRangeBuildingPool.SetCustomPosition(customPosition);
                                }
                                else if (buildingPreviewSettings.mergedBuildingPointsPosition == MergedBuildingPointsPosition.CenteredOuterCells)
                                {
                                    // In the centered mode the label goes to the keep's own cell.
                                    Vector3 customPosition = hexGrid.GetCell(builtKeepBuilding.coordinates).Position;
                                    newKeepRangeBuildingPool.SetCustomPosition(customPosition);
                                }
                            }
                        }
                    }
                }
            }

            // Only the big building part; UpdateRange adds it to its running total.
            return points;
        }

        /// <summary>
        /// Collects the range cells of a big building to find the cell where its points will be shown
        /// </summary>
        private class BigBuildingPreviewData
        {          
            /// <summary>
            /// Built object id that identifies the group; cells with the same id belong together.
            /// </summary>
            public string buildingId = "";
            /// <summary>
            /// First cell found for the group.
            /// </summary>
            public HexCell builtCell;
            /// <summary>
            /// Sum of the cell positions; divided by cellCount to place the label.
            /// </summary>
            public Vector3 cellAggregatedPosition = Vector3.zero;
            public int cellCount = 0;
            /// <summary>
            /// Distance from the target cell to nearestCell; a new cell replaces nearestCell only
            /// when it is closer.
            /// </summary>
            public float smallestDistance = float.MaxValue;
            public HexCell nearestCell;

            /// <summary>
            /// Takes the opening values for a new group, which its first cell supplies.
            /// </summary>
            public BigBuildingPreviewData(string buildingId, HexCell builtCell, Vector3 cellAggregatedPosition, int cellCount, HexCell nearestCell, float smallestDistance)
            {
                this.buildingId = buildingId;
                this.builtCell = builtCell;
                this.cellAggregatedPosition = cellAggregatedPosition;
                this.cellCount = cellCount;
                this.nearestCell = nearestCell;
                this.smallestDistance = smallestDistance;
            }
        }
    }
}
