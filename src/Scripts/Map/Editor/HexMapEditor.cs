/*
 * Queues hex-map edits and applies them one at a time. Each edit changes a cell's elevation,
 * biome, feature, blocker, river, water or ghost state, then rebuilds visuals through coroutine
 * chains that wait a physics step or a delay between stages. EditCell and the static helpers build
 * the same action struct. ExecuteAction routes the queue head to a Set method with
 * TryExecuteNextAction as its finished callback, so the next action waits for completion. Most
 * edits end by copying the changed cells into the map data's modified list, while SaveMap and
 * LoadMap handle whole maps. Initialize must run before any static helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;


namespace TerraScape.Map.Editor
{
    /// <summary>
    /// A MonoBehaviour so it can start the coroutines that stage each edit. Initialize registers
    /// the instance as the target of every static helper, and all edits share its grid, map data
    /// and action queue. Only the instance last passed through Initialize receives static edits.
    /// </summary>
    public class HexMapEditor : MonoBehaviour
    {
        /// <summary>
        /// Set by Initialize and read by GetCurrentMapData, SaveMap's success callback and every
        /// ...Static helper. It stays null until Initialize runs, so calling those helpers earlier
        /// throws a NullReferenceException.
        /// </summary>
        private static HexMapEditor _hexMapEditor;
        
        /// <summary>
        /// Map data being edited. Initialize, GenerateNewMap and LoadMap replace it, and a
        /// successful SaveMap swaps in the saved copy. SaveModifiedCellDatas upserts edited cells
        /// into its modifiedCellDatas list.
        /// </summary>
        [SerializeField] private MapData mapData = null;
        /// <summary>
        /// Grid that owns the cells and does the spawning, removal and repainting. Only Initialize
        /// assigns it, so every edit needs Initialize to have run first.
        /// </summary>
        HexGrid hexGrid = null;

        /// <summary>
        /// When true, SaveMap writes a full snapshot of every grid cell into allCellDatas and
        /// clears the modified list in the saved copy. When false, the saved copy is written as it
        /// was copied from mapData.
        /// </summary>
        [SerializeField] private bool saveAllCellsOnMapSave = true;
        
        /// <summary>
        /// One queued edit. The mode picks the handler in ExecuteAction, and only that handler
        /// reads the other fields, so most of them stay at their defaults. For example, a Ghost
        /// action needs only mode and cell.
        /// </summary>
        [Serializable]
        public struct HexMapEditorAction
        {
            /// <summary>
            /// Selects the Set method in ExecuteAction. An action whose cell is null is skipped
            /// whatever its mode.
            /// </summary>
            public MapEditorMode mode;
            public HexCell cell;
            public int elevation;
            public HexCellFeature feature;
            public HexCellBiome biome;
            /// <summary>
            /// Nullable drag direction. RiverPlacement completes unchanged when it is null. The
            /// blocker modes use it only to build a mountain ridge toward the neighbor behind the
            /// drag.
            /// </summary>
            public HexDirection? direction;
            /// <summary>
            /// Its meaning depends on the mode: adjustBiome for Elevation, keepFeatureOrBlocker for
            /// CurrentBiomeChange. Ghost and UnGhost actions also set it, but ExecuteAction decides
            /// by mode alone.
            /// </summary>
            public bool boolParam;
            public int intParam;
            /// <summary>
            /// Delay in seconds for CurrentBiomeChange and CurrentFeatureOrBlockerAndBiome. A value
            /// of 0 means the visual stages wait only for the next fixed update.
            /// </summary>
            public float floatParam;
            /// <summary>
            /// Run by TryExecuteNextAction when this action finishes, just before it leaves the
            /// queue and the next one starts.
            /// </summary>
            public Action callback;
            /// <summary>
            /// Result for CurrentBiomeChange and CurrentFeatureOrBlocker. It receives true once the
            /// change is applied and saved, and false from SetCurrentBiome when the cell already
            /// had that biome. Several rejected cases never call it.
            /// </summary>
            public Action<bool> additionalCallbackBool;
            /// <summary>
            /// Result for CurrentFeatureOrBlockerAndBiome. The first argument says whether a
            /// feature or blocker was placed or removed; the second says whether the current biome
            /// changed.
            /// </summary>
            public Action<bool, bool> additionalCallbackBoolBool;
        }
        
        /// <summary>
        /// Pending actions in order, and the element at index 0 is the one running now. It stays
        /// there until its handler calls TryExecuteNextAction. That is why QueueHexMapEditorAction
        /// starts execution only when the list grows from empty to one element.
        /// </summary>
        [SerializeField]
        public List<HexMapEditorAction> actionQueue = new List<HexMapEditorAction>();
        
        /// <summary>
        /// Unsaved-change flag. EditCell and GenerateNewMap set it, and a successful LoadMap or
        /// SaveMap clears it. Edits queued through the static helpers leave it as it is.
        /// </summary>
        private bool hasChanges = false;
        public bool HasChanges => hasChanges;
        
        /// <summary>
        /// Must run before any edit. It registers this instance for the static helpers and supplies
        /// the grid and map data that every Set method uses. Calling it on another instance
        /// redirects all static edits there.
        /// </summary>
        public void Initialize(HexGrid hexGrid, MapData mapData)
        {
            _hexMapEditor = this;
            this.hexGrid = hexGrid;
            this.mapData = mapData;
        }

        /// <summary>
        /// Convenience overload that packs loose parameters into an action. It leaves both
        /// additional result callbacks null, so result-reporting modes queued this way report no
        /// success value.
        /// </summary>
        public void QueueHexMapEditorAction(
            MapEditorMode mode, 
            HexCell cell, 
            int elevation, 
            HexCellFeature feature, 
            HexCellBiome biome, 
            HexDirection? direction, 
            bool boolParam, 
            int intParam,
            float floatParam,
            Action callback)
        {
            HexMapEditorAction newAction = new HexMapEditorAction
            {
                mode = mode,
                cell = cell,
                elevation = elevation,
                feature = feature,
                biome = biome,
                direction = direction,
                boolParam = boolParam,
                intParam = intParam,
                floatParam = floatParam,
                callback = callback
            };
            QueueHexMapEditorAction(newAction);
        }

        /// <summary>
        /// Appends to the queue and starts the action at once only if the queue was empty;
        /// otherwise the action waits for the running one to complete. Example: with one action
        /// running, adding two more makes the count 3, and nothing new starts until the head
        /// finishes.
        /// </summary>
        public void QueueHexMapEditorAction(HexMapEditorAction newAction)
        {
            actionQueue.Add(newAction);
            if (actionQueue.Count == 1)
            {
                ExecuteAction(actionQueue[0]);
            }
        }

        /// <summary>
        /// Completion hook passed to every handler. It runs the head action's own callback, removes
        /// the head, then starts the new head if there is one. Handlers that finish synchronously
        /// call this straight away, so a run of no-op actions nests ExecuteAction and
        /// TryExecuteNextAction on the call stack instead of looping.
        /// </summary>
        public void TryExecuteNextAction()
        {
            if (actionQueue.Count > 0)
            {
                // The callback is read before removal, so it belongs to the finishing action.
                // Because it runs while the head is still queued, any action it queues lands
                // behind the head instead of starting immediately, and starts after the removal
                // below.
                var callback = actionQueue[0].callback;
                callback?.Invoke();
                
                actionQueue.RemoveAt(0);
                if (actionQueue.Count > 0)
                {
                    ExecuteAction(actionQueue[0]);
                }
            }
        }

        /// <summary>
        /// Dispatches one action to its handler and passes TryExecuteNextAction as the finished
        /// callback. The queue advances when that handler reports completion, which may be several
        /// coroutine steps later.
        /// </summary>
        public void ExecuteAction(HexMapEditorAction newAction)
        {
            // A null cell counts as done at once, so a missing target doesn't hold up later
            // actions.
            if (newAction.cell == null)
            {
                TryExecuteNextAction();
                return;
            }
            
            switch (newAction.mode)
            {
                // NONE edits nothing but still advances the queue.
                case MapEditorMode.NONE:
                    TryExecuteNextAction();
                    break;
                case MapEditorMode.Elevation:
                    // For Elevation, boolParam is passed as adjustBiome.
                    SetElevation(newAction.cell, newAction.elevation, newAction.boolParam, TryExecuteNextAction);
                    break;
                case MapEditorMode.BiomeChange:
                    SetBiome(newAction.cell, newAction.biome, TryExecuteNextAction);
                    break;
                case MapEditorMode.CurrentBiomeChange:
                    // For CurrentBiomeChange, boolParam is keepFeatureOrBlocker, floatParam is the
                    // delay and the bool result goes to additionalCallbackBool.
                    SetCurrentBiome(newAction.cell, newAction.biome, newAction.boolParam, newAction.floatParam, newAction.additionalCallbackBool, TryExecuteNextAction);
                    break;
                case MapEditorMode.CurrentBiomeAndElevationChange:
                    SetCurrentBiomeAndElevation(newAction.cell, newAction.biome, newAction.elevation, TryExecuteNextAction);
                    break;
                case MapEditorMode.FeatureOrBlockerPlacement:
                    SetFeatureOrBlocker(newAction.cell, newAction.feature, newAction.direction, TryExecuteNextAction);
                    break;
                case MapEditorMode.FeaturePlacement:
                    SetFeature(newAction.cell, newAction.feature, TryExecuteNextAction);
                    break;
                case MapEditorMode.CurrentFeaturePlacement:
                    SetCurrentFeature(newAction.cell, newAction.feature, TryExecuteNextAction);
                    break;
                case MapEditorMode.BlockerPlacement:
                    SetBlocker(newAction.cell, newAction.feature, newAction.direction, TryExecuteNextAction);
                    break;
                case MapEditorMode.SpecialPlacement:
                    SetSpecial(newAction.cell, TryExecuteNextAction);
                    break;
                case MapEditorMode.RiverRemovement:
                    RemoveRiver(newAction.cell, TryExecuteNextAction);
                    break;
                case MapEditorMode.WaterPlacement:
                    SetWater(newAction.cell, newAction.biome, TryExecuteNextAction);
                    break;
                case MapEditorMode.Ghost:
                    SetGhostCell(newAction.cell, true, TryExecuteNextAction);
                    break;
                case MapEditorMode.UnGhost:
                    SetGhostCell(newAction.cell, false, TryExecuteNextAction);
                    break;
                // The river is drawn into the clicked cell. The source is the neighbor opposite
                // the drag, and SetRiver points that neighbor's outgoing river along the drag.
                // Example: dragging east onto cell C gives C's west neighbor an east-flowing river
                // into C.
                case MapEditorMode.RiverPlacement:
                    // Without a direction there is no source neighbor to pick, so the action
                    // completes unchanged.
                    if (newAction.direction == null)
                    {
                        TryExecuteNextAction();
                        break;
                    }
                    HexCell otherCell = newAction.cell.GetNeighbor(((HexDirection) newAction.direction).Opposite());
                    SetRiver(otherCell, ((HexDirection) newAction.direction), TryExecuteNextAction);
                    break;
                case MapEditorMode.CurrentFeatureOrBlocker:
                    SetCurrentFeatureOrBlocker(newAction.cell, newAction.feature, newAction.additionalCallbackBool, TryExecuteNextAction);
                    break;
                case MapEditorMode.CurrentFeatureOrBlockerAndBiome:
                    SetCurrentFeatureOrBlockerAndCurrentBiome(newAction.cell, newAction.feature, newAction.biome, newAction.floatParam, newAction.additionalCallbackBoolBool, TryExecuteNextAction);
                    break;
            }
        }
        
        /// <summary>
        /// Turns a brush stroke into a queued action. Only these modes produce one: Elevation,
        /// BiomeChange, FeatureOrBlockerPlacement, SpecialPlacement, RiverRemovement,
        /// WaterPlacement, Ghost, UnGhost, and RiverPlacement with a drag direction. Any other
        /// mode, or a null cell, does nothing and leaves hasChanges untouched.
        /// </summary>
        public void EditCell (HexCell cell, MapEditorMode mode, HexDirection? dragDirection, int elevation, HexCellBiome biome, HexCellFeature feature)
        {
		    if (cell != null)
            {
                HexMapEditorAction? action = null;
                switch (mode)
                {
                    case MapEditorMode.NONE:
                        break;
                    case MapEditorMode.Elevation:
                        // Brush elevation edits always ask SetElevation to adjust the biome by
                        // setting boolParam to true.
                        action = new HexMapEditorAction
                        {
                            mode = mode,
                            cell = cell,
                            elevation = elevation,
                            boolParam = true
                        };
                        break;
                    case MapEditorMode.BiomeChange:
                        action = new HexMapEditorAction
                        {
                            mode = mode,
                            cell = cell,
                            biome = biome
                        };
                        break;
                    case MapEditorMode.FeatureOrBlockerPlacement:
                        action = new HexMapEditorAction
                        {
                            mode = mode,
                            cell = cell,
                            feature = feature,
                            direction = dragDirection
                        };
                        break;
                    case MapEditorMode.SpecialPlacement:
                        action = new HexMapEditorAction
                        {
                            mode = mode,
                            cell = cell
                        };
                        break;
                    case MapEditorMode.RiverRemovement:
                        action = new HexMapEditorAction
                        {
                            mode = mode,
                            cell = cell
                        };
                        break;
                    case MapEditorMode.WaterPlacement:
                        action = new HexMapEditorAction
                        {
                            mode = mode,
                            cell = cell,
                            biome = biome
                        };
                        break;
                    case MapEditorMode.Ghost:
                        action = new HexMapEditorAction()
                        {
                            mode = mode,
                            cell = cell
                        };
                        break;
                    case MapEditorMode.UnGhost:
                        action = new HexMapEditorAction()
                        {
                            mode = mode,
                            cell = cell
                        };
                        break;
                    case MapEditorMode.RiverPlacement:
                        // A river needs a drag direction, so a click without one queues nothing.
                        if (dragDirection != null)
                        {
                            action = new HexMapEditorAction
                            {
                                mode = mode,
                                cell = cell,
                                direction = (HexDirection) dragDirection
                            };
                        }
                        break;
                }

                if (action != null)
                {
                    // The flag is set when the action is queued, not when it finishes, so it is
                    // already true while the edit is still waiting or running.
                    hasChanges = true;
                    QueueHexMapEditorAction((HexMapEditorAction)action);
                }
            }
        }
	    
        /// <summary>
        /// Reads the map data of the editor registered by Initialize, and throws if no editor has
        /// been registered.
        /// </summary>
        public static MapData GetCurrentMapData()
        {
            return _hexMapEditor.mapData;
        }
        /// <summary>
        /// Records edited cells in mapData.modifiedCellDatas, keyed by coordinates. Each input is
        /// copied, has its building, merged building and extra card types set to None, then
        /// replaces the entry with equal coordinates or is appended. Example: with entries for
        /// (0,0) and (1,2), saving (1,2) overwrites the second entry and saving (3,4) adds a third.
        /// The search is linear for each input cell. A null mapData or null list does nothing.
        /// </summary>
        private void SaveModifiedCellDatas(List<HexCellData> modifiedCellData)
        {
            if (mapData != null && modifiedCellData != null)
            {
                for (int i = 0; i < modifiedCellData.Count; i++)
                {
                    // This working copy is what gets cleared and stored, so the cell's own data
                    // keeps its building and extra types.
                    HexCellData data = new HexCellData(modifiedCellData[i]);
                    // These three types are never kept in the modified list; every recorded entry
                    // has them set to None.
                    data.buildingType = BuildingType.None;
                    data.mergedBuildingType = MergedBuildingType.None;
                    data.extraType = ExtraCardType.None;
                    bool newCell = true;
                    for (int j = 0; j < mapData.modifiedCellDatas.Count; j++)
                    {
                        if (mapData.modifiedCellDatas[j].coordinates.Equals(data.coordinates))
                        {
                            // Only the first entry with matching coordinates is replaced. The
                            // break also keeps the append below from adding a second entry for the
                            // same coordinates.
                            mapData.modifiedCellDatas[j] = new HexCellData(data);
                            newCell = false;
                            break;
                        }
                    }

                    if (newCell)
                    {
                        mapData.modifiedCellDatas.Add(new HexCellData(data));
                    }
                }

                // if game is not loaded yet. we wanna update loadedData so history works for clicks that are performed before game load.
                // if this is not done, the games loadedData.mapData gets overwritten always after the Save happens from editor and no
                // longer gets overwritten on history changes (cleared) => often causes errors.
                if (GameData.loadedData != null)
                {
                    // A new list is built, so the game data and the editor don't share one list
                    // object. The HexCellData entries inside are the same objects in both lists.
                    GameData.loadedData.mapData.modifiedCellDatas = new List<HexCellData>(mapData.modifiedCellDatas);
                }
            }
        }
        
        /// <summary>
        /// Resets the grid and create a default map.
        /// </summary>
        /// <param name="mapData"></param>
        /// <param name="onGenerated"></param>
        public void GenerateNewMap(MapData mapData, Action onGenerated = null)
        {
            // Clears the current grid before building one from the given data, then flags the map
            // as having changes.
            hexGrid.DestroyMap();
            this.mapData = mapData;
		    hexGrid.InitializeMap(mapData, false);
		    hasChanges = true;
        }

        /// <summary>
        /// Load an edited Map in AdressablesStorage folder Json
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="onLoaded"></param>
        public void LoadMap(string fileName, Action<bool> onLoaded = null)
	    {
		    // The grid is destroyed before loading and rebuilt only in the success callback. On
		    // failure the destroyed grid is not rebuilt, and onLoaded receives false.
		    hexGrid.DestroyMap();
		    mapData = new MapData();
		    // The loaded data arrives as the lambda's argument, and the grid is built from it.
		    // hasChanges is cleared only after a successful load.
		    mapData.Load(fileName, mapData => 
                {
			        hexGrid.InitializeMap(mapData, true);
                    hasChanges = false;
                    onLoaded?.Invoke(true);
                    
                }, () =>
                {
                    onLoaded?.Invoke(false);
                });
		    
	    }
	    
        /// <summary>
        /// Save an edited Map to AdressablesStorage folder Json
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="onSaved"></param>
	    public void SaveMap(string fileName, Action<bool> onSaved = null, bool createNewId = false)
        {
            // Works on a copy of the current map data, so a failed save leaves mapData unchanged.
            // Only on success does the copy become the editor's map data and hasChanges reset.
            MapData savedMapData = new MapData(mapData);
            if (saveAllCellsOnMapSave)
            {
                savedMapData.modifiedCellDatas.Clear();
                List<HexCellData> allCellData = new List<HexCellData>();
                // Snapshot of every grid cell. Ghost cells are saved with feature, current feature
                // and blocker set to None.
                foreach (var cell in hexGrid.cells)
                {
                    HexCellData data = new HexCellData(cell.CellData);
                    if (data.isGhostCell)
                    {
                        data.featureType = HexCellFeature.None;
                        data.currentFeatureType = HexCellFeature.None;
                        data.blockerType = HexCellFeature.None;
                    }
                    allCellData.Add(data);
                }
                savedMapData.allCellDatas = allCellData;
            }
            
            savedMapData.Save(fileName, 
                success => 
                {
                    // onSaved runs before mapData and hasChanges are updated, so a listener
                    // reading HasChanges inside it still sees true.
                    if (success)
                    {
                        onSaved?.Invoke(true);
                        _hexMapEditor.mapData = savedMapData;
                        hasChanges = false;
                    }
                    else
                    {
                        onSaved?.Invoke(false);
                    }
                }, createNewId);
        }
        
        /// <summary>
        /// Queues an elevation change with optional biome adjustment. The callback fires when the
        /// action completes in the queue.
        /// </summary>
        public static void SetElevationStatic(HexCell cell, int elevation, bool adjustBiome = true, Action callback = null)
        {
            HexMapEditorAction action = new HexMapEditorAction()
            {
                mode = MapEditorMode.Elevation,
                cell = cell,
                elevation = elevation,
                boolParam = adjustBiome,
                callback = callback
            };
            _hexMapEditor.QueueHexMapEditorAction(action);
        }
        /// <summary>
        /// Set the height of the hexCell to the given elevation
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="elevation"></param>
        public void SetElevation (HexCell cell, int elevation, bool adjustBiome = true, Action finishedCallback = null)
        {
		    // Changes a cell's height and, with adjustBiome, moves it between water and land
		    // biomes. Traced cases: 2→0 becomes Ocean; 0→1 on DeepWater becomes Grassland and on
		    // Ocean becomes Desert; 1→2 on Desert becomes Grassland; 3→1 beside any underwater
		    // neighbor becomes Desert unless already Desert. Those cases hand the rest to SetWater
		    // or SetBiome, which repaint and save. Other changes repaint here, and an unchanged
		    // elevation only completes.
		    if (cell.Elevation != elevation) 
            {
                // At most one flag is acted on below, checked in the order water, grass, desert.
                // When none is set, the local repaint chain runs.
                bool setGrassBiome = false;
                bool setDesertBiome = false;
                bool turnIntoWater = false;
                if (adjustBiome) // we usually wanna adjust BUT in editor afterwards we need to take care about this manually.
                {
                    if (elevation < 1 && cell.Elevation > 0) // if we lower below sea level the cell becomes water
                    {
                        turnIntoWater = true;
                    }
                    else if (elevation > 0 && cell.Elevation < 1) // if we raise above sea level the cell becomes land
                    {
                        setGrassBiome = cell.CurrentBiome == HexCellBiome.DeepWater;
                        setDesertBiome = cell.CurrentBiome == HexCellBiome.Ocean;
                    }
                    else if (elevation > 1 && cell.Elevation == 1) // move ground upward to elevation 2 in sea level biome
                    {
                        setGrassBiome = cell.CurrentBiome == HexCellBiome.Desert;
                    }
                    else if (elevation == 1 && cell.Elevation > 1)
                    {
                        List<HexCell> underWaterHexCells = cell.GetNeighborsThatAreUnderwater(true);
                        if (underWaterHexCells.Count > 0)
                        {
                            setDesertBiome = cell.CurrentBiome != HexCellBiome.Desert;
                        }
                    }
                }
                
                // The current feature is captured before RemovePropsAndFeatures so it can be
                // spawned again at the new height.
                HexCellFeature cellFeature = cell.CurrentFeatureType == HexCellFeature.Forest ? HexCellFeature.Forest : cell.CurrentFeatureType;
			    hexGrid.RemovePropsAndFeatures(cell); // also removes blockers
                
                // The new height is set after props are removed and before any repaint, so every
                // later stage sees the final elevation.
                cell.Elevation = elevation;

                if (turnIntoWater)
                {
                    SetWater(cell, HexCellBiome.Ocean, finishedCallback);
                }
                else if (setGrassBiome)
                {
                    SetBiome(cell, HexCellBiome.GRASSLAND, finishedCallback);
                }
                else if (setDesertBiome)
                {
                    SetBiome(cell, HexCellBiome.Desert, finishedCallback);
                }
                else
                {
                    // Repaint chain, with each stage a fixed update apart: transitions including
                    // neighbor props, feature respawn, neighbor refresh, border cliffs,
                    // decorations, then save and callback. The callback fires only after the whole
                    // chain, so the queue holds the next action until then.
                    StartCoroutine(RepaintTransitionsDelayed(cell, true, true, () =>
                    {
                        StartCoroutine(SpawnFeatureOrBlockerDelayed(cell, cellFeature, () =>
                        {
                            StartCoroutine(RefreshNeighborsDelayed(cell, () =>
                            {
                                StartCoroutine(RepaintBorderCliffsDelayed(cell, () =>
                                {
                                    StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                    {
                                        List<HexCellData> modifiedCellData = new List<HexCellData>
                                        {
                                            cell.CellData
                                        };
                                        SaveModifiedCellDatas(modifiedCellData);
                                        finishedCallback?.Invoke();
                                    }));
                                }));
                            }));
                        }));
                    }));
                }
            }
            else
            {
                finishedCallback?.Invoke();
            }
	    }
        
        /// <summary>
        /// Sets both the original and the current biome. It compares against OriginalBiome, so a
        /// cell whose original biome already matches is left alone even if its current biome
        /// differs. Ghost cells pass only when they are half or third cells, and a None biome is
        /// ignored. Non-water biomes lift cells below elevation 1 to 1; for example, Desert on an
        /// elevation-0 cell leaves it at 1.
        /// </summary>
        public void SetBiome(HexCell cell, HexCellBiome biome, Action finishedCallback = null)
		{
		    if (!cell.IsGhostCell || cell.IsHalfOrThirdCell)
            {
                if (biome != HexCellBiome.None)
                {
                    if (cell.OriginalBiome != biome)
                    {
                        hexGrid.RemovePropsAndFeatures(cell); // also removes blockers
                        // The colour is chosen from the new biome with None as the current biome,
                        // since both biomes are set to the same value just below.
                        cell.VertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(biome,HexCellBiome.None);
                        cell.SetBiome(biome);
                        cell.SetCurrentBiome(biome);
                        // Ocean and DeepWater keep their elevation; every other biome needs a
                        // height of at least 1.
                        switch (biome)
                        {
                            case HexCellBiome.Ocean:
                                break;
                            case HexCellBiome.DeepWater:
                                break;
                            default:
                                if (cell.Elevation < 1)
                                {
                                    cell.Elevation = 1;
                                }
                                break;
                        }
                        // Transitions repaint including neighbor props, then decorations. Border
                        // cells also get their cliffs redrawn before the cell is saved and the
                        // callback runs.
                        StartCoroutine(RepaintTransitionsDelayed(cell, true, true, () =>
                        {
                            StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                            {
                                
                                if (cell.IsBorder)
                                {
                                    StartCoroutine(RepaintBorderCliffsDelayed(cell, () =>
                                    {
                                        List<HexCellData> modifiedCellData = new List<HexCellData>
                                        {
                                            cell.CellData
                                        };
                                        SaveModifiedCellDatas(modifiedCellData);
                                        finishedCallback?.Invoke();
                                    }));
                                }
                                else
                                {
                                    List<HexCellData> modifiedCellData = new List<HexCellData>
                                    {
                                        cell.CellData
                                    };
                                    SaveModifiedCellDatas(modifiedCellData);
                                    finishedCallback?.Invoke();
                                }
                            }));
                        }));
                    }
                    else
                    {
                        finishedCallback?.Invoke();
                    }
                }
                else
                {
                    finishedCallback?.Invoke();
                }
            }
            else
            {
                finishedCallback?.Invoke();
            }
	    }
	    
        /// <summary>
        /// Queues a current-biome change with no delay. successCallback receives true when the
        /// change is applied and false when the biome already matched.
        /// </summary>
        public static void SetCurrentBiomeStatic(HexCell cell, HexCellBiome currentBiome, bool keepFeatureOrBlocker = false, Action callback = null, Action<bool> successCallback = null)
        {
            HexMapEditorAction action = new HexMapEditorAction()
            {
                mode = MapEditorMode.CurrentBiomeChange,
                cell = cell,
                biome = currentBiome,
                boolParam = keepFeatureOrBlocker,
                floatParam = 0,
                additionalCallbackBool = successCallback,
                callback = callback
            };
            _hexMapEditor.QueueHexMapEditorAction(action);
        }

        /// <summary>
        /// Same as SetCurrentBiomeStatic but with a delay before the colour change. In that case
        /// the queue moves on right away, and only successCallback marks the end.
        /// </summary>
        public static void SetCurrentBiomeWithDelayStatic(HexCell cell, HexCellBiome currentBiome, float delay, bool keepFeatureOrBlocker = false, Action callback = null, Action<bool> successCallback = null)
        {
            HexMapEditorAction action = new HexMapEditorAction()
            {
                mode = MapEditorMode.CurrentBiomeChange,
                cell = cell,
                biome = currentBiome,
                boolParam = keepFeatureOrBlocker,
                floatParam = delay,
                additionalCallbackBool = successCallback,
                callback = callback
            };
            _hexMapEditor.QueueHexMapEditorAction(action);
        }
        
        /// <summary>
        /// Changes only the current biome and leaves OriginalBiome as it is, so the vertex colour
        /// blends the two. keepFeatureOrBlocker skips prop removal. Ghost cells other than half or
        /// third cells, and a None biome, end without a result; an unchanged biome reports false.
        /// </summary>
        public void SetCurrentBiome(HexCell cell, HexCellBiome currentBiome, bool keepFeatureOrBlocker = false, float delaySec = 0, 
            Action<bool> additionalCallback = null, Action finishedCallback = null)
		{
		    if (!cell.IsGhostCell || cell.IsHalfOrThirdCell)
            {
                if (currentBiome != HexCellBiome.None)
                {
                    if (cell.CurrentBiome != currentBiome)
                    {
                        if (!keepFeatureOrBlocker)
                        {
                            hexGrid.RemovePropsAndFeatures(cell); // also removes blockers
                        }
                        cell.SetCurrentBiome(currentBiome);

                        // Delayed path. The finished callback runs right after scheduling, so the
                        // queue continues while the colour change, transitions, decorations and
                        // save happen later; only additionalCallback reports the outcome. This
                        // path does not raise the elevation.
                        if (delaySec > 0)
                        {
                            // SetVertexColorDelayed continues only if the cell still has this
                            // current biome after the wait. If a later queued action changed it,
                            // this chain stops and additionalCallback is never called.
                            StartCoroutine(SetVertexColorDelayed(cell, currentBiome, delaySec, () =>
                            {
                                StartCoroutine(RepaintTransitionsDelayed(cell, false, true, () =>
                                {
                                    StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                    {
                                        if (cell.IsBorder)
                                        {
                                            StartCoroutine(RepaintBorderCliffsDelayed(cell, () =>
                                            {
                                                List<HexCellData> modifiedCellData = new List<HexCellData>
                                                {
                                                    cell.CellData
                                                };
                                                SaveModifiedCellDatas(modifiedCellData);
                                                additionalCallback?.Invoke(true);
                                            }));
                                        }
                                        else
                                        {
                                            List<HexCellData> modifiedCellData = new List<HexCellData>
                                            {
                                                cell.CellData
                                            };
                                            SaveModifiedCellDatas(modifiedCellData);
                                            additionalCallback?.Invoke(true);
                                        }
                                    }));
                                }));
                            }));
                            
                            finishedCallback?.Invoke();
                        }
                        else
                        {
                            // Immediate path. The colour, elevation adjustment and full repaint
                            // all happen before both callbacks, so the queue waits for the save.
                            cell.VertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cell.OriginalBiome, currentBiome);

                            // Non-water current biomes need land height, so a cell below 1 is
                            // raised to 1.
                            switch (currentBiome)
                            {
                                case HexCellBiome.Ocean:
                                    break;
                                case HexCellBiome.DeepWater:
                                    break;
                                default:
                                    if (cell.Elevation < 1)
                                    {
                                        cell.Elevation = 1;
                                    }
                                    break;
                            }

                            StartCoroutine(RepaintTransitionsDelayed(cell, false, true, () =>
                            {
                                StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                {
                                    if (cell.IsBorder)
                                    {
                                        StartCoroutine(RepaintBorderCliffsDelayed(cell, () =>
                                {
                                    List<HexCellData> modifiedCellData = new List<HexCellData>
                                    {
                                        cell.CellData
                                    };
                                    SaveModifiedCellDatas(modifiedCellData);
                                    additionalCallback?.Invoke(true);
                                    finishedCallback?.Invoke();
                                        }));
                                    }
                                    else
                                    {
                                        List<HexCellData> modifiedCellData = new List<HexCellData>
                                        {
                                            cell.CellData
                                        };
                                        SaveModifiedCellDatas(modifiedCellData);
                                        additionalCallback?.Invoke(true);
                                        finishedCallback?.Invoke();
                                    }
                                }));
                            }));
                        }
                    }
                    else
                    {
                        // An unchanged biome reports false but still completes the action.
                        additionalCallback?.Invoke(false);
                        finishedCallback?.Invoke();
                    }
                }
                else
                {
                    finishedCallback?.Invoke();
                }
            }
            else
            {
                finishedCallback?.Invoke();
            }
	    }

        /// <summary>
        /// Queues a combined current-biome and elevation change. The elevation is set directly,
        /// without SetElevation's biome rules.
        /// </summary>
        public static void SetCurrentBiomeAndElevationStatic(HexCell cell, HexCellBiome currentBiome, int elevation, Action callback = null)
        {
            HexMapEditorAction action = new HexMapEditorAction()
            {
                mode = MapEditorMode.CurrentBiomeAndElevationChange,
                cell = cell,
                biome = currentBiome,
                elevation = elevation,
                callback = callback
            };
            _hexMapEditor.QueueHexMapEditorAction(action);
        }
        /// <summary>
        /// Applies the current biome and elevation together when either differs. For example, the
        /// same biome with elevation 2→3 still triggers the full repaint. Ghost cells other than
        /// half or third cells, and a None biome, only complete the action.
        /// </summary>
        public void SetCurrentBiomeAndElevation(HexCell cell, HexCellBiome currentBiome, int elevation, Action finishedCallback = null)
		{
		    if (!cell.IsGhostCell || cell.IsHalfOrThirdCell)
            {
                if (currentBiome != HexCellBiome.None)
                {
                    if (cell.CurrentBiome != currentBiome || cell.Elevation != elevation)
                    {
                        hexGrid.RemovePropsAndFeatures(cell); // also removes blockers
                        cell.VertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cell.OriginalBiome, currentBiome);
                        cell.SetCurrentBiome(currentBiome);
                        // The elevation is assigned before the delayed repaint, so the transitions
                        // see the final height.
                        cell.Elevation = elevation;
                        StartCoroutine(RepaintTransitionsDelayed(cell, false, true, () =>
                        {
                            StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                            {
                                if (cell.IsBorder)
                                {
                                    StartCoroutine(RepaintBorderCliffsDelayed(cell, () =>
                                    {
                                        List<HexCellData> modifiedCellData = new List<HexCellData>
                                        {
                                            cell.CellData
                                        };
                                        SaveModifiedCellDatas(modifiedCellData);
                                        
                                        finishedCallback?.Invoke();
                                    }));
                                }
                                else
                                {
                                    List<HexCellData> modifiedCellData = new List<HexCellData>
                                    {
                                        cell.CellData
                                    };
                                    SaveModifiedCellDatas(modifiedCellData);
                                    
                                    finishedCallback?.Invoke();
                                }
                            }));
                        }));
                    }
                    else
                    {
                        finishedCallback?.Invoke();
                    }
                }
                else
                {
                    finishedCallback?.Invoke();
                }
            }
            else
            {
                finishedCallback?.Invoke();
            }
	    }
        
        /// <summary>
        /// Brush dispatcher for base features and blockers. An Unbuildable brush does nothing. A
        /// non-None brush goes to SetBlocker when IsBlocker() holds, otherwise to SetFeature. The
        /// None (delete) brush removes the feature if there is one, otherwise a removable blocker,
        /// so one stroke removes at most one of the two.
        /// </summary>
        public void SetFeatureOrBlocker(HexCell cell, HexCellFeature feature, HexDirection? dragDirection, Action finishedCallback = null)
        {
            if (feature != HexCellFeature.Unbuildable)
            {
                if (feature != HexCellFeature.None) // if brush has a feature or blocker
                {
                    if (feature.IsBlocker()) // brush is a blocker
                    {
                        SetBlocker(cell, feature, dragDirection, finishedCallback);
                    }
                    else // brush is a feature
                    {
                        SetFeature(cell, feature, finishedCallback);
                    }
                }
                else // brush is a delete-brush
                {
                    // A removable blocker is anything but None or Unbuildable on a cell above
                    // water. Underwater cells never count as having one here, so deleting on them
                    // clears only a feature.
                    bool hadRemovableBlocker = cell.BlockerType != HexCellFeature.None && cell.BlockerType != HexCellFeature.Unbuildable && !cell.IsUnderwater;
                    
                    if (cell.FeatureType != HexCellFeature.None)
                    {
                        SetFeature(cell, feature, finishedCallback);
                    }
                    else if (hadRemovableBlocker)
                    {
                        SetBlocker(cell, feature, dragDirection, finishedCallback);
                    }
                    else if (finishedCallback != null)
                    {
                        finishedCallback();
                    }
                }
            }
            else
            {
                if (finishedCallback != null)
                {
                    finishedCallback();
                }
            }
        }
        
        /// <summary>
        /// Sets the cell's base feature. Land takes any feature except Oasis, underwater cells take
        /// only Oasis or None, and cells with a river take only Forest, Oasis or None. Ghost cells,
        /// an unchanged feature or a rejected combination fall through to the callback without a
        /// save. Placing spawns the feature and then decorations; None only redraws decorations.
        /// </summary>
        public void SetFeature(HexCell cell, HexCellFeature feature, Action finishedCallback = null)
        {
            if (!cell.IsGhostCell)
            {
                if (cell.FeatureType != feature)
                {
                    if ((!cell.IsUnderwater && feature != HexCellFeature.Oasis) ||
                        (cell.IsUnderwater && (feature == HexCellFeature.Oasis || feature == HexCellFeature.None))) // can't plant on underwater hexes and anything other then none could carry
                    {
                        if (!cell.HasRiver || feature == HexCellFeature.Forest || feature == HexCellFeature.Oasis || feature == HexCellFeature.None)
                        {
                            if (cell.FeatureType != feature || (cell.BlockerType != HexCellFeature.Mountain && feature == HexCellFeature.None)) // you may wanna>> change feature:None => blocker:none (thats why we check and target blocker too
                            {
                                // Old props and blocker visuals go before the new feature is set
                                // and spawned.
                                hexGrid.RemovePropsAndFeatures(cell); // also removes blockers
                                cell.SetFeature(feature);
                                if (feature != HexCellFeature.None)
                                {
                                    StartCoroutine(SpawnFeatureOrBlockerDelayed(cell, feature, () =>
                                    {
                                        StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                        {
                                            List<HexCellData> modifiedCellData = new List<HexCellData>
                                            {
                                                cell.CellData
                                            };
                                            SaveModifiedCellDatas(modifiedCellData);
                                            finishedCallback?.Invoke();
                                        }));
                                    }));
                                }
                                else
                                {
                                    // Removing the base feature also sets the current feature to
                                    // None.
                                    cell.SetCurrentFeature(HexCellFeature.None);
                                    StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                    {
                                        List<HexCellData> modifiedCellData = new List<HexCellData>
                                        {
                                            cell.CellData
                                        };
                                        SaveModifiedCellDatas(modifiedCellData);
                                        finishedCallback?.Invoke();
                                    }));
                                }
                                // The return keeps the callback at the end from running a second
                                // time. On this path the coroutine chain runs it.
                                return;
                            }
                        }
                    }
                }
            }

            if (finishedCallback != null)
            {
                finishedCallback();
            }
        }
        
        /// <summary>
        /// Queues a change of the current feature only.
        /// </summary>
        public static void SetCurrentFeatureStatic(HexCell cell, HexCellFeature feature, Action callback = null)
        {
            HexMapEditorAction action = new HexMapEditorAction()
            {
                mode = MapEditorMode.CurrentFeaturePlacement,
                cell = cell,
                feature = feature,
                callback = callback
            };
            _hexMapEditor.QueueHexMapEditorAction(action);
        }
        /// <summary>
        /// Same rules as SetFeature but applied to the current feature, leaving the base
        /// FeatureType untouched. SetGhostCell uses it to restore the base feature when a cell is
        /// un-ghosted.
        /// </summary>
        public void SetCurrentFeature(HexCell cell, HexCellFeature feature, Action finishedCallback = null)
        {
            if (!cell.IsGhostCell)
            {
                if (cell.CurrentFeatureType != feature)
                {
                    if ((!cell.IsUnderwater && feature != HexCellFeature.Oasis) ||
                        (cell.IsUnderwater && (feature == HexCellFeature.Oasis || feature == HexCellFeature.None))) // can't plant on underwater hexes and anything other then none could carry
                    {
                        if (!cell.HasRiver || feature == HexCellFeature.Forest || feature == HexCellFeature.Oasis || feature == HexCellFeature.None)
                        {
                            if (cell.CurrentFeatureType != feature || (cell.BlockerType != HexCellFeature.Mountain && feature == HexCellFeature.None)) // you may wanna>> change feature:None => blocker:none (thats why we check and target blocker too
                            {
                                hexGrid.RemovePropsAndFeatures(cell); // also removes blockers
                                cell.SetCurrentFeature(feature);
                                if (feature != HexCellFeature.None)
                                {
                                    StartCoroutine(SpawnFeatureOrBlockerDelayed(cell, feature, () =>
                                    {
                                        StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                        {
                                            List<HexCellData> modifiedCellData = new List<HexCellData>
                                            {
                                                cell.CellData
                                            };
                                            SaveModifiedCellDatas(modifiedCellData);
                                            finishedCallback?.Invoke();
                                        }));
                                    }));
                                }
                                else
                                {
                                    StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                    {
                                        List<HexCellData> modifiedCellData = new List<HexCellData>
                                        {
                                            cell.CellData
                                        };
                                        SaveModifiedCellDatas(modifiedCellData);
                                        finishedCallback?.Invoke();
                                    }));
                                }
                                return;
                            }
                        }
                    }
                }
            }

            if (finishedCallback != null)
            {
                finishedCallback();
            }
        }

        /// <summary>
        /// Queues CurrentFeatureOrBlocker. successCallback receives true only when something was
        /// placed or removed.
        /// </summary>
        public static void SetCurrentFeatureOrBlockerStatic(HexCell cell, HexCellFeature feature, Action callback = null, Action<bool> successCallback = null)
        {
            HexMapEditorAction action = new HexMapEditorAction()
            {
                mode = MapEditorMode.CurrentFeatureOrBlocker,
                cell = cell,
                feature = feature,
                callback = callback,
                additionalCallbackBool = successCallback
            };
            _hexMapEditor.QueueHexMapEditorAction(action);
        }
        /// <summary>
        /// Places a current feature or a blocker, or with the None brush removes one. Blockers need
        /// elevation above 0, no river and a different blocker. Features follow SetFeature's land,
        /// underwater and river rules. Ghost cells and the Unbuildable brush are skipped. When no
        /// flag holds, only the finished callback runs, with no result value.
        /// </summary>
        public void SetCurrentFeatureOrBlocker(HexCell cell, HexCellFeature feature, Action<bool> additionalCallback = null, Action finishedCallback = null)
        {
            if (!cell.IsGhostCell && feature != HexCellFeature.Unbuildable)
            {
                bool blockerPlacement = feature.IsBlocker() && cell.Elevation > 0 && !cell.HasRiver &&
                                        cell.BlockerType != feature;

                bool featurePlacement = feature.IsFeature() && cell.CurrentFeatureType != feature && 
                                        ((!cell.IsUnderwater && feature != HexCellFeature.Oasis) || (cell.IsUnderwater && (feature == HexCellFeature.Oasis || feature == HexCellFeature.None))) && 
                                        (!cell.HasRiver || feature == HexCellFeature.Forest || feature == HexCellFeature.Oasis || feature == HexCellFeature.None);

                bool deleteBrush = feature == HexCellFeature.None;
                
                if (deleteBrush || featurePlacement || blockerPlacement)
                {
                    // Both values are read before RemovePropsAndFeatures, so the delete path knows
                    // what the cell carried. Unlike SetFeatureOrBlocker, underwater blockers count
                    // as removable here.
                    bool hadFeature = cell.CurrentFeatureType != HexCellFeature.None;
                    bool hadRemovableBlocker = cell.BlockerType != HexCellFeature.None && cell.BlockerType != HexCellFeature.Unbuildable;

                    hexGrid.RemovePropsAndFeatures(cell); // also removes blockers
                    
                    // A non-None brush here means a placement flag is true, and featurePlacement
                    // takes precedence over blockerPlacement.
                    if (feature != HexCellFeature.None)
                    {
                        if (featurePlacement)
                        {
                            cell.SetCurrentFeature(feature);
                        }
                        else
                        {
                        cell.SetBlocker(feature);
                        }

                        StartCoroutine(SpawnFeatureOrBlockerDelayed(cell, feature, () =>
                        {
                            StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                            {
                                List<HexCellData> modifiedCellData = new List<HexCellData>
                                {
                                    cell.CellData
                                };
                                SaveModifiedCellDatas(modifiedCellData);
                                additionalCallback?.Invoke(true);
                                finishedCallback?.Invoke();
                            }));
                        }));
                    }
                    else
                    {
                        // Delete clears the current feature if there was one, otherwise the
                        // blocker. Success is reported only if one of them existed. An empty cell
                        // still gets its decorations redrawn and saved.
                        if (hadFeature)
                        {
                            cell.SetCurrentFeature(feature);
                        }
                        else if (hadRemovableBlocker)
                        {
                            cell.SetBlocker(feature);
                        }

                        StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                        {
                            List<HexCellData> modifiedCellData = new List<HexCellData>
                            {
                                cell.CellData
                            };
                            SaveModifiedCellDatas(modifiedCellData);

                            if (hadFeature || hadRemovableBlocker)
                            {
                                additionalCallback?.Invoke(true);
                            }
                            finishedCallback?.Invoke();
                        }));
                    }
                }
                else
                {
                    finishedCallback?.Invoke();
                }
            }
            else
            {
                finishedCallback?.Invoke();
            }
        }
        
        /// <summary>
        /// Queues a combined feature/blocker and current-biome edit with no delay.
        /// </summary>
        public static void SetCurrentFeatureOrBlockerAndBiomeStatic(HexCell cell, HexCellFeature feature, HexCellBiome biome, Action callback = null, Action<bool, bool> successCallback = null)
        {
            HexMapEditorAction action = new HexMapEditorAction()
            {
                mode = MapEditorMode.CurrentFeatureOrBlockerAndBiome,
                cell = cell,
                feature = feature,
                biome = biome,
                floatParam = 0,
                callback = callback,
                additionalCallbackBoolBool = successCallback
            };
            _hexMapEditor.QueueHexMapEditorAction(action);
        }
        /// <summary>
        /// Same as above, but delaySec postpones the visual stages; the queue still advances
        /// immediately.
        /// </summary>
        public static void SetCurrentFeatureOrBlockerAndBiomeWithDelayStatic(HexCell cell, HexCellFeature feature, HexCellBiome biome, float delaySec, Action callback = null, Action<bool, bool> successCallback = null)
        {
            HexMapEditorAction action = new HexMapEditorAction()
            {
                mode = MapEditorMode.CurrentFeatureOrBlockerAndBiome,
                cell = cell,
                feature = feature,
                biome = biome,
                floatParam = delaySec,
                callback = callback,
                additionalCallbackBoolBool = successCallback
            };
            _hexMapEditor.QueueHexMapEditorAction(action);
        }

        /// <summary>
        /// Combined brush for a current feature or blocker plus a current biome. The biome data
        /// changes at once, and every path calls finishedCallback right after scheduling, so the
        /// queue advances before the visuals finish. additionalCallback(placedOrRemoved,
        /// changedBiome) may report later. Example: a feature brush F allowed on a grassland land
        /// cell, with Desert and 0.5 s. F and Desert are set now; 0.5 s later come colour,
        /// transitions, F, decorations, save, then (true, true).
        /// </summary>
        public void SetCurrentFeatureOrBlockerAndCurrentBiome(HexCell cell, HexCellFeature feature, HexCellBiome currentBiome, float delaySec, Action<bool, bool> additionalCallback = null, Action finishedCallback = null) 
        {
            if (!cell.IsGhostCell) 
            {
                bool changedBiome = false;
                switch (currentBiome)
                {
                    case HexCellBiome.None:
                        break;
                    case HexCellBiome.Mixed:
                        break;
                    default:
                        // None and Mixed are not applied, and cells whose current biome is Ocean
                        // or DeepWater keep it, so changedBiome stays false for them.
                        if (cell.CurrentBiome != currentBiome && cell.CurrentBiome != HexCellBiome.Ocean && cell.CurrentBiome != HexCellBiome.DeepWater)
                        {
                            changedBiome = true;
                            cell.SetCurrentBiome(currentBiome);
                        }
                        break;
                }
                if (feature != HexCellFeature.Unbuildable)
                {
                    bool blockerPlacement = feature.IsBlocker() && cell.BlockerType != feature && cell.Elevation > 0 && !cell.HasRiver;

                    bool featurePlacement = feature.IsFeature() && cell.CurrentFeatureType != feature &&
                                            ((!cell.IsUnderwater && feature != HexCellFeature.Oasis) ||
                                             (cell.IsUnderwater && (feature == HexCellFeature.Oasis ||
                                                                    feature == HexCellFeature.None))) &&
                                            (!cell.HasRiver || feature == HexCellFeature.Forest ||
                                             feature == HexCellFeature.Oasis || feature == HexCellFeature.None);
                    
                    bool deleteBrush = feature == HexCellFeature.None;
                    
                    if (deleteBrush || featurePlacement || blockerPlacement)
                    {
                        bool hadFeature = cell.CurrentFeatureType != HexCellFeature.None;
                        bool hadRemovableBlocker = cell.BlockerType != HexCellFeature.None && cell.BlockerType != HexCellFeature.Unbuildable;
                        
                        hexGrid.RemovePropsAndFeatures(cell); // also removes blockers
                        
                        if (feature != HexCellFeature.None)
                        {
                            if (featurePlacement)
                            {
                                cell.SetCurrentFeature(feature);
                            }
                            else
                            {
                                cell.SetBlocker(feature);
                            }
                            // Without a biome change, the spawn waits delaySec (one fixed update
                            // at 0) and happens only if the cell still carries this feature or
                            // blocker.
                            if (!changedBiome)
                            {
                                StartCoroutine(SpawnFeatureOrBlockerDelayed(cell, feature, delaySec,
                                    () =>
                                    {
                                        StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                        {
                                            List<HexCellData> modifiedCellData = new List<HexCellData>
                                            {
                                                cell.CellData
                                            };
                                            SaveModifiedCellDatas(modifiedCellData);
                                            additionalCallback?.Invoke(true, changedBiome);
                                        }));
                                    }));
                                // The queue moves on here, before the delayed spawn.
                                // additionalCallback reports the result afterward.
                                if (finishedCallback != null)
                                {
                                    finishedCallback();
                                }
                            }
                            else
                            {
                                // With a biome change, the colour is applied first, then
                                // transitions. The feature or blocker is respawned only if it is
                                // still on the cell, since later actions may have replaced it
                                // during the delay.
                                StartCoroutine(SetVertexColorDelayed(cell, currentBiome, delaySec, () =>
                                {
                                    StartCoroutine(RepaintTransitionsDelayed(cell, false, true, () =>
                                    {
                                        bool featureExists = false;
                                        if (feature.IsFeature() && (cell.CurrentFeatureType == feature))
                                        {
                                            featureExists = true;
                                        }
                                        else if (feature.IsBlocker() && (cell.BlockerType == feature))
                                        {
                                            featureExists = true;
                                        }

                                        if (featureExists)
                                        {
                                            StartCoroutine(SpawnFeatureOrBlockerDelayed(cell, feature, () =>
                                            {
                                                StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                                {
                                                    if (cell.IsBorder)
                                                    {
                                                        StartCoroutine(RepaintBorderCliffsDelayed(cell, () =>
                                                        {
                                                            List<HexCellData> modifiedCellData = new List<HexCellData>
                                                            {
                                                                cell.CellData
                                                            };
                                                            SaveModifiedCellDatas(modifiedCellData);
                                                            additionalCallback?.Invoke(true, changedBiome);
                                                        }));
                                                    }
                                                    else
                                                    {
                                                        List<HexCellData> modifiedCellData = new List<HexCellData>
                                                        {
                                                            cell.CellData
                                                        };
                                                        SaveModifiedCellDatas(modifiedCellData);
                                                        additionalCallback?.Invoke(true, changedBiome);
                                                    }
                                                }));
                                            }));
                                        }
                                        else
                                        {
                                            StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                            {
                                                if (cell.IsBorder)
                                                {
                                                    StartCoroutine(RepaintBorderCliffsDelayed(cell, () =>
                                                    {
                                                        List<HexCellData> modifiedCellData = new List<HexCellData>
                                                        {
                                                            cell.CellData
                                                        };
                                                        SaveModifiedCellDatas(modifiedCellData);
                                                        additionalCallback?.Invoke(true, changedBiome);
                                                    }));
                                                }
                                                else
                                                {
                                                    List<HexCellData> modifiedCellData = new List<HexCellData>
                                                    {
                                                        cell.CellData
                                                    };
                                                    SaveModifiedCellDatas(modifiedCellData);
                                                    additionalCallback?.Invoke(true, changedBiome);
                                                }
                                            }));
                                        }
                                    }));
                                }));
                                
                                if (finishedCallback != null)
                                {
                                    finishedCallback();
                                }
                            }
                        }
                        else // featurePlacement or blockerPlacement == false..
                        {
                            // Delete brush. RemovePropsAndFeatures has already run; this also
                            // calls the specific grid removal for the feature or, failing that,
                            // the blocker.
                            if (hadFeature || hadRemovableBlocker)
                            {
                                if (hadFeature)
                                {
                                    hexGrid.RemoveFeatures(cell);
                                }
                                else if (hadRemovableBlocker)
                                {
                                    hexGrid.RemoveBlockerFeatures(cell);
                                }
                                
                                // Decorations redraw after delaySec. Success is reported because
                                // something was removed.
                                if (!changedBiome)
                                {
                                    StartCoroutine(SpawnDecorationsDelayed(cell, delaySec, () =>
                                    {
                                        List<HexCellData> modifiedCellData = new List<HexCellData>
                                        {
                                            cell.CellData
                                        };
                                        SaveModifiedCellDatas(modifiedCellData);
                                        if (hadFeature || hadRemovableBlocker)
                                        {
                                            additionalCallback?.Invoke(true, changedBiome);
                                        }
                                    }));
                                    if (finishedCallback != null)
                                    {
                                        finishedCallback();
                                    }
                                }
                                else
                                {
                                    StartCoroutine(SetVertexColorDelayed(cell, currentBiome, delaySec,
                                        () =>
                                        {
                                            StartCoroutine(RepaintTransitionsDelayed(cell, false, true, () =>
                                            {
                                                StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                                {
                                                    if (cell.IsBorder)
                                                    {
                                                        StartCoroutine(RepaintBorderCliffsDelayed(cell, () =>
                                                        {
                                                            List<HexCellData> modifiedCellData =
                                                                new List<HexCellData>
                                                                {
                                                                    cell.CellData
                                                                };
                                                            SaveModifiedCellDatas(modifiedCellData);
                                                            if (hadFeature || hadRemovableBlocker)
                                                            {
                                                                additionalCallback?.Invoke(true, changedBiome);
                                                            }
                                                        }));
                                                    }
                                                    else
                                                    {
                                                        List<HexCellData> modifiedCellData = new List<HexCellData>
                                                        {
                                                            cell.CellData
                                                        };
                                                        SaveModifiedCellDatas(modifiedCellData);
                                                        if (hadFeature || hadRemovableBlocker)
                                                        {
                                                            additionalCallback?.Invoke(true, changedBiome);
                                                        }
                                                    }
                                                }));
                                            }));
                                        }));
                                    
                                    if (finishedCallback != null)
                                    {
                                        finishedCallback();
                                    }
                                }
                            }
                            else
                            {
                                // Nothing to delete. Only a biome change produces a repaint,
                                // reported as (false, true).
                                if (changedBiome)
                                {
                                    StartCoroutine(SetVertexColorDelayed(cell, currentBiome, delaySec,
                                        () =>
                                        {
                                            StartCoroutine(RepaintTransitionsDelayed(cell, false, true, () =>
                                            {
                                                StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                                {
                                                    if (cell.IsBorder)
                                                    {
                                                        StartCoroutine(RepaintBorderCliffsDelayed(cell, () =>
                                                        {
                                                            List<HexCellData> modifiedCellData =
                                                                new List<HexCellData>
                                                                {
                                                                    cell.CellData
                                                                };
                                                            SaveModifiedCellDatas(modifiedCellData);
                                                            additionalCallback?.Invoke(false, changedBiome);
                                                        }));
                                                    }
                                                    else
                                                    {
                                                        List<HexCellData> modifiedCellData = new List<HexCellData>
                                                        {
                                                            cell.CellData
                                                        };
                                                        SaveModifiedCellDatas(modifiedCellData);
                                                        additionalCallback?.Invoke(false, changedBiome);
                                                    }
                                                }));
                                            }));
                                        }));
                                    
                                    if (finishedCallback != null)
                                    {
                                        finishedCallback();
                                    }
                                }
                                else
                                {
                                    if (finishedCallback != null)
                                    {
                                        finishedCallback();
                                    }
                                }
                            }
                        }
                    }
                    else // featurePlacement or blockerPlacement or deleteBrush == false..
                    {
                        // Brush rejected. The biome may still have changed, which repaints and
                        // reports (false, true); otherwise only the queue advances.
                        if (changedBiome) 
                        {
                            StartCoroutine(SetVertexColorDelayed(cell, currentBiome, delaySec, () =>
                            {
                                StartCoroutine(RepaintTransitionsDelayed(cell, false, true, () =>
                                {
                                    StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                    {
                                        if (cell.IsBorder)
                                        {
                                            StartCoroutine(RepaintBorderCliffsDelayed(cell, () =>
                                            {
                                                List<HexCellData> modifiedCellData = new List<HexCellData>
                                                {
                                                    cell.CellData
                                                };
                                                SaveModifiedCellDatas(modifiedCellData);
                                                additionalCallback?.Invoke(false, changedBiome);
                                            }));
                                        }
                                        else
                                        {
                                            List<HexCellData> modifiedCellData = new List<HexCellData>
                                            {
                                                cell.CellData
                                            };
                                            SaveModifiedCellDatas(modifiedCellData);
                                            additionalCallback?.Invoke(false, changedBiome);
                                        }
                                    }));
                                }));
                            }));
                            if (finishedCallback != null)
                            {
                                finishedCallback();
                            }
                        }
                        else
                        {
                            if (finishedCallback != null)
                            {
                                finishedCallback();
                            }
                        }
                    }
                }
                else
                {
                    // Unbuildable brush. As with a rejected brush, only the biome change is
                    // applied.
                    if (changedBiome)
                    {
                        StartCoroutine(SetVertexColorDelayed(cell, currentBiome, delaySec, () =>
                        {
                            StartCoroutine(RepaintTransitionsDelayed(cell, false, true, () =>
                            {
                                StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                {
                                    if (cell.IsBorder)
                                    {
                                        StartCoroutine(RepaintBorderCliffsDelayed(cell, () =>
                                        {
                                            List<HexCellData> modifiedCellData = new List<HexCellData>
                                            {
                                                cell.CellData
                                            };
                                            SaveModifiedCellDatas(modifiedCellData);
                                            additionalCallback?.Invoke(false, changedBiome);
                                        }));
                                    }
                                    else
                                    {
                                        List<HexCellData> modifiedCellData = new List<HexCellData>
                                        {
                                            cell.CellData
                                        };
                                        SaveModifiedCellDatas(modifiedCellData);
                                        additionalCallback?.Invoke(false, changedBiome);
                                    }
                                }));
                            }));
                        }));
                        if (finishedCallback != null)
                        {
                            finishedCallback();
                        }
                    }
                    else
                    {
                        if (finishedCallback != null)
                        {
                            finishedCallback();
                        }
                    }
                }
            }
            else
            {
                // Ghost cells. Only half or third cells take a current-biome change here, without
                // the Mixed and water exclusions above, and the chain always reports (false,
                // false). Transitions here also update neighbor props.
                if (cell.IsHalfOrThirdCell && currentBiome != HexCellBiome.None)
                {
                    if (currentBiome != cell.CurrentBiome)
                    {
                        cell.SetCurrentBiome(currentBiome);
                        StartCoroutine(SetVertexColorDelayed(cell, currentBiome, delaySec, () =>
                        {
                            StartCoroutine(RepaintTransitionsDelayed(cell, true, true, () =>
                            {
                                StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                                {
                                    StartCoroutine(RepaintBorderCliffsDelayed(cell, () =>
                                    {
                                        List<HexCellData> modifiedCellData = new List<HexCellData>
                                        {
                                            cell.CellData
                                        };
                                        SaveModifiedCellDatas(modifiedCellData);
                                        additionalCallback?.Invoke(false, false);
                                    }));
                                }));
                            }));
                        }));
                        if (finishedCallback != null)
                        {
                            finishedCallback();
                        }
                    }
                    else
                    {
                        if (finishedCallback != null)
                        {
                            finishedCallback();
                        }
                    }
                }
                else
                {
                    if (finishedCallback != null)
                    {
                        finishedCallback();
                    }
                }
            }
        }
        
        /// <summary>
        /// Queues a blocker placement. dragDirection lets a mountain form a ridge.
        /// </summary>
        public static void SetBlockerStatic(HexCell cell, HexCellFeature feature, HexDirection? dragDirection, Action callback = null)
        {
            HexMapEditorAction action = new HexMapEditorAction()
            {
                mode = MapEditorMode.BlockerPlacement,
                cell = cell,
                feature = feature,
                direction = dragDirection,
                callback = callback
            };
            _hexMapEditor.QueueHexMapEditorAction(action);
        }
        /// <summary>
        /// Places a blocker on a non-ghost cell above elevation 0 without a river, when it differs
        /// from the current blocker. Passing None here clears an existing blocker. Every other case
        /// only completes.
        /// </summary>
        public void SetBlocker(HexCell cell, HexCellFeature feature, HexDirection? dragDirection, Action finishedCallback = null)
        {
            if (!cell.IsGhostCell && cell.Elevation > 0 && !cell.HasRiver && cell.BlockerType != feature)
            {
                hexGrid.RemovePropsAndFeatures(cell); // also removes blockers
                
                // A dragged Mountain on a cell without a ridge links to the neighbor behind the
                // drag. Example: dragging east onto C uses C's west neighbor, sets C's ridge
                // direction toward it and spawns the ridge. That neighbor must exist, not be a
                // ghost, be above 0 and have no river.
                if (dragDirection != null && feature == HexCellFeature.Mountain && !cell.HasMountainRidge)
                {
                    HexCell otherCell = cell.GetNeighbor(((HexDirection)dragDirection).Opposite());
                    if(otherCell != null && !otherCell.IsGhostCell && otherCell.Elevation > 0 && !otherCell.HasRiver && cell.BlockerType != feature)
                    {
                        cell.SetMountainRidgeDirection(cell.GetDirection(otherCell));
                        hexGrid.SpawnMountainRidge(cell, otherCell);
                    }
                }
                // The blocker is recorded after the ridge. A None blocker skips spawning and only
                // redraws decorations.
                cell.SetBlocker(feature);

                if (feature != HexCellFeature.None)
                {
                    StartCoroutine(SpawnFeatureOrBlockerDelayed(cell, feature, () =>
                    {
                        StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                        {
                            List<HexCellData> modifiedCellData = new List<HexCellData>
                            {
                                cell.CellData
                            };
                            SaveModifiedCellDatas(modifiedCellData);
                            finishedCallback?.Invoke();
                        }));
                    }));
                }
                else
                {
                    StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                    {
                        List<HexCellData> modifiedCellData = new List<HexCellData>
                        {
                            cell.CellData
                        };
                        SaveModifiedCellDatas(modifiedCellData);
                        finishedCallback?.Invoke();
                    }));
                }
            }
            else
            {
                finishedCallback?.Invoke();
            }
        }
        
        /// <summary>
        /// Queues a SpecialPlacement action.
        /// </summary>
        public static void SetSpecialStatic(HexCell cell, Action callback = null)
        {
            HexMapEditorAction action = new HexMapEditorAction()
            {
                mode = MapEditorMode.SpecialPlacement,
                cell = cell,
                callback = callback
            };
            _hexMapEditor.QueueHexMapEditorAction(action);
        }
        /// <summary>
        /// Completes immediately without changing the cell, so SpecialPlacement actions only pass
        /// through the queue and run their callback.
        /// </summary>
        public void SetSpecial(HexCell cell, Action finishedCallback = null)
        {
            if (finishedCallback != null)
            {
                finishedCallback();
            }
        }
        
        /// <summary>
        /// Queues a river placement. ExecuteAction applies it from the neighbor opposite
        /// dragDirection into the given cell.
        /// </summary>
        public static void SetRiverStatic(HexCell cell, HexDirection dragDirection, Action callback = null)
        {
            HexMapEditorAction action = new HexMapEditorAction()
            {
                mode = MapEditorMode.RiverPlacement,
                cell = cell,
                direction = dragDirection,
                callback = callback
            };
            _hexMapEditor.QueueHexMapEditorAction(action);
        }
        /// <summary>
        /// Gives the cell an outgoing river toward dragDirection unless it already has exactly that
        /// one; ghost cells are skipped. The neighbor in that direction must exist, because its
        /// feature is read without a null check. Both cells lose their props, their forests are
        /// noted first and respawned afterward, and both cells are saved at the end.
        /// </summary>
        public void SetRiver (HexCell cell, HexDirection dragDirection, Action finishedCallback = null)
        {
            List<HexCellData> modifiedCellData = new List<HexCellData>();
            
            if (!cell.IsGhostCell)
            {
                if (!cell.HasOutgoingRiver || cell.OutgoingRiver != dragDirection)
			    {
				    modifiedCellData.Add(cell.CellData);
                    
                    HexCell otherCell = cell.GetNeighbor(dragDirection);
                    // The forest flags are read before prop removal, so the respawn stages know
                    // which cells had a forest.
                    bool respawnForest = cell.CurrentFeatureType == HexCellFeature.Forest;
                    bool respawnOtherForest = otherCell.CurrentFeatureType == HexCellFeature.Forest;
                    hexGrid.RemovePropsAndFeatures(cell);
                    hexGrid.RemovePropsAndFeatures(otherCell);

				    // The river data is set and redrawn before the transitions repaint, so the
				    // repaint sees the new river.
				    cell.SetOutgoingRiver(dragDirection);
				    hexGrid.RepaintRivers(cell);
                    
                    modifiedCellData.Add(otherCell.CellData);

                    // Second stage, for the neighbor: a forest respawn if it had one, then
                    // decorations, then one save for both cells and completion.
                    Action respawnOtherForestAction = () =>
                    {
                        if (respawnOtherForest)
                        {
                            StartCoroutine(SpawnFeatureOrBlockerDelayed(otherCell, HexCellFeature.Forest, () =>
                            {
                                StartCoroutine(SpawnDecorationsDelayed(otherCell, ()=> {SaveModifiedCellDatas(modifiedCellData); finishedCallback?.Invoke();}));
                                    
                            }));
                        }
                        else
                        {
                            StartCoroutine(SpawnDecorationsDelayed(otherCell,()=> {SaveModifiedCellDatas(modifiedCellData); finishedCallback?.Invoke();}));
                        }
                    };
                    // RepaintTransitions is called directly, not delayed. Its callback starts the
                    // main cell's forest or decorations and then the neighbor stage, so the save
                    // waits for every stage.
                    RepaintTransitions(cell, false, true, () =>
                    {
                        if (respawnForest)
                        {
                            StartCoroutine(SpawnFeatureOrBlockerDelayed(cell, HexCellFeature.Forest, () =>
                            {
                                respawnOtherForestAction();
                            }));
                        }   
                        else
                        {
                            StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                            {
                                respawnOtherForestAction();
                            }));
                        }
                    });
			    }
                else
                {
                    if (finishedCallback != null)
                    {
                        finishedCallback();
                    }
                }
            }
            else
            {
                if (finishedCallback != null)
                {
                    finishedCallback();
                }
            }
        }
        

        /// <summary>
        /// Queues removal of the river through a cell.
        /// </summary>
        public static void RemoveRiverStatic(HexCell cell, Action callback = null)
        {
            HexMapEditorAction action = new HexMapEditorAction()
            {
                mode = MapEditorMode.RiverRemovement,
                cell = cell,
                callback = callback
            };
            _hexMapEditor.QueueHexMapEditorAction(action);
        }
        /// <summary>
        /// Removes the river through the cell and redraws it and both river neighbors in a fixed
        /// order: main cell, outgoing neighbor, incoming neighbor, then one save and completion.
        /// Missing neighbors are skipped. A cell with no river only completes.
        /// </summary>
        public void RemoveRiver (HexCell cell, Action finishedCallback = null) 
        {
            List<HexCellData> modifiedCellData = new List<HexCellData>();

            if (cell.HasRiver)
		    {
                modifiedCellData.Add(cell.CellData);

                HexCell outgoingNeighbor = cell.GetNeighbor(cell.OutgoingRiver);
                HexCell incomingNeighbor = cell.GetNeighbor(cell.IncomingRiver);
                // The forest flags record which cells need a forest put back after prop removal.
                bool respawnForest = cell.CurrentFeatureType == HexCellFeature.Forest;
                bool respawnOutgoingForest = false;
                bool respawnIncomingForest = false;
                
                hexGrid.RemovePropsAndFeatures(cell);
                if (outgoingNeighbor != null)
                {
                    hexGrid.RemovePropsAndFeatures(outgoingNeighbor);
                    respawnOutgoingForest = outgoingNeighbor.CurrentFeatureType == HexCellFeature.Forest;
                    modifiedCellData.Add(outgoingNeighbor.CellData);
                }

                if (incomingNeighbor != null)
                {
                    hexGrid.RemovePropsAndFeatures(incomingNeighbor);
                    respawnIncomingForest = incomingNeighbor.CurrentFeatureType == HexCellFeature.Forest;
                    modifiedCellData.Add(incomingNeighbor.CellData);
                }
                
                
                
                // Final stage: the incoming neighbor's forest and decorations, or straight to
                // saving when there is no incoming neighbor. respawnIncomingForest can only be
                // true when that neighbor exists.
                Action respawnIncomingForestAction = () =>
                {
                    if (respawnIncomingForest)
                    {
                        StartCoroutine(SpawnFeatureOrBlockerDelayed(incomingNeighbor, HexCellFeature.Forest, () =>
                        {
                            StartCoroutine(SpawnDecorationsDelayed(incomingNeighbor, () =>
                            {
                                SaveModifiedCellDatas(modifiedCellData);
                                finishedCallback?.Invoke();
                            }));
                        }));
                    }
                    else
                    {
                        if (incomingNeighbor != null)
                        {
                            StartCoroutine(SpawnDecorationsDelayed(incomingNeighbor, () =>
                            {
                                SaveModifiedCellDatas(modifiedCellData);
                                finishedCallback?.Invoke();
                            }));
                        }
                        else
                        {
                           SaveModifiedCellDatas(modifiedCellData);
                           finishedCallback?.Invoke();
                        }
                    }
                };
                
                // Middle stage for the outgoing neighbor, which ends by running the incoming
                // stage.
                Action respawnOutgoingForestAction = () =>
                {
                    if (respawnOutgoingForest)
                    {
                        StartCoroutine(SpawnFeatureOrBlockerDelayed(outgoingNeighbor, HexCellFeature.Forest, () =>
                        {
                            StartCoroutine(SpawnDecorationsDelayed(outgoingNeighbor, () =>
                            {
                                respawnIncomingForestAction();
                            }));
                        }));
                    }
                    else
                    {
                        if (outgoingNeighbor != null)
                        {
                            StartCoroutine(SpawnDecorationsDelayed(outgoingNeighbor, () =>
                            {
                                respawnIncomingForestAction();
                            }));
                        }
                        else
                        {
                            respawnIncomingForestAction();
                        }
                    }
                }; 

                // The river data is removed and redrawn before the transitions repaint, so the
                // repaint sees the cell without a river.
                cell.RemoveRiver();
                hexGrid.RepaintRivers(cell);

                RepaintTransitions(cell, false, true, () =>
                {
                    if (respawnForest)
                    {
                        StartCoroutine(SpawnFeatureOrBlockerDelayed(cell, HexCellFeature.Forest, () =>
                        {
                            StartCoroutine(SpawnDecorationsDelayed(cell, ()=> respawnOutgoingForestAction()));
                        }));
                    }   
                    else
                    {
                        StartCoroutine(SpawnDecorationsDelayed(cell, respawnOutgoingForestAction));
                    }
                });
			}
            else
            {
                if (finishedCallback != null)
                {
                    finishedCallback();
                }
            }
        }

        /// <summary>
        /// Queues turning a cell into water of the given biome.
        /// </summary>
        public static void SetWaterStatic(HexCell cell, HexCellBiome waterBiome, Action callback = null)
        {
            HexMapEditorAction action = new HexMapEditorAction()
            {
                mode = MapEditorMode.WaterPlacement,
                cell = cell,
                biome = waterBiome,
                callback = callback
            };
            _hexMapEditor.QueueHexMapEditorAction(action);
        }
        
        /// <summary>
        /// Accepts only DeepWater, Ocean or LAKE; other biomes only complete. If the current biome
        /// differs, the cell drops to elevation 0 when above it, takes the water biome as both
        /// original and current, and has its base feature and blocker set to None. It redraws
        /// transitions and border cliffs, but not decorations.
        /// </summary>
        public void SetWater(HexCell cell, HexCellBiome waterBiome, Action finishedCallback = null)
        {
            if (waterBiome == HexCellBiome.DeepWater || waterBiome == HexCellBiome.Ocean || waterBiome == HexCellBiome.LAKE)
            {
                if (cell.CurrentBiome != waterBiome)
                {
                    hexGrid.RemovePropsAndFeatures(cell); // also removes blockers
                    // Only lowering happens here; a cell at or below 0 keeps its height.
                    if (cell.Elevation > 0)
                    {
                        cell.Elevation = 0;
                    }
                    cell.VertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(waterBiome, HexCellBiome.None);
                    cell.SetBiome(waterBiome);
                    cell.SetCurrentBiome(waterBiome);
                    cell.SetFeature(HexCellFeature.None);
                    cell.SetBlocker(HexCellFeature.None);

                    StartCoroutine(RepaintTransitionsDelayed(cell, true, true, () =>
                    {
                        if (cell.IsBorder)
                        {
                            StartCoroutine(RepaintBorderCliffsDelayed(cell, () =>
                            {
                                List<HexCellData> modifiedCellData = new List<HexCellData>
                                {
                                    cell.CellData
                                };
                                SaveModifiedCellDatas(modifiedCellData);
                                finishedCallback?.Invoke();
                            }));
                        }
                        else
                        {
                            List<HexCellData> modifiedCellData = new List<HexCellData>
                            {
                                cell.CellData
                            };
                            SaveModifiedCellDatas(modifiedCellData);
                            finishedCallback?.Invoke();
                        }
                    }));
                }
                else
                {
                    finishedCallback?.Invoke();
                }
            }
            else
            {
                finishedCallback?.Invoke();
            }
        }
        
        /// <summary>
        /// Queues ghosting or un-ghosting. In ExecuteAction the mode, not boolParam, decides which.
        /// </summary>
        public static void SetGhostCellStatic(HexCell cell, bool setGhost, Action callback = null)
        {
            HexMapEditorAction action = new HexMapEditorAction()
            {
                mode = setGhost ? MapEditorMode.Ghost : MapEditorMode.UnGhost,
                cell = cell,
                boolParam = setGhost,
                callback = callback
            };
            _hexMapEditor.QueueHexMapEditorAction(action);
        }
        
        /// <summary>
        /// Toggles the ghost state when it differs from setGhost. Ghosting is always allowed;
        /// un-ghosting is refused for map edge cells. Ghosting also removes any river. After the
        /// neighbor refresh, the cell refresh decides completion. Un-ghosting restores the current
        /// feature from the base feature through SetCurrentFeature. Ghosting saves and completes
        /// directly.
        /// </summary>
        public void SetGhostCell(HexCell cell, bool setGhost, Action finishedCallback = null)
        {
            if (cell.IsGhostCell != setGhost)
            {
                if (setGhost || (!setGhost && !cell.IsMapEdge))
                {
                    hexGrid.RemovePropsAndFeatures(cell);
                    if (setGhost && cell.HasRiver)
                    {
                        cell.RemoveRiver();
                        hexGrid.RepaintRivers(cell);
                    }

                    // The flag flips before the neighbors refresh, so they and the later repaints
                    // see the new state.
                    cell.IsGhostCell = setGhost;

                    StartCoroutine(RefreshNeighborsDelayed(cell, () =>
                    {
                        // These two coroutines are started without waiting, so they run alongside
                        // the cell refresh and don't delay completion.
                        StartCoroutine(RepaintTransitionsDelayed(cell, true, true, ()=>{}));
                        StartCoroutine(RepaintBorderCliffsDelayed(cell,()=>{}));

                        StartCoroutine(RefreshCellDelayed(cell, () =>
                        {
                            if (!setGhost)
                            {
                                // SetCurrentFeature receives the finished callback, so the queue
                                // advances when it finishes, including when it has nothing to
                                // change.
                                SetCurrentFeature(cell, cell.FeatureType, finishedCallback);
                            }
                            else
                            {
                                List<HexCellData> modifiedCellData = new List<HexCellData>
                                {
                                    cell.CellData
                                };
                                SaveModifiedCellDatas(modifiedCellData);
                                finishedCallback?.Invoke();
                            }
                        }));
                     
                    }));
                }
                else
                {
                    finishedCallback?.Invoke();
                }
            }
            else
            {
                finishedCallback?.Invoke();
            }
        }
        
        /// <summary>
        /// Runs directly instead of through the queue, so it can run while a queued edit on the
        /// same cell is still in progress.
        /// </summary>
        public static void RedrawPropsStatic(HexCell cell, Action callback = null)
        {
            _hexMapEditor.RedrawProps(cell, callback);
        }

        /// <summary>
        /// Removes and respawns the cell's current feature, or just redraws decorations when there
        /// is none. It changes no cell data and saves nothing.
        /// </summary>
        public void RedrawProps(HexCell cell, Action finishedCallback = null)
        {
            var cellFeatureType = cell.CurrentFeatureType;
            hexGrid.RemovePropsAndFeatures(cell); // also removes blockers

            if (cellFeatureType != HexCellFeature.None)
            {
                StartCoroutine(SpawnFeatureOrBlockerDelayed(cell, cell.CurrentFeatureType, () =>
                {
                    StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                    {
                        if (finishedCallback != null)
                        {
                            finishedCallback();
                        }
                    }));
                }));
            }
            else
            {
                StartCoroutine(SpawnDecorationsDelayed(cell, () =>
                {
                    if (finishedCallback != null)
                    {
                        finishedCallback();
                    }
                }));
            }
        }
        
        /// <summary>
        /// Waits one fixed update before spawning, which spaces out the visual stages; the callback
        /// then continues the chain.
        /// </summary>
        public IEnumerator SpawnFeatureOrBlockerDelayed (HexCell cell, HexCellFeature feature, Action callback = null)
        {
            yield return new WaitForFixedUpdate();
            hexGrid.SpawnFeatureOrBlocker(cell, feature, true, true);
            callback?.Invoke();
        }
        
        /// <summary>
        /// Delayed variant. It waits delaySec, or one fixed update when the delay is 0 or less,
        /// then spawns only if the cell still carries this feature (as current feature) or blocker.
        /// Otherwise it stops without calling back, which ends the chain.
        /// </summary>
        public IEnumerator SpawnFeatureOrBlockerDelayed (HexCell cell, HexCellFeature feature, float delaySec, Action callback = null)
        {
            if (delaySec > 0)
            {
                yield return new WaitForSeconds(delaySec);
            }
            else
            {
                yield return new WaitForFixedUpdate();
            }

            if (feature.IsFeature() && cell.CurrentFeatureType == feature)
            {
                hexGrid.SpawnFeatureOrBlocker(cell, feature, true, true);
                callback?.Invoke();
            }
            else if (feature.IsBlocker() && cell.BlockerType == feature)
            {
                hexGrid.SpawnFeatureOrBlocker(cell, feature, true, true);
                callback?.Invoke();
            }
            
        }
        
        /// <summary>
        /// Redraws decorations for the cell's current biome, read after the wait.
        /// </summary>
        public IEnumerator SpawnDecorationsDelayed (HexCell cell, Action callback = null)
        {
            yield return new WaitForFixedUpdate();
            hexGrid.SpawnCellDecorations(cell, cell.CurrentBiome);
            callback?.Invoke();
        }
        
        /// <summary>
        /// Same as above with an optional delay; at 0 or less it waits one fixed update.
        /// </summary>
        public IEnumerator SpawnDecorationsDelayed (HexCell cell, float delaySec, Action callback = null)
        {
            if (delaySec > 0)
            {
                yield return new WaitForSeconds(delaySec);
            }
            else
            {
                yield return new WaitForFixedUpdate();
            }

            hexGrid.SpawnCellDecorations(cell, cell.CurrentBiome);
            callback?.Invoke();
        }

        /// <summary>
        /// Coroutine wrapper, so the transition repaint starts one fixed update later. Its callback
        /// is handed on to RepaintTransitions.
        /// </summary>
        public IEnumerator RepaintTransitionsDelayed(HexCell cell, bool updateNeighborProps = false, bool forceRepaint = true, Action callback = null)
        {
            yield return new WaitForFixedUpdate();
            RepaintTransitions(cell, updateNeighborProps, forceRepaint, callback);
        }
        
        public IEnumerator RepaintBorderCliffsDelayed (HexCell cell, Action callback = null)
        {
            yield return new WaitForFixedUpdate();
            RepaintBorderCliffs(cell);
            callback?.Invoke();
        }
        
        /// <summary>
        /// With no delay there is no yield before the check, so at delaySec 0 the colour is set and
        /// the callback runs inside StartCoroutine itself. The colour blends the cell's original
        /// biome with the current one. If the current biome no longer matches, nothing happens and
        /// the callback is skipped.
        /// </summary>
        public IEnumerator SetVertexColorDelayed (HexCell cell, HexCellBiome currentBiome, float delaySec, Action callback = null)
        {
            if (delaySec > 0)
            {
                yield return new WaitForSeconds(delaySec);
            }
            
            if (cell.CellData.currentBiome == currentBiome)
            {
                cell.VertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cell.CellData.biome, currentBiome);
                callback?.Invoke();
            }
        }
        
        /// <summary>
        /// Refreshes the cell one fixed update later, then continues.
        /// </summary>
        public IEnumerator RefreshCellDelayed (HexCell cell, Action callback = null)
        {
            yield return new WaitForFixedUpdate();
            cell.Refresh();
            callback?.Invoke();
        }
        
        /// <summary>
        /// Refreshes all existing neighbors one fixed update later, then continues.
        /// </summary>
        public IEnumerator RefreshNeighborsDelayed (HexCell cell, Action callback = null)
        {
            yield return new WaitForFixedUpdate();
            RefreshNeighbors(cell);
            callback?.Invoke();
        }
        
        /// <summary>
        /// Redraws the cell's rivers one fixed update later, then continues.
        /// </summary>
        public IEnumerator RepaintRiversDelayed (HexCell cell, Action callback = null)
        {
            yield return new WaitForFixedUpdate();
            hexGrid.RepaintRivers(cell);
            callback?.Invoke();
        }

        /// <summary>
        /// Static access that runs at once instead of through the queue.
        /// </summary>
        public static void RepaintTransitionsStatic(HexCell cell, bool updateNeighborProps = false, bool forceRepaint = true, Action callback = null)
        {
            _hexMapEditor.RepaintTransitions(cell, updateNeighborProps, forceRepaint, callback);
        }
        /// <summary>
        /// repaints a hex cell in its current elevation and height and does the same for all its neighbors.
        /// To only repaint a cell see: hexGrid.RepaintHexCell
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="callback"></param>
        public void RepaintTransitions(HexCell cell, bool updateNeighborPropsIfUnbuilt = false, bool forceRepaint = true, Action callback = null)
        {
            // The forest is noted before RemoveProps so it can be respawned once the neighbors are
            // done.
            bool respawnForest = cell.CurrentFeatureType == HexCellFeature.Forest;
            hexGrid.RemoveProps(cell);
            // The main cell is repainted at once; its forest and decorations come back only in
            // continueWithMainCell.
            hexGrid.RepaintAllTransitions(cell, forceRepaint, null);
            
            Action continueWithMainCell = () =>
            {
                if (respawnForest)
                {
                    StartCoroutine(SpawnFeatureOrBlockerDelayed(cell, HexCellFeature.Forest, () =>
                    {
                        StartCoroutine(SpawnDecorationsDelayed(cell, callback));
                    }));
                }
                else
                {
                    StartCoroutine(SpawnDecorationsDelayed(cell, callback));
                }
            };
            
            // Each not-null neighbor is repainted, and whichever branch handles the last neighbor
            // in the list, matched by coordinates, triggers continueWithMainCell. Example: with
            // six neighbors and the flag false, each gets RepaintAllTransitions with a callback,
            // and only the sixth's callback continues the main cell. With no neighbors it
            // continues at once.
            var neighbors = cell.GetAllNotNullNeighbors();
            if (neighbors.Count == 0)
            {
                continueWithMainCell?.Invoke();
                return;
            }

            for (int i = 0; i < neighbors.Count; i++)
            {
                int index = i; // --> neighbor doesn't find the collection if used in StartCoroutine
                HexCell neighbor = neighbors[index];
                // Recomputed on each pass, but it is always the last neighbor's coordinates.
                HexCoordinates lastCellCoords = neighbors[neighbors.Count - 1].Coordinates;

                // --> repainting should happen if its not ghost cell or half or third cell - they repaint when new cells are attached.
                if ((!neighbors[index].IsGhostCell ||  neighbors[index].IsHalfOrThirdCell) && updateNeighborPropsIfUnbuilt)
                {
                    // The neighbor's forest is noted before its props are removed, so the unbuilt
                    // branch below can put it back.
                    bool respawnNeighborForest = neighbors[i].CurrentFeatureType == HexCellFeature.Forest;
                    hexGrid.RemoveProps(neighbors[index]);
                    hexGrid.RepaintAllTransitions(neighbors[index], forceRepaint, null);
                    
                    // Given the outer test, this branch is taken when the neighbor is not unbuilt.
                    // Its props are not respawned here, and only the last neighbor triggers the
                    // main-cell step.
                    if ((neighbors[index].IsGhostCell &&  !neighbors[index].IsHalfOrThirdCell) || !neighbors[index].IsUnbuilt)
                    {
                        if (neighbor.Coordinates.Equals(lastCellCoords))
                        {
                            continueWithMainCell?.Invoke();
                        }
                    }
                    else
                    {
                        // Unbuilt neighbors get their decorations back, and a forest if they had
                        // one, before the last-neighbor check.
                        StartCoroutine(SpawnDecorationsDelayed(neighbor, () => 
                        {
                            if (respawnNeighborForest)
                            {
                                StartCoroutine(SpawnFeatureOrBlockerDelayed(neighbor, HexCellFeature.Forest, () =>
                                {
                                    if (neighbor.Coordinates.Equals(lastCellCoords))
                                    {
                                        continueWithMainCell?.Invoke();
                                    }
                                }));
                            }
                            else
                            {
                                if (neighbor.Coordinates.Equals(lastCellCoords))
                                {
                                    continueWithMainCell?.Invoke();
                                }
                            }
                        }));
                    }
                }
                else
                {
                    // Neighbors whose props aren't touched (pure ghosts, or any neighbor when the
                    // flag is false) only repaint transitions and use the grid's callback for the
                    // last-neighbor check.
                    hexGrid.RepaintAllTransitions(neighbors[index], forceRepaint, () =>
                    {
                        if (neighbor.Coordinates.Equals(lastCellCoords))
                        {
                            continueWithMainCell?.Invoke();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Delegates the border cliff redraw for this cell to the grid.
        /// </summary>
        public void RepaintBorderCliffs(HexCell cell)
        {
            hexGrid.RepaintAllBorderCliffs(cell);
        }

        public void RefreshNeighbors(HexCell cell)
        {
            // Null slots in the neighbors array are skipped; each existing neighbor is refreshed.
            foreach (HexCell neighbor in cell.neighbors)
            {
                if (neighbor != null)
                {
                    neighbor.Refresh();
                }
            }
        }
        }
}
