/*
 * Builds a hex map by wave function collapse. CreateMap sets the grid to chunkCount*4 cells per
 * side and may build an island mask texture. CreateCells then prepares the WFC helpers, rolls
 * random elevations for each cell and runs CreateCellsTask. That task retries the collapse up to
 * maxGenerationTries times before instantiating and linking HexCells and calling onMapCreated. The
 * solved slots are kept in a field, and later SetBiomes turns each slot's remaining module into a
 * biome, blocker and elevation. SetFeatures then rolls features for cells that are not ghost
 * cells.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TerraScape.WFC.Test.Hexagons;
using TerraScape.WFC.Test.Hexagons.Map;
using UnityEngine;
using TerraScape.Configs;
using TerraScape.Utilities;

namespace TerraScape.Map
{
    public class WFCMapGeneration : MapGeneration
    {
        [SerializeField] private CollapseStyle collapseStyle = CollapseStyle.ByNeighborCount;
        [SerializeField] private NeighborCountStyle neighborCountStyle = NeighborCountStyle.All;
        [SerializeField] private bool makeOuterSlotsWater = true;
        /// <summary>
        /// Number of collapse attempts before generation gives up and logs an error.
        /// </summary>
        [SerializeField] private int maxGenerationTries = 5;
        /// <summary>
        /// Controls both building the mask texture and marking ghost cells in CreateCellData.
        /// </summary>
        [SerializeField] private bool useMaskMap = true;

        [SerializeField] private ModuleInfos moduleInfos;
        [SerializeField] private BiomeInfos biomeInfos;
        [Header("Debug")]
        [SerializeField] private bool log = false;

        /// <summary>
        /// Result of the last successful collapse, or null if every attempt failed. SetBiomes pairs
        /// slots[i] with cells[i], where the cells are built row by row (z outer, x inner).
        /// </summary>
        private Slot[] slots;
        /// <summary>
        /// Cells per side of the square grid, set in CreateMap as chunkCount * 4.
        /// </summary>
        private int cellCount;

        /// <summary>
        /// Rolled once per cell in CreateCells so that SetBiomes reads fixed elevations by cell
        /// index.
        /// </summary>
        private int[] randomsRange13;
        private int[] randomsRange24;
        private int[] randomsRange34;

        private List<Module> allPossibleModules = new List<Module>();

        /// <summary>
        /// Created in Start and handed to WFCFunctions and every WaitOrCancel call.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        private void Start()
        {
            cancellationTokenSource = new CancellationTokenSource();
        }

        public override HexCell[] CreateMap(HexCell cellPrefab, Action<int, int, int, HexCell> onCellCreated, Action<HexCell[]> onMapCreated)
        {
            int cc = chunkInfo.chunkCount;
            int chunkCount = cc;
            cellCount = chunkCount * 4;
            // A mask already present is reused; a new one is built only when masking is on and
            // none exists.
            if (useMaskMap && islandMaskMap == null)
            {
                islandMaskMap = new Texture2D(cellCount, cellCount);
                islandMaskMap.filterMode = FilterMode.Point;
                islandMaskMap.wrapMode = TextureWrapMode.Clamp;
                islandMaskMap.name = "Map Mask";
                // The mask is cellCount square and depends on the seed, the shape config and the
                // curve offset. CreateCellData reads its red channel.
                islandMaskMap = CreateMaskMap(cellCount, cellCount, hashedSeed, mapShapeConfig, mapData.normalizedCurveOffset);
                islandMaskMap.Apply();
            }
            return CreateCells(cellPrefab, chunkCount, onCellCreated, onMapCreated);
        }

        public override void DestroyMap()
        {

        }


        /// <summary>
        /// Creates the cells by calculating their data with the help of the Texture2D Map from GenerateMap(), then spawns the gameobjects.
        /// </summary>
        /// <param name="cellPrefab">The cell prefab.</param>
        /// <param name="chunkCount">The chunk count.</param>
        /// <param name="onCellCreated">The on cell created callback, x, z, cell.</param>
        /// <param name="onMapCreated">The on map created.</param>
        /// <returns></returns>
        public HexCell[] CreateCells(HexCell cellPrefab, int chunkCount, Action<int, int, int, HexCell> onCellCreated, Action<HexCell[]> onMapCreated)
        {
            // Both WFC helpers are initialized here, before CreateCellsTask computes the slot
            // order and resets defaults.
            WFCHelper.InitializeHelper(cellCount, true, biomeInfos);
            WFCFunctions.Initialize(cellCount, moduleInfos, biomeInfos, neighborCountStyle, log, 3, 0, 0, null, null, cancellationTokenSource);

            HexCell[] cells = new HexCell[cellCount * cellCount];
            randomsRange13 = new int[cellCount * cellCount];
            randomsRange24 = new int[cellCount * cellCount];
            randomsRange34 = new int[cellCount * cellCount];
            // One entry per cell: 8 cells per side gives 64 entries in each array.
            for (int i = 0; i < cellCount * cellCount; i++)
            {
                randomsRange13[i] = Helper.RandomRange(1, 3);
                randomsRange24[i] = Helper.RandomRange(2, 4);
                randomsRange34[i] = Helper.RandomRange(3, 4);
            }

            // Results reach the caller through the onCellCreated and onMapCreated callbacks.
            CreateCellsSync(cellPrefab, chunkCount, cellCount, makeOuterSlotsWater, onCellCreated, onMapCreated);
            return cells;
        }

        private void CreateCellsSync(HexCell cellPrefab, int chunkCount, int cellCount, bool makeOuterSlotsWater, Action<int, int, int, HexCell> onCellCreated, Action<HexCell[]> onMapCreated)
        {
             TaskHelper.LogExceptions(TaskHelper.WaitOrCancel(CreateCellsTask(cellPrefab, chunkCount, cellCount, this.makeOuterSlotsWater, onCellCreated, onMapCreated), cancellationTokenSource));
        }

        private void CreateCellsAsync(HexCell cellPrefab, int chunkCount, int cellCount, bool makeOuterSlotsWater, Action<int, int, int, HexCell> onCellCreated, Action<HexCell[]> onMapCreated)
        {
             _ = Task.Run(() => TaskHelper.LogExceptions(TaskHelper.WaitOrCancel(CreateCellsTask(cellPrefab, chunkCount, cellCount, this.makeOuterSlotsWater, onCellCreated, onMapCreated), cancellationTokenSource)));
        }

        private async Task CreateCellsTask(HexCell cellPrefab, int chunkCount, int cellCount, bool makeOuterSlotsWater, Action<int, int, int, HexCell> onCellCreated, Action<HexCell[]> onMapCreated)
        {
            // The collapse order is computed once and reused by every attempt.
            List<int> slotOrder = WFCHelper.CalculateOrder(collapseStyle, makeOuterSlotsWater);
            Debug.LogFormat("## WFC - STARTING MAP GEN...");
            for (int i = 0; i < maxGenerationTries; i++)
            {
                Debug.LogFormat("## WFC - SLOT GEN INIT FOR LOOP {0}...", i + 1);
                // Each attempt resets the WFC state, places predefined slots and then collapses
                // the rest in slotOrder. A null result means failure and starts another attempt.
                WFCFunctions.InitializeDefaults(cellCount);
                Debug.LogFormat("## WFC - SLOT GEN LOOP {0}...", i + 1);
                await TaskHelper.LogExceptions(TaskHelper.WaitOrCancel(WFCFunctions.CreatePredefinedSlotsAsync(makeOuterSlotsWater, null), cancellationTokenSource));
                Slot[] returnSlots = await WFCFunctions.CreateSlotsAsync(slotOrder);
                slots = returnSlots;
                if (slots != null)
                {
                    break;
                }
            }

            // If all attempts fail, no cells are created and onMapCreated is never called.
            if (slots != null)
            {
                Debug.LogFormat("## WFC - CREATING CELLS...");
                HexCell[] cells = CreateHexCells(cellPrefab, cellCount, chunkCount, onCellCreated);
                onMapCreated?.Invoke(cells);
                Debug.LogFormat("## WFC - MAP GEN DONE");
            }
            else
            {
                Debug.LogErrorFormat("## WFC - SLOTS INVALID!");
            }
        }

        /// <summary>
        /// Creates cells row by row and links each new cell to neighbours already created. W is the
        /// previous cell in the row. In even rows SE is the cell directly below and SW is one left
        /// of it; in odd rows SW is directly below and SE is one right of it. For example, with 8
        /// cells per side, x=3,z=2 (index 19) gets W 18, SE 11 and SW 10.
        /// </summary>
        public HexCell[] CreateHexCells(HexCell cellPrefab, int cellCount, int chunkCount, Action<int, int, int, HexCell> onCellCreated)
        {
            HexCell[] cells = new HexCell[slots.Length];
            int slotIndex = 0;

            for (int z = 0; z < cellCount; z++)
            {
                for (int x = 0; x < cellCount; x++)
                {
                    HexCellData cellData = CreateCellData(chunkCount, x, z);
                    HexCell cell = CreateCell(cellPrefab, cellData, x, z);

                    //Connect Neighbours
                    if (x > 0)
                    {
                        cell.SetNeighbor(HexDirection.W, cells[slotIndex - 1]);
                    }
                    if (z > 0)
                    {
                        if ((z & 1) == 0)
                        {
                            cell.SetNeighbor(HexDirection.SE, cells[slotIndex - cellCount]);
                            // The left edge of an even row has no SW neighbour.
                            if (x > 0)
                            {
                                cell.SetNeighbor(HexDirection.SW, cells[slotIndex - cellCount - 1]);
                            }
                        }
                        else
                        {
                            cell.SetNeighbor(HexDirection.SW, cells[slotIndex - cellCount]);
                            // The right edge of an odd row has no SE neighbour.
                            if (x < cellCount - 1)
                            {
                                cell.SetNeighbor(HexDirection.SE, cells[slotIndex - cellCount + 1]);
                            }
                        }
                    }

                    // The callback receives chunkCount first, then x and z.
                    onCellCreated?.Invoke(chunkCount, x, z, cell);
                    cells[slotIndex] = cell;
                    slotIndex++;
                }
            }
            return cells;
         }


        /// <summary>
        /// Creates the data for the hex cell.
        /// </summary>
        /// <param name="chunkCount">The chunk count.</param>
        /// <param name="x">The x.</param>
        /// <param name="z">The z.</param>
        /// <returns>The cell's data.</returns>
        private HexCellData CreateCellData(int chunkCount, int x, int z)
        {
            HexCoordinates coordinates = HexCoordinates.FromOffsetCoordinates(x, z);
            int xCoord = (coordinates.X - coordinates.Y) / 2;
            int elevation = 1;
            bool isGhostCell = false;
            HexCellBiome cellBiome = HexCellBiome.Land;

            if (useMaskMap)
            {
                // A cell becomes a deep-water ghost cell if its mask pixel is not full red or it
                // lies on the border. With chunkCount 2 (8 cells per side), Z or xCoord equal to
                // 0, or 7 and above, counts as border. With masking off, no cell is a ghost.
                if (islandMaskMap.GetPixel(x, z).r < 1f || coordinates.Z >= (chunkCount * 4) - 1 || xCoord >= (chunkCount * 4) - 1 || coordinates.Z < 1 || xCoord < 1)
                {
                    isGhostCell = true;
                    cellBiome = HexCellBiome.DeepWater;
                }
            }

            HexCellData data = new HexCellData
            {
                coordinates = coordinates,
                elevation = elevation,
                isGhostCell = isGhostCell,
                biome = cellBiome,
                currentBiome = cellBiome,
                vertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cellBiome, HexCellBiome.Land)
            };
            return data;
        }

        /// <summary>
        /// Creates the actual cell gameobject (cellPrefab)
        /// </summary>
        /// <param name="cellPrefab">The cell prefab.</param>
        /// <param name="cellData">The cell data.</param>
        /// <param name="x">The x.</param>
        /// <param name="z">The z.</param>
        /// <returns>The generated cell.</returns>
        private HexCell CreateCell(HexCell cellPrefab, HexCellData cellData, int x, int z)
        {
            Vector3 position;
            // Odd rows shift by half a cell: z=3 gives 3*0.5 - 1 = 0.5, while z=2 gives 0. For
            // x=2,z=3 this gives about 43.30 on x and 45 on z.
            position.x = (x + z * 0.5f - z / 2) * 17.320507f;
            position.y = 0f;
            position.z = z * 15f;

            // The instance is parented to this generator, then initialized before its prop spawn
            // positions are set.
            HexCell cell = Instantiate(cellPrefab, transform);

            cell.Intitialize(cellData, position);
            cell.InitPropSpawnPositions();

            return cell;
        }

        /// <summary>
        /// Sets the biomes on the cells.
        /// </summary>
        /// <param name="cells">The cells.</param>
        public override HexCell[] SetBiomes(HexCell[] cells, HexGrid hexGrid)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                List<Module> leftOverModules = slots[i].GetPossibleModulesList();
                // Only a slot reduced to exactly one module counts as collapsed; any other count
                // becomes deep water.
                if (leftOverModules.Count == 1)
                {
                    BiomeInfo newBiome = biomeInfos.GetBiomeInfo(leftOverModules[0].biome);
                    HexCellBiome cellBiome = HexCellBiome.DeepWater;
                    HexCellFeature cellFeature = HexCellFeature.None;
                    HexCellFeature cellBlocker = HexCellFeature.None;
                    int elevation = 1;
                    // Unlisted biomes keep deep water at elevation 1. SnowForest is a forest with
                    // a Mountain blocker. Water and Hills use elevation 0, and the others use the
                    // random rolls made for this cell index.
                    switch (newBiome.biome)
                    {
                        case Biome.Grasslands:
                            cellBiome = HexCellBiome.GrasslandsA;
                            elevation = randomsRange13[i];
                            break;
                        case Biome.Sand:
                            cellBiome = HexCellBiome.SandA;
                            elevation = 1;
                            break;
                        case Biome.Forest:
                            cellBiome = HexCellBiome.Forest;
                            elevation = randomsRange24[i];
                            break;
                        case Biome.SnowForest:
                            cellBiome = HexCellBiome.Forest;
                            cellBlocker = HexCellFeature.Mountain;
                            elevation = randomsRange34[i];
                            break;
                        case Biome.Water:
                            cellBiome = HexCellBiome.ShallowWater;
                            elevation = 0;
                            break;
                        case Biome.Dried:
                            cellBiome = HexCellBiome.GrasslandsA;
                            cellFeature = HexCellFeature.Ruin;
                            elevation = randomsRange13[i];
                            break;
                        case Biome.Hills:
                            cellBiome = HexCellBiome.Hills;
                            elevation = 0;
                            break;
                        default:
                            break;
                    }
                    cells[i].SetBiome(cellBiome);
                    // Ghost cells keep the base biome but show deep water, and their feature,
                    // blocker and elevation are left unchanged.
                    if(!cells[i].IsGhostCell)
                    {
                        cells[i].SetCurrentBiome(cellBiome);
                        cells[i].SetFeature(cellFeature);
                        cells[i].SetCurrentFeature(cellFeature);
                        cells[i].SetBlocker(cellBlocker);
                        cells[i].SetElevation(elevation);
                    }
                    else
                    {
                        cells[i].SetCurrentBiome(HexCellBiome.DeepWater);
                    }
                }
                else
                {
                    cells[i].SetBiome(HexCellBiome.DeepWater);
                    cells[i].SetCurrentBiome(HexCellBiome.DeepWater);
                }

            }
            return cells;
        }

        /// <summary>
        /// Sets the mountains.
        /// </summary>
        /// <param name="cells">The cells.</param>
        public override HexCell[] SetMountains(HexCell[] cells)
        {
            // Returns the cells unchanged so the generation chain can go on.
            return cells;
        }

        /// <summary>
        /// Sets the features spawned on the map in cell iteration.
        /// </summary>
        /// <param name="cells"></param>
        /// <returns>Returns the cells, so that this can be uses as part of a chain command of the map generation.</returns>
        public override HexCell[] SetFeatures(HexCell[] cells)
        {
            for (int j = 0; j < cells.Length; j++)
            {
                HexCell cell = cells[j];
                MapFeature featureChosen = null;
                // Only shapes whose enum value is below 1000 get features, and only on non-ghost
                // cells that have no feature yet. Blockers do not prevent this.
                if( (int)mapShapeConfig.mapShape < 1000 && !cell.IsGhostCell && cell.FeatureType == HexCellFeature.None)
                {
                    //Create spawnable feature list, watersource and mountain
                    Dictionary<int, List<MapFeature>> featuresTemp = Configurations._configs.mapFeatures.GetSpawnableFeaturesTypesForBiomeAndBlocker(cell.CurrentBiome, cell.BlockerType);
                    if (featuresTemp.Count > 0)
                    {
                        // Priority keys are tried from 5 down to 1, and the first key that yields
                        // a pick wins. For example, with {5:[A], 2:[B,C]}, A rolls first; if it
                        // fails, B and C each roll, and one survivor is picked at random.
                        for (int i = 5; i >= 1 && featureChosen == null; i--)
                        {
                            List<MapFeature> mapFeaturesList;
                            if (featuresTemp.TryGetValue(i, out mapFeaturesList))
                            {
                                if (mapFeaturesList.Count > 1)
                                {
                                    List<MapFeature> possibleFeaturesToSpawn = new List<MapFeature>();
                                    for (int k = 0; k < mapFeaturesList.Count; k++)
                                    {
                                        // Ruins are never chosen here; each other candidate passes
                                        // its own spawn-chance roll independently.
                                        if (mapFeaturesList[k].FeatureType != HexCellFeature.Ruin && Helper.ChanceNormalizedToBool(mapInfo.GetFeatureSpawnChanceByType(mapFeaturesList[k].FeatureType)))
                                        {
                                            possibleFeaturesToSpawn.Add(mapFeaturesList[k]);
                                        }
                                    }
                                    if (possibleFeaturesToSpawn.Count > 0)
                                    {
                                        int index = Helper.RandomRange(0, possibleFeaturesToSpawn.Count);
                                        featureChosen = possibleFeaturesToSpawn[index];
                                    }
                                }
                                else if (mapFeaturesList.Count == 1 && mapFeaturesList[0].FeatureType != HexCellFeature.Ruin && Helper.ChanceNormalizedToBool(mapInfo.GetFeatureSpawnChanceByType(mapFeaturesList[0].FeatureType)))
                                {
                                    featureChosen = mapFeaturesList[0];
                                }
                            }
                        }
                    }
                    if (featureChosen != null)
                    {
                        // A blocker feature sets only the blocker; any other feature sets both the
                        // feature and the current feature.
                        if (featureChosen.IsBlocker)
                        {
                            cell.SetBlocker(featureChosen.FeatureType);
                        }
                        else
                        {
                            cell.SetFeature(featureChosen.FeatureType);
                            cell.SetCurrentFeature(featureChosen.FeatureType);
                        }
                    }
                }
            }
           return cells;
        }
    }
}
