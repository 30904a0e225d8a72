/*
 * Runs the hex map editor's on-screen controls and mouse painting. Initialize builds the biome and
 * feature toggles from the loaded configuration, hands the grid and any loaded map data to
 * HexMapEditor, and wires the generate, load and save panels to the methods below. Each frame
 * after that, the mouse ray picks a cell, the cells under the brush are highlighted, and while the
 * left button is held the cells swept by the brush are edited with the selected mode, elevation,
 * biome and feature. Button state arrives through PlayerInput events, and releasing the button
 * clears all drag state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Saving;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Map.Editor
{
    public class HexMapEditorUi : MonoBehaviour
    {
        /// <summary>
        /// Localization keys for the yes/no prompt shown when the generate or load panel opens
        /// while the map has unsaved changes.
        /// </summary>
        [SerializeField] string newDialogHeadingLoca = "ui_new";
        [SerializeField] string newDialogTextLoca = "ui_save_before";

        [SerializeField] HexMapEditor hexMapEditor;
        [SerializeField] HexGrid hexGrid;

        [Header("UI")]
        [SerializeField] TMPLocalization mapName;
        [SerializeField] RectTransform featurePanelContent;
        [SerializeField] RectTransform biomePanelContent;
        [SerializeField] ToggleGroup biomeToggleContainer;
        [SerializeField] ToggleGroup featureToggleContainer;
        
        [SerializeField] ToggleButton toggleButtonPrefab;
        [SerializeField] GenerateMapPanel generateMapPanel;
        [SerializeField] LoadMapPanel loadMapPanel;
        [SerializeField] SaveMapPanel saveMapPanel;
        [SerializeField] DialogPanel dialogPanel;

        [Header("Layout")]
        [SerializeField, Tooltip("Will be rebuild in this exact order!")] 
        List<RectTransform> forcedRebuildTransforms = new List<RectTransform>();

        /// <summary>
        /// Whole-number elevation from the elevation slider. It is passed to every EditCell call.
        /// </summary>
        private int activeElevation;

        private HexCellBiome currentSelectedBiome;
        private HexCellFeature currentSelectedFeature;
        /// <summary>
        /// Radius handed to GetCellCoordsInRange. It is the slider value truncated toward zero.
        /// </summary>
        private int brushSize;

        private  MapEditorMode currentMode;

        /// <summary>
        /// Set and cleared by the PlayerInput mouse events rather than by polling, so a press is
        /// only seen through those events.
        /// </summary>
        private bool isLMBDown;
        private bool isDrag;
        private bool isEditingDraggedCells;
        /// <summary>
        /// Direction in which the newest dragged cell lies from the one before it. It keeps its
        /// last value when the mouse jumps to a cell that is not adjacent, and it is null outside a
        /// drag.
        /// </summary>
        private HexDirection? dragDirection;
        /// <summary>
        /// Last cell processed while the button was held. ValidateDrag compares against it so that
        /// work runs only when the pointer enters a new cell.
        /// </summary>
        private HexCell previousCell;

        private Camera camera;
        /// <summary>
        /// Stays false until Initialize(HexGrid) runs, so Update does nothing before the camera and
        /// grid are set.
        /// </summary>
        private bool handleInput;

        private int layerMask = 1 << 10;

        /// <summary>
        /// draggedCells is the distinct union of brush ranges swept during the current drag.
        /// editedDraggedCells holds the ones already edited, so each cell is changed at most once
        /// per drag.
        /// </summary>
        private List<HexCoordinates> draggedCells = new List<HexCoordinates>();
        private List<HexCoordinates> editedDraggedCells = new List<HexCoordinates>();
        /// <summary>
        /// Name of the map being edited, without folder or save suffix. It is null for a freshly
        /// generated map that has not been saved yet.
        /// </summary>
        private string currentMapFileName;
        /// <summary>
        /// Range highlighted on the previous frame, kept so cells that leave the brush can be
        /// un-highlighted.
        /// </summary>
        private List<HexCoordinates> previousRangeCells = new List<HexCoordinates>();

        /// <summary>
        /// The mouse events are static, so the handlers are removed in OnDestroy to stop the events
        /// from calling into a destroyed component.
        /// </summary>
        private void Awake()
        {
            PlayerInput.onLeftMouseButtonDown += LeftMouseButtonDown;
            PlayerInput.onLeftMouseButtonUp += LeftMouseButtonUp;
        }

        private void OnDestroy()
        {
            PlayerInput.onLeftMouseButtonDown -= LeftMouseButtonDown;
            PlayerInput.onLeftMouseButtonUp -= LeftMouseButtonUp;
        }

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if(handleInput)
                HandleInput();
        }

        /// <summary>
        /// Finds the grid by the object name "Hex Grid" when none is assigned in the inspector. Any
        /// exception thrown here or in the overload is caught and ignored.
        /// </summary>
        public void Initialize()
        {
            try
            {
                if(hexGrid == null)
                    hexGrid = GameObject.Find("Hex Grid").GetComponent<HexGrid>();

                Initialize(hexGrid);
            }
            catch(Exception)
            {

            }
        }

        public void Initialize(HexGrid hexGrid)
        {
            // Input handling is switched on before the configuration check, so the cursor
            // highlight works even when the toggles and panels are not built.
            this.handleInput = true;
            this.camera = Camera.main;

            this.hexGrid = hexGrid;
            this.hexMapEditor = this.hexGrid.hexMapEditor;

            Settings.CurrentSettings.ApplyAllCurrentSettings(null);
                
            if (Configurations._configs != null)
            {
                CreateFeatureUi();
                CreateBiomesUi();

                // mapData is null when no game data was loaded, and the editor receives it as
                // null.
                hexMapEditor.Initialize(this.hexGrid, GameData.loadedData?.mapData);

                layerMask = LayerMask.GetMask(new[] { LayerSettings.terrainLayerName, LayerSettings.waterLayerName });

                // The same OnOpenGenerateOrLoad callback is given to both panels, so opening
                // either one triggers the unsaved-changes prompt.
                generateMapPanel.Initialize(dialogPanel, GenerateNewMap, OnOpenGenerateOrLoad);
                loadMapPanel.Initialize(dialogPanel, LoadMap, OnOpenGenerateOrLoad);
                saveMapPanel.Initialize(dialogPanel, SaveMap);

                // The rebuild waits until the end of the frame, so the toggle buttons created just
                // above are already in the hierarchy when the layouts are forced.
                StartCoroutine(RebuildLayoutAtEndOfFrame());
            }
        }

        /// <summary>
        /// Clears currentMapFileName so that the first save of the new map is not treated as saving
        /// under a new name.
        /// </summary>
        private void GenerateNewMap(MapData mapData, Action onGenerated = null)
        {
            mapName.SetLoca("new...");
            saveMapPanel.SetNameInputField("");
            currentMapFileName = null;

            hexMapEditor.GenerateNewMap(mapData, onGenerated);
        }

        private void LoadMap(string fileName, Action<bool> onLoaded = null)
        {
            // Strips the folder and every occurrence of the save suffix to get the display name.
            // The name is shown before HexMapEditor reports whether loading succeeded.
            string name = FileAccess.PathToFilename(fileName).Replace(MapData.saveAppendix, "");
            
            mapName.SetLoca(name);
            saveMapPanel.SetNameInputField(name);
            currentMapFileName = name;
            hexMapEditor.LoadMap(fileName, onLoaded);
        }

        /// <summary>
        /// copySaveData is true only when a map name is already known and the new name differs. For
        /// example, a map loaded as "alpha" and saved as "beta" gives true, saving it as "alpha"
        /// gives false, and a new map whose name is still null gives false.
        /// </summary>
        private void SaveMap(string fileName, Action<bool> onSaved = null)
        {
            string name = FileAccess.PathToFilename(fileName).Replace(MapData.saveAppendix, "");

            mapName.SetLoca(name);
            saveMapPanel.SetNameInputField(name);

            bool copySaveData = false;
            if (currentMapFileName != null)
            {
                copySaveData = !currentMapFileName.Equals(name);
            }
            currentMapFileName = name;

            hexMapEditor.SaveMap(fileName, onSaved, copySaveData);
        }

        /// <summary>
        /// Runs when the generate or load panel opens. With unsaved changes, answering yes opens
        /// the save panel on top of it, and answering no carries on without saving.
        /// </summary>
        private void OnOpenGenerateOrLoad()
        {
            if (hexMapEditor.HasChanges)
            {
                dialogPanel.ShowDialog(DialogType.YesNo, newDialogHeadingLoca, newDialogTextLoca, (option, inputValue) =>
                {
                    if(option == DialogOption.Positive)
                    {
                        saveMapPanel.ActivateContent(true, null, true);
                    }
                });
            }
        }

        /// <summary>
        /// Order matters: the highlight follows the cursor every frame, ValidateDrag records the
        /// newly swept cells, and only then are they edited. Nothing happens while the pointer is
        /// over UI or off the grid.
        /// </summary>
        void HandleInput()
        {
                HexCell currentCell = GetCell();

                if(currentCell != null)
                {
                    UpdateRange(currentCell);

                    ValidateDrag(currentCell);

                    if(isDrag)
                        EditCells(currentCell);
                }
        }

        private void LeftMouseButtonDown()
        {
            isLMBDown = true;
        }

        /// <summary>
        /// Releasing the button ends the drag and empties both cell lists, so the next press starts
        /// with a fresh set of cells to edit.
        /// </summary>
        private void LeftMouseButtonUp()
        {
            isLMBDown = false;
            DeactivateDrag();
        }

        /// <summary>
        /// The ray hits colliders on any layer at unlimited distance. It returns null when the
        /// pointer is over a UI element, so clicks on panels never paint cells.
        /// </summary>
        HexCell GetCell()
        {
            RaycastHit hit;
            if(hexGrid != null && Physics.Raycast(camera.ScreenPointToRay(UnityEngine.Input.mousePosition), out hit, Mathf.Infinity))
            {
                if(!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                    return hexGrid.GetCell(hit.point);
            }

            return null;
        }

        /// <summary>
        /// Sets isDrag on every frame the button is held. The brush range is added and deduplicated
        /// only when the pointer enters a different cell, so holding still adds nothing new.
        /// </summary>
        void ValidateDrag(HexCell currentCell)
        {
            if (isLMBDown)
            {
                isDrag = true;

                if(previousCell != currentCell)
                {
                    draggedCells.AddRange(currentCell.GetCellCoordsInRange(brushSize));
                    draggedCells = draggedCells.Distinct().ToList();

                    if(previousCell != null)
                    {
                        // Checks every direction to find the one in which currentCell is a
                        // neighbour of previousCell. If the two cells are not adjacent,
                        // dragDirection keeps its earlier value.
                        foreach (HexDirection direction in Enum.GetValues(typeof(HexDirection)))
                        {
                            if (previousCell.GetNeighbor(direction) == currentCell)
                            {
                                dragDirection = direction;
                            }
                        }
                    }

                    previousCell = currentCell;
                }
            }
        }

        void DeactivateDrag()
        {
            isDrag = false;
            dragDirection = null;
            previousCell = null;
            draggedCells.Clear();
            editedDraggedCells.Clear();
        }

        /// <summary>
        /// The first button is created with a null feature. Features of type Other get no button,
        /// and each listed feature is looked up again by its type before its button is set up.
        /// </summary>
        public void CreateFeatureUi()
        {
            CreateToggleButton(toggleButtonPrefab, featurePanelContent, featureToggleContainer).SetFeature(null, OnFeatureToggleChanged);

            List<MapFeature> allBiomeFeatures = Configurations._configs.mapFeatures.GetAllMapFeatures();

            for (int i = 0; i < allBiomeFeatures.Count; i++)
            {
                if (allBiomeFeatures[i].FeatureType != HexCellFeature.Other)
                {
                    MapFeature feature = Configurations._configs.mapFeatures.GetMapFeatureByType(allBiomeFeatures[i].FeatureType);

                    CreateToggleButton(toggleButtonPrefab, featurePanelContent, featureToggleContainer).SetFeature(feature, OnFeatureToggleChanged);
                }
            }
        }

        public void CreateBiomesUi()
        {
            List<MapBiome> allBiomes = Configurations._configs.mapBiomes.GetAllBiomes();

            for (int i = 0; i < allBiomes.Count; i++)
            {
                // The water biomes Ocean and LAKE are left out here and are chosen through
                // OnWaterTypeChanged instead. None and OutOfBounds get no button either.
                if(allBiomes[i].BiomeType != HexCellBiome.None && allBiomes[i].BiomeType != HexCellBiome.OutOfBounds && allBiomes[i].BiomeType != HexCellBiome.Ocean && allBiomes[i].BiomeType != HexCellBiome.LAKE)
                {
                    CreateToggleButton(toggleButtonPrefab, biomePanelContent, biomeToggleContainer).SetBiome(allBiomes[i], OnBiomeToggleChanged);
                }
            }
        }

        private ToggleButton CreateToggleButton(ToggleButton prefab, RectTransform container, ToggleGroup toggleGroup)
        {
            ToggleButton newButton = Instantiate(prefab, container);
            newButton.SetToggleGroup(toggleGroup);

            return newButton;
        }

        /// <summary>
        /// The UI passes the mode as an int. Choosing the mode that is already active switches back
        /// to NONE, so the same button toggles the mode on and off.
        /// </summary>
        public void SetMode(int mode)
        {
            MapEditorMode newMode = (MapEditorMode)mode;

            if (newMode == currentMode)
                currentMode = MapEditorMode.NONE;
            else
                currentMode = newMode;

            StartCoroutine(RebuildLayoutAtEndOfFrame());
        }

        public void SetBrushSize(float size)
        {
            brushSize = (int)size;
        }

        public void SetElevation(float elevation)
        {
            activeElevation = (int)elevation;
        }

        /// <summary>
        /// Deselecting a toggle resets the choice to None. Whichever toggle event arrives last
        /// decides the biome that is painted.
        /// </summary>
        public void OnBiomeToggleChanged(HexCellBiome biome, bool isSelcted)
        {
            if (isSelcted)
                currentSelectedBiome = biome;
            else
                currentSelectedBiome = HexCellBiome.None;
        }

        public void OnFeatureToggleChanged(HexCellFeature feature, bool isSelcted)
        {
            if (isSelcted)
                currentSelectedFeature = feature;
            else
                currentSelectedFeature = HexCellFeature.None;
        }

        // quick fix since lake does not have biome type setting
        public void OnWaterTypeChanged(bool lake)
        {
            // Ocean and LAKE have no biome toggle, so this water switch is the only control shown
            // that selects them.
            if (lake)
                currentSelectedBiome = HexCellBiome.LAKE;
            else
                currentSelectedBiome = HexCellBiome.Ocean;
        }

        /// <summary>
        /// During a drag, only coordinates that have not been edited yet are processed. For
        /// example, with brush size 0 and a drag from cell A to cell B, the first frame edits A,
        /// and the next frame finds {A,B} in the list and edits only B.
        /// </summary>
        void EditCells(HexCell center)
        {
            if (isDrag && !isEditingDraggedCells)
            {
                // The flag is set for the length of the loop and cleared afterwards.
                isEditingDraggedCells = true;

                List<HexCoordinates> dragCoords = draggedCells.Except(editedDraggedCells).ToList();

                foreach (var coord in dragCoords)
                {
                    HexCell cell = hexGrid.GetCell(coord);
                    EditCell(cell);

                    editedDraggedCells.Add(coord);
                }

                isEditingDraggedCells = false;
            }
            else
            {
                List<HexCoordinates> cellCoords = center.GetCellCoordsInRange(brushSize);

                foreach (var coord in cellCoords)
                {
                    HexCell cell = hexGrid.GetCell(coord);

                    EditCell(cell);
                }
            }
        }

        /// <summary>
        /// Null cells are skipped, so EditCell is never called with a null cell.
        /// </summary>
        void EditCell(HexCell cell)
        {
            if (cell != null)
            {
                hexMapEditor.EditCell(cell, currentMode, dragDirection, activeElevation, currentSelectedBiome, currentSelectedFeature);
            }
        }

        /// <summary>
        /// New cells are highlighted first, and only old cells outside the new range are
        /// un-highlighted afterwards. Cells in both ranges therefore stay lit without being turned
        /// off in between.
        /// </summary>
        private void UpdateRange(HexCell hexCell)
        {
            List<HexCoordinates> rangeCoords = hexCell.GetCellCoordsInRange(brushSize);
            
            foreach (var coord in rangeCoords)
            {
                HexCell cell = hexGrid.GetCell(coord);
            
                if(cell != null)
                {
                    cell.Highlight(true, new Color(1, 1, 1, 1), true);
                }
            }

            foreach (var coord in previousRangeCells)
            {
                HexCell cell = hexGrid.GetCell(coord);
                
                if(cell != null && !rangeCoords.Contains(coord))
                {
                    cell.Highlight(false, new Color(1, 1, 1, 0), true);
                }
            }

            // A copy is stored, so later changes to the list returned by GetCellCoordsInRange do
            // not affect the next comparison.
            previousRangeCells = new List<HexCoordinates>(rangeCoords);
        }

        private IEnumerator RebuildLayoutAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();

            RebuildLayout();
        }

        /// <summary>
        /// The transforms are rebuilt in list order, as the tooltip on the field requires.
        /// </summary>
        public void RebuildLayout()
        {
            Helper.ForceRebuildLayouts(forcedRebuildTransforms);
        }
    }
}
