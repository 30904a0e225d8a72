/*
 * Builds a square hex map, four cells per chunk per side, taking elevation from the red channel of
 * a heightmap texture and the playable outline from a mask texture. It then layers water and land
 * biomes, biome clusters, mountain blockers and random features on top. Two parallel pipelines do
 * this: one on instantiated HexCell objects (CreateMap, SetBiomes, SetMountains, SetFeatures) and
 * one on plain HexCellData records linked by coordinates (CreateCellDatas, SetBiomeDatas,
 * SetMountainCellDatas, SetFeatureDatas). InitializeMapData must run before cells or records are
 * created, because both read heightMap and islandMaskMap. In each pipeline water biomes come
 * before land biomes, and the cluster passes run grass, thicket, then swamp, because each later
 * pass spawns on biomes the earlier ones produce.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Map
{
    /// <summary>
    /// Fields such as chunkInfo, mapInfo, mapShapeConfig, islandMaskMap, hashedSeed, mapData,
    /// maxLakeSize and maxMountainNeighborCount are not declared here, so they come from the
    /// MapGeneration base class.
    /// </summary>
    public class HeightmapMapGeneration : MapGeneration
    {
        /// <summary>
        /// Source of elevation: CreateCellData reads only the red channel of each pixel and scales
        /// it by elevationScale. If this is null when InitializeMapData runs, a quantized Perlin
        /// noise texture of mapSizeX by mapSizeZ pixels is generated and stored here, and it stays
        /// until DestroyMap clears it.
        /// </summary>
        [Header("Height Map Generation")]
        [Space(20)]
        public Texture2D heightMap;

        /// <summary>
        /// Written by CalculateNoise; it holds the landscape curve values sampled from the radial
        /// gradient, before the Perlin noise is multiplied in.
        /// </summary>
        public Texture2D landscapeMap;

        /// <summary>
        /// Whole-number elevation added after the heightmap value is scaled. InitializeMap sets it
        /// from MapData, and InitializeMapData replaces it with the config value when the
        /// height-map configs are not on defaults. Ghost cells never receive it and stay at
        /// elevation 1.
        /// </summary>
        [SerializeField]
        private int heightMapElevationOffset = 0;

        #region GRASS

        /// <summary>
        /// Upper bound on grass cluster centres per map. Placement also stops after 100 random
        /// picks or when no candidates remain, so fewer clusters may appear.
        /// </summary>
        [Header("Grass")]

        [SerializeField]
        private int grassClustersMaxCount = 10;

        /// <summary>
        /// Grass cluster extent. Rings 1 through grassClusterRange - 1 around the centre are tried,
        /// so the default 8 covers up to seven rings.
        /// </summary>
        [SerializeField]
        private int grassClusterRange = 8;

        /// <summary>
        /// Falloff of the conversion chance by position within a ring. The j-th coordinate of a
        /// ring converts with chance 1 - j * 0.05, so position 4 gets 0.8 and position 20 or later
        /// gets 0.
        /// </summary>
        [SerializeField]
        private float grassClusterChanceDecreasePerRange = 0.05f;

        /// <summary>
        /// A ROCKY cell becomes a grass centre candidate only with at least this many neighbours in
        /// the spawn biomes. The data path counts the six ring-one coordinates, so the default 6
        /// requires all of them to be ROCKY.
        /// </summary>
        [SerializeField]
        private int minGrassClusterCenterNeighborBiomeCells = 6;

        #endregion

        #region THICKET

        /// <summary>
        /// Thicket clusters may replace ROCKY or GRASSLAND cells, which includes grass placed by
        /// the grass pass just before.
        /// </summary>
        [Header("Thicket")]

        [SerializeField]
        private int thicketClustersMaxCount = 10;

        /// <summary>
        /// Thicket clusters try rings 1 to 3 around their centre.
        /// </summary>
        [SerializeField]
        private int thicketClusterRange = 4;

        /// <summary>
        /// With 0.1 falloff the chance reaches 0 from the tenth coordinate of a ring onward. Ring 2
        /// (12 cells) and ring 3 (18 cells) therefore only convert in their first ten positions.
        /// </summary>
        [SerializeField]
        private float thicketClusterChanceDecreasePerRange = 0.1f;

        /// <summary>
        /// Neighbour threshold for thicket centres; neighbours count when they are ROCKY or
        /// GRASSLAND.
        /// </summary>
        [SerializeField]
        private int minThicketClusterCenterNeighborBiomeCells = 3;
        #endregion

        #region SWAMP

        /// <summary>
        /// Swamps spawn only on GRASSLAND. Unlike grass and thicket, each converted ring cell must
        /// already touch a SWAMP cell, so a swamp grows outward in one connected patch.
        /// </summary>
        [Header("Swamp")]

        [SerializeField]
        private int swampClustersMaxCount = 5;

        /// <summary>
        /// Swamp clusters try rings 1 and 2.
        /// </summary>
        [SerializeField]
        private int swampClusterRange = 3;

        /// <summary>
        /// Per-position chance falloff for swamp ring cells. Position 5 of a ring converts with
        /// chance 0.5.
        /// </summary>
        [SerializeField]
        private float swampClusterChanceDecreasePerRange = 0.1f;

        /// <summary>
        /// Neighbour threshold for swamp centres, counted over GRASSLAND neighbours only.
        /// </summary>
        [SerializeField]
        private int minSwampClusterCenterNeighborBiomeCells = 4;

        #endregion

        #region MapGen Values

        /// <summary>
        /// The fields below and the cluster fields above, except the three minimum-neighbour
        /// counts, are replaced by HeightMapGenConfigs when useDefaults is off. noiseMapScale sets
        /// the span of Perlin space across the map: pixel x samples offsetX + x / width *
        /// noiseMapScale, so 6 covers six noise units edge to edge.
        /// </summary>
        [Header("Heightmap Gen Values - Can be overidden in Maps")]

        [SerializeField]
        private float noiseMapScale = 6f;

        /// <summary>
        /// Multiplier on the raw Perlin value, applied before the landscape curve shapes it and
        /// before quantization.
        /// </summary>
        [SerializeField]
        private float heightMapScale = 1f;

        /// <summary>
        /// Turns a heightmap red value into elevation steps. For example, red 0.6 at scale 5
        /// truncates to 3, and the offset is added after that.
        /// </summary>
        [SerializeField]
        private float elevationScale = 5f;

        /// <summary>
        /// A ROCKY cell at elevation 1 becomes BEACHFRONT once at least this many of its neighbours
        /// are SEA.
        /// </summary>
        [SerializeField]
        private int minSeaTilesForCoast = 2;

        #endregion

        /// <summary>
        /// Copies the map's elevation offset before the base initialization runs. InitializeMapData
        /// may later overwrite it from the height-map configs.
        /// </summary>
        public override void InitializeMap(MapData mapData, int hashedSeed)
        {
            heightMapElevationOffset = mapData.elevationOffset;

            base.InitializeMap(mapData, hashedSeed);
        }

        /// <summary>
        /// First stage of the cell-object pipeline. It prepares the textures, instantiates and
        /// links the cells, then hands the array to onMapCreated before returning it. Biomes,
        /// mountains and features are applied by the separate overrides below.
        /// </summary>
        public override HexCell[] CreateMap(HexCell cellPrefab, Action<int, int, int, HexCell> onCellCreated, Action<HexCell[]> onMapCreated)
        {
            InitializeMapData();

            HexCell[] cells = CreateCells(cellPrefab, onCellCreated);

            onMapCreated?.Invoke(cells);

            return cells;
        }

        /// <summary>
        /// Resolves generation settings and makes sure both textures exist. River and lake limits
        /// are copied whenever mapInfo is set; the height-map settings and custom textures are used
        /// only when useDefaults is off.
        /// </summary>
        public void InitializeMapData()
        {
            #region ChunkInfos

            int chunkCount = chunkInfo.chunkCount;
            // Maps are square at four cells per chunk per side, so chunkCount 5 gives 20 by 20
            // cells.
            int mapSizeX = chunkCount * 4;
            int mapSizeZ = chunkCount * 4;
            #endregion

            #region MapGenValuesSetup

            if (mapInfo != null)
            {
                this.riverCount = mapInfo.MapGenConfigs.maxNumberOfRivers;
                this.minRiverLength = mapInfo.MapGenConfigs.minRiverLength;
                this.maxRiverLength = mapInfo.MapGenConfigs.maxRiverLength;
                this.maxRiverNeighborBlocker = mapInfo.MapGenConfigs.maxRiverNeighborBlocker;
                this.maxLakeSize = mapInfo.MapGenConfigs.maxLakeSize;
                if (!mapInfo.HeightMapGenConfigs.useDefaults)
                {
                    this.grassClustersMaxCount = mapInfo.HeightMapGenConfigs.grassClustersMaxCount;
                    this.grassClusterRange = mapInfo.HeightMapGenConfigs.grassClusterRange;
                    this.grassClusterChanceDecreasePerRange = mapInfo.HeightMapGenConfigs.grassClusterChanceDecreasePerRange;

                    this.thicketClustersMaxCount = mapInfo.HeightMapGenConfigs.thicketClustersMaxCount;
                    this.thicketClusterRange = mapInfo.HeightMapGenConfigs.thicketClusterRange;
                    this.thicketClusterChanceDecreasePerRange = mapInfo.HeightMapGenConfigs.thicketClusterChanceDecreasePerRange;

                    this.swampClustersMaxCount = mapInfo.HeightMapGenConfigs.swampClustersMaxCount;
                    this.swampClusterRange = mapInfo.HeightMapGenConfigs.swampClusterRange;
                    this.swampClusterChanceDecreasePerRange = mapInfo.HeightMapGenConfigs.swampClusterChanceDecreasePerRange;

                    this.noiseMapScale = mapInfo.HeightMapGenConfigs.noiseMapScale;
                    this.heightMapScale = mapInfo.HeightMapGenConfigs.heightMapScale;
                    this.elevationScale = mapInfo.HeightMapGenConfigs.elevationScale;
                    this.heightMapElevationOffset = mapInfo.HeightMapGenConfigs.heightMapElevationOffset;
                    this.minSeaTilesForCoast = mapInfo.HeightMapGenConfigs.minSeaTilesForCoast;

                    // One custom heightmap is picked at random, with no retry. It is used only
                    // when it is non-null and exactly mapSizeX by mapSizeZ; otherwise the current
                    // heightMap stays and may still be null.
                    if (mapInfo.HeightMapGenConfigs.customHeightMaps != null && mapInfo.HeightMapGenConfigs.customHeightMaps.Length > 0)
                    {
                        int randomIndex = Helper.RandomRange(0, mapInfo.HeightMapGenConfigs.customHeightMaps.Length);

                        if (mapInfo.HeightMapGenConfigs.customHeightMaps[randomIndex] != null
                            && mapInfo.HeightMapGenConfigs.customHeightMaps[randomIndex].width == mapSizeX
                            && mapInfo.HeightMapGenConfigs.customHeightMaps[randomIndex].height == mapSizeZ)
                        {
                            this.heightMap = mapInfo.HeightMapGenConfigs.customHeightMaps[randomIndex];
                        }
                    }

                    // Same single random pick for the mask, with the same null and size checks.
                    if (mapInfo.HeightMapGenConfigs.customMaskMaps != null && mapInfo.HeightMapGenConfigs.customMaskMaps.Length > 0)
                    {
                        int randomIndex = Helper.RandomRange(0, mapInfo.HeightMapGenConfigs.customMaskMaps.Length);
                        if (mapInfo.HeightMapGenConfigs.customMaskMaps[randomIndex] != null
                            && mapInfo.HeightMapGenConfigs.customMaskMaps[randomIndex].width == mapSizeX
                            && mapInfo.HeightMapGenConfigs.customMaskMaps[randomIndex].height == mapSizeZ)
                        {
                            this.islandMaskMap = mapInfo.HeightMapGenConfigs.customMaskMaps[randomIndex];
                        }
                    }
                }
            }

            #endregion

            // Without a usable heightmap, a noise texture is built with one pixel per cell. Apply
            // uploads the pixels set on it.
            if (heightMap == null)
            {
                Debug.Log("Generate without Hightmap...");
                heightMap = new Texture2D(mapSizeX, mapSizeZ);
                heightMap.filterMode = FilterMode.Point;
                heightMap.wrapMode = TextureWrapMode.Clamp;
                heightMap.name = "Perlin Noise Heightmap";
                heightMap.SetPixels(CalculateNoise(mapSizeX, mapSizeZ, hashedSeed, noiseMapScale, heightMapScale, mapData.landscape, mapData.normalizedCurveOffset));
                heightMap.Apply();
            }

            // In CreateCellData, mask pixels whose red is below 1 make the matching cells ghost
            // cells.
            if (islandMaskMap == null)
            {
                islandMaskMap = new Texture2D(mapSizeX, mapSizeZ);
                islandMaskMap.filterMode = FilterMode.Point;
                islandMaskMap.wrapMode = TextureWrapMode.Clamp;
                islandMaskMap.name = "Map Mask";
                islandMaskMap = CreateMaskMap(mapSizeX, mapSizeZ, hashedSeed, mapShapeConfig, mapData.normalizedCurveOffset);
                islandMaskMap.Apply();
            }
        }

        /// <summary>
        /// This override clears only heightMap, so the next InitializeMapData picks or generates a
        /// new one.
        /// </summary>
        public override void DestroyMap()
        {
            base.DestroyMap();
            heightMap = null;
        }

        /// <summary>
        /// Creates the grid row by row, z outer and x inner, so index i = z * mapSizeX + x. With
        /// onlyBasics a cell is instantiated and given its data, but gets no world position or prop
        /// spawn positions. Each cell links only W, SE and SW, the neighbours already stored in the
        /// array at that point.
        /// </summary>
        public HexCell[] CreateCells(HexCell cellPrefab, Action<int, int, int, HexCell> onCellCreated, bool onlyBasics = false)
        {
            #region ChunkInfos

            int chunkCount = chunkInfo.chunkCount;
            int mapSizeX = chunkCount * 4;
            int mapSizeZ = chunkCount * 4;
            #endregion

            HexCell[] cells = new HexCell[mapSizeX * mapSizeZ];

            int i = 0;
            for (int z = 0; z < mapSizeZ; z++)
            {
                for (int x = 0; x < mapSizeX; x++)
                {
                    HexCellData cellData = CreateCellData(chunkCount, heightMap, x, z, heightMapElevationOffset);

                    HexCell cell;

                    if (onlyBasics)
                    {
                        cell = Instantiate(cellPrefab, transform);
                        cell.SetCellData(cellData);
                    }
                    else
                    {
                        cell = CreateCell(cellPrefab, cellData, x, z);
                    }

                    // The W neighbour is the previous index, which exists for every column except
                    // the first.
                    if (x > 0)
                    {
                        cell.SetNeighbor(HexDirection.W, cells[i - 1]);
                    }
                    if (z > 0)
                    {
                        // Rows are offset. On even rows the cell directly below (i - mapSizeX) is
                        // SE and the one before it is SW; on odd rows the cell directly below is
                        // SW and the one after it is SE. With mapSizeX 20, cell x=3,z=2 (i 43)
                        // links SE 23 and SW 22, and cell x=3,z=1 (i 23) links SW 3 and SE 4.
                        if ((z & 1) == 0)
                        {
                            cell.SetNeighbor(HexDirection.SE, cells[i - mapSizeX]);
                            // The first column of an even row has no SW neighbour.
                            if (x > 0)
                            {
                                cell.SetNeighbor(HexDirection.SW, cells[i - mapSizeX - 1]);
                            }
                        }
                        else
                        {
                            cell.SetNeighbor(HexDirection.SW, cells[i - mapSizeX]);
                            // The last column of an odd row has no SE neighbour.
                            if (x < mapSizeX - 1)
                            {
                                cell.SetNeighbor(HexDirection.SE, cells[i - mapSizeX + 1]);
                            }
                        }
                    }
                    // The callback receives the cell before it is stored in cells.
                    onCellCreated?.Invoke(chunkCount, x, z, cell);

                    cells[i] = cell;
                    i++;
                }
            }

            return cells;
        }

        /// <summary>
        /// Builds one cell's data from its offset position. Cells outside the mask or in the outer
        /// frame become GHOST and keep elevation 1; the other cells take their elevation from the
        /// heightmap. The biome field is always None here, and only currentBiome can differ.
        /// </summary>
        private HexCellData CreateCellData(int chunkCount, Texture2D heightMap, int x, int z, int elevationOffset = 0)
        {
            HexCoordinates coordinates = HexCoordinates.FromOffsetCoordinates(x, z);
            // Second heightmap axis. For chunkCount 5, both this value and coordinates.Z must lie
            // in 1..18, so a one-cell frame around the 20-cell map is always ghost.
            int cellYCoords = (coordinates.X - coordinates.Y) / 2;

            int elevation = 1;
            HexCellBiome currentBiome = HexCellBiome.None;
            HexCellBiome biome = HexCellBiome.None;

            bool isGhostCell = false;
            if (islandMaskMap.GetPixel(x, z).r < 1 || coordinates.Z >= chunkCount * 4 - 1 || cellYCoords >= chunkCount * 4 - 1 || coordinates.Z < 1 || cellYCoords < 1)
            {
                isGhostCell = true;
                currentBiome = HexCellBiome.GHOST;
            }
            // Elevation is read only when the map shape's integer value is below 1000 and the cell
            // is not ghost.
            if ((int)mapShapeConfig.mapShape < 1000 && !isGhostCell)
            {
                int heightmapX = coordinates.Z;
                int heightmapY = (coordinates.X - coordinates.Y) / 2;

                // The heightmap pixel is x = (X - Y) / 2, y = Z, because the helper swaps its
                // arguments into GetPixel. Red 0.6, elevationScale 5 and offset 2 give elevation 3
                // + 2 = 5.
                elevation = (int)(GetElevationAtHeightmapCoordiantes(heightmapX, heightmapY, heightMap) * elevationScale) + elevationOffset;
            }

            HexCellData cellData = new HexCellData();
            cellData.coordinates = coordinates;
            cellData.elevation = elevation;
            cellData.isGhostCell = isGhostCell;
            cellData.biome = biome;
            cellData.currentBiome = currentBiome;

            // The else branch passes None, which is the value currentBiome holds in that branch.
            if (cellData.currentBiome != HexCellBiome.None)
            {
                cellData.vertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cellData.biome, cellData.currentBiome);
            }
            else
            {
                cellData.vertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cellData.biome, HexCellBiome.None);
            }

            return cellData;
        }

        /// <summary>
        /// Places the cell in world space. Rows are OuterRadius * 1.5 apart, and odd rows shift
        /// half a cell right, because z * 0.5 - z / 2 is 0.5 for odd z and 0 for even z (z 3 gives
        /// 1.5 - 1).
        /// </summary>
        private HexCell CreateCell(HexCell cellPrefab, HexCellData cellData, int x, int z)
        {
            Vector3 position;
            position.x = (x + z * 0.5f - (z / 2)) * (HexMetrics.InnerRadius * 2f);
            position.y = 0f;
            position.z = z * (HexMetrics.OuterRadius * 1.5f);

            HexCell cell = Instantiate(cellPrefab, transform);

            cell.Intitialize(cellData, position);

            // Runs after Intitialize, so the cell already has its data and position.
            cell.InitPropSpawnPositions();

            return cell;
        }

        /// <summary>
        /// Water goes first because the beach and grassland rules read SEA and LAKE on neighbours.
        /// </summary>
        public override HexCell[] SetBiomes(HexCell[] cells, HexGrid hexGrid)
        {
            cells = SetWaterBiomes(cells);
            cells = SetLandBiomes(cells, hexGrid);

            return cells;
        }

        /// <summary>
        /// Groups underwater cells into connected clusters and labels each cluster LAKE when it has
        /// at most maxLakeSize cells, otherwise SEA. Underwater ghost neighbours of a cluster's
        /// cells take the same label. For example, with maxLakeSize 10, a 7-cell body and its
        /// adjacent underwater ghosts become LAKE, while a 40-cell body becomes SEA.
        /// </summary>
        private HexCell[] SetWaterBiomes(HexCell[] cells)
        {
            List<HashSet<HexCell>> clusters = new List<HashSet<HexCell>>();
            for (int i = 0; i < cells.Length; i++)
            {
                if (cells[i] != null && cells[i].IsUnderwater)
                {
                    // clusterExists stays true when the cell belongs to no known cluster, meaning
                    // a new flood fill is needed. It turns false when a set already contains the
                    // cell.
                    bool clusterExists = true;
                    foreach (HashSet<HexCell> cluster in clusters)
                    {
                        if (cluster.Contains(cells[i]))
                        {
                            cells[i].waterCluster = cluster;
                            clusterExists = false;
                            break;
                        }
                    }
                    {
                        if (clusterExists)
                        {
                            // The cell's own waterCluster is passed as the accumulator, so every
                            // cell the fill reaches is added to that one set. Later cells of the
                            // same body then hit the Contains branch above.
                            cells[i].waterCluster = GetWaterCluster(cells[i], new List<HexCell>(), cells[i].waterCluster);
                            clusters.Add(cells[i].waterCluster);
                        }
                    }
                }
            }

            for (int i = 0; i < clusters.Count; i++)
            {
                foreach (HexCell item in clusters[i])
                {
                    // By this loop every cluster member has its waterCluster assigned, so Count is
                    // the size of the whole body.
                    item.SetBiome(item.waterCluster.Count <= maxLakeSize ? HexCellBiome.LAKE : HexCellBiome.SEA);
                    item.SetCurrentBiome(item.waterCluster.Count <= maxLakeSize ? HexCellBiome.LAKE : HexCellBiome.SEA);
                    foreach (HexCell ghostCell in item.neighbors)
                    {
                        if (ghostCell != null && ghostCell.IsGhostCell && ghostCell.IsUnderwater)
                        {
                            ghostCell.SetBiome(item.waterCluster.Count <= maxLakeSize ? HexCellBiome.LAKE : HexCellBiome.SEA);
                            ghostCell.SetCurrentBiome(item.waterCluster.Count <= maxLakeSize ? HexCellBiome.LAKE : HexCellBiome.SEA);
                        }
                    }
                }
            }


            return cells;
        }
        /// <summary>
        /// Depth-first flood fill through underwater neighbours. checkedCells stops any cell from
        /// being entered twice. The waterCluster set is shared through every recursive call, so all
        /// reached cells end up in the same set.
        /// </summary>
        private HashSet<HexCell> GetWaterCluster(HexCell cell, List<HexCell> checkedCells, HashSet<HexCell> waterCluster)
        {
            if (!checkedCells.Contains(cell))
            {
                checkedCells.Add(cell);
                waterCluster.Add(cell);
                foreach (HexCell neighbor in cell.neighbors)
                {
                    if (neighbor != null && neighbor.IsUnderwater)
                    {
                        cell.waterCluster.UnionWith(GetWaterCluster(neighbor, checkedCells, waterCluster));
                    }
                }
                return cell.waterCluster;
            }
            return waterCluster;
        }

        /// <summary>
        /// Derives each cell's land biome and then runs the three cluster passes. CUSTOM cells keep
        /// their biome. Otherwise, in order: dry land becomes ROCKY; ROCKY at elevation 1 with
        /// enough SEA neighbours becomes BEACHFRONT; elevation 4 or more becomes HIGHLANDS; ROCKY
        /// with a river or a LAKE neighbour becomes GRASSLAND. Underwater cells below elevation 4
        /// keep OriginalBiome.
        /// </summary>
        private HexCell[] SetLandBiomes(HexCell[] cells, HexGrid hexGrid)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                HexCellBiome biome = cells[i].OriginalBiome;

                if (biome != HexCellBiome.CUSTOM)
                {
                    if (!cells[i].IsUnderwater)
                    {
                        biome = HexCellBiome.ROCKY;
                    }

                    if (biome == HexCellBiome.ROCKY)
                    {
                        if (cells[i].Elevation == 1)
                        {
                            int seaCount = 0;
                            foreach (HexCell neighbor in cells[i].neighbors)
                            {
                                if (neighbor != null)
                                {
                                    if (neighbor.CurrentBiome == HexCellBiome.SEA)
                                    {
                                        seaCount++;
                                    }
                                }
                            }
                            // For example, elevation 1 with three SEA neighbours and the default
                            // threshold 2 gives BEACHFRONT.
                            if (seaCount >= minSeaTilesForCoast)
                            {
                                biome = HexCellBiome.BEACHFRONT;
                            }
                        }
                    }

                    // Checked after the beach rule, so it overrides it, and before the grass rule,
                    // so HIGHLANDS never turns into GRASSLAND.
                    if (cells[i].Elevation >= 4)
                    {
                        biome = HexCellBiome.HIGHLANDS;
                    }

                    if (biome == HexCellBiome.ROCKY)
                    {
                        if (cells[i].HasRiver || hexGrid.GetNeighborWithBiomeCount(cells, i, HexCellBiome.LAKE) > 0)
                        {
                            biome = HexCellBiome.GRASSLAND;
                        }
                    }
                }
                cells[i].SetBiome(biome);
                // Ghost cells keep their GHOST current biome unless they are half or third cells,
                // though their stored biome is still set.
                if (!cells[i].IsGhostCell || cells[i].IsHalfOrThirdCell)
                    cells[i].CurrentBiome = biome;
            }

            // Order matters: thicket can spawn on fresh grass, and swamp needs GRASSLAND to exist.
            cells = SetGrassClusters(cells, hexGrid);
            cells = SetThicketClusters(cells, hexGrid);
            cells = SetSwampClusters(cells, hexGrid);

            return cells;
        }

        /// <summary>
        /// Grass grows only on ROCKY cells and needs no touching grass cell.
        /// </summary>
        private HexCell[] SetGrassClusters(HexCell[] cells, HexGrid hexGrid)
        {
            return SetBiomeClusters(cells, hexGrid, HexCellBiome.GRASSLAND, new HexCellBiome[] { HexCellBiome.ROCKY },
                grassClustersMaxCount, grassClusterRange, grassClusterChanceDecreasePerRange, minGrassClusterCenterNeighborBiomeCells, false);
        }

        /// <summary>
        /// Thicket grows on ROCKY or GRASSLAND cells.
        /// </summary>
        private HexCell[] SetThicketClusters(HexCell[] cells, HexGrid hexGrid)
        {
            return SetBiomeClusters(cells, hexGrid, HexCellBiome.THICKET, new HexCellBiome[] { HexCellBiome.ROCKY, HexCellBiome.GRASSLAND },
                thicketClustersMaxCount, thicketClusterRange, thicketClusterChanceDecreasePerRange, minThicketClusterCenterNeighborBiomeCells, false);
        }

        /// <summary>
        /// Swamp grows only on GRASSLAND cells and needs each ring cell to touch swamp.
        /// </summary>
        private HexCell[] SetSwampClusters(HexCell[] cells, HexGrid hexGrid)
        {
            return SetBiomeClusters(cells, hexGrid, HexCellBiome.SWAMP, new HexCellBiome[] { HexCellBiome.GRASSLAND },
                swampClustersMaxCount, swampClusterRange, swampClusterChanceDecreasePerRange, minSwampClusterCenterNeighborBiomeCells, true);
        }

        /// <summary>
        /// Places up to maxClusterCount clusters of biome. Candidates are non-ghost cells with no
        /// blocker or a river blocker, whose current biome is in spawnBiomes and that have at least
        /// minClusterCenterNeighborBiomeCells neighbours in spawnBiomes. Each pick removes one
        /// random candidate, which becomes a centre only if no neighbour already has biome. Rings 1
        /// to clusterRange - 1 around the centre are then converted cell by cell with falling
        /// chance.
        /// </summary>
        private HexCell[] SetBiomeClusters(HexCell[] cells, HexGrid hexGrid, HexCellBiome biome, HexCellBiome[] spawnBiomes, int maxClusterCount, int clusterRange,
            float clusterChanceDecreasePerRange, int minClusterCenterNeighborBiomeCells, bool needsTouchingBiomeCell)
        {
            List<int> spawnableCells = new List<int>();

            for (int i = 0; i < cells.Length; i++)
            {
                if (cells[i] != null && !cells[i].IsGhostCell)
                {
                    if (cells[i].BlockerType == HexCellFeature.None || cells[i].BlockerType == HexCellFeature.River)
                    {
                        bool canSpawn = false;
                        for (int j = 0; j < spawnBiomes.Length; j++)
                        {
                            if (cells[i].CurrentBiome == spawnBiomes[j])
                            {
                                canSpawn = true;
                                break;
                            }
                        }

                        if (canSpawn)
                        {
                            if (hexGrid.GetNeighborWithBiomesCount(cells, i, spawnBiomes) >= minClusterCenterNeighborBiomeCells)
                            {
                                spawnableCells.Add(i);
                            }
                        }
                    }
                }
            }

            int currentClusterCount = 0;
            // This caps picks, not clusters: a rejected candidate also uses up one of the 100
            // tries.
            int maxTryCount = 100;

            for (int t = 0; t < maxTryCount; t++)
            {
                if (spawnableCells.Count <= 0 || currentClusterCount >= maxClusterCount)
                    break;

                int spawnableIndex = Helper.RandomRange(0, spawnableCells.Count);
                int cellIndex = spawnableCells[spawnableIndex];

                spawnableCells.RemoveAt(spawnableIndex);

                // A candidate that already touches this biome is rejected, so a new centre never
                // starts right next to an existing patch.
                if (hexGrid.GetNeighborWithBiomeCount(cells, cellIndex, biome) <= 0)
                {
                    currentClusterCount++;
                    cells[cellIndex].SetBiome(biome);
                    cells[cellIndex].SetCurrentBiome(biome);

                    for (int i = 1; i < clusterRange; i++)
                    {
                        List<HexCoordinates> cellCoords = cells[cellIndex].GetCellCoordsOfRange(i);
                        for (int j = 0; j < cellCoords.Count; j++)
                        {
                            int grassSpawnCellIndex = hexGrid.GetCellIndex(cells, cellCoords[j]);

                            if (grassSpawnCellIndex > -1)
                            {
                                bool cellCanSpawn = false;
                                for (int x = 0; x < spawnBiomes.Length; x++)
                                {
                                    if (cells[grassSpawnCellIndex].CurrentBiome == spawnBiomes[x])
                                    {
                                        cellCanSpawn = true;
                                        break;
                                    }
                                }

                                if (cellCanSpawn)
                                {
                                    // Swamp only: a ring cell must already touch the biome. Cells
                                    // converted earlier in this same loop count, so growth stays
                                    // connected to the centre.
                                    if (needsTouchingBiomeCell && hexGrid.GetNeighborWithBiomeCount(cells, grassSpawnCellIndex, biome) <= 0)
                                    {
                                        continue;
                                    }
                                    // The chance falls with j, the cell's position within the ring
                                    // list, not with ring distance. A decrease of 0.05 gives 1.0
                                    // at j 0 and 0.5 at j 10.
                                    if (Helper.ChanceNormalizedToBool(Mathf.Clamp01(1f - j * clusterChanceDecreasePerRange)))
                                    {
                                        // Converted cells leave the candidate list so they cannot
                                        // be picked as later centres.
                                        spawnableCells.Remove(grassSpawnCellIndex);
                                        cells[grassSpawnCellIndex].SetBiome(biome);
                                        cells[grassSpawnCellIndex].SetCurrentBiome(biome);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return cells;
        }

        /// <summary>
        /// Adds Rocks blockers to dry, non-ghost cells at elevation 5 or more that have no river
        /// and fewer Rocks neighbours than maxMountainNeighborCount. Cells are visited in index
        /// order, so rocks placed earlier count against later cells. SetBlocker runs for every
        /// non-ghost cell and rewrites the existing blocker when no rock is added. Nothing changes
        /// when the map shape value is 1000 or more.
        /// </summary>
        public override HexCell[] SetMountains(HexCell[] cells)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                HexCell cell = cells[i];
                HexCellFeature blocker = cell.BlockerType;

                if ((int)mapShapeConfig.mapShape < 1000 && !cell.IsGhostCell)
                {
                    if (!cell.IsUnderwater)
                    {
                        // !(Elevation < 5) means Elevation >= 5. The last test keeps mountain
                        // ridges from packing beyond the neighbour limit.
                        if (!(cell.Elevation < 5) && !cell.HasRiver && !(cell.GetNeighborsWithBlocker(HexCellFeature.Rocks).Count >= maxMountainNeighborCount))
                        {
                            blocker = HexCellFeature.Rocks;
                        }
                    }
                    cell.SetBlocker(blocker);
                }
            }

            return cells;
        }

        /// <summary>
        /// Only the random spawnable features are applied here.
        /// </summary>
        public override HexCell[] SetFeatures(HexCell[] cells)
        {
            cells = SetRandomSpawnableFeatures(cells);
            return cells;
        }

        /// <summary>
        /// For each non-ghost cell without a feature, asks the config for spawnable features
        /// grouped under integer keys. It tries keys 5 down to 1 and stops at the first key that
        /// yields a feature; keys outside 1..5 are never tried. With several features under a key,
        /// each rolls its own spawn chance and one winner is picked at random. With a single
        /// feature, one roll decides.
        /// </summary>
        private HexCell[] SetRandomSpawnableFeatures(HexCell[] cells)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                HexCell cell = cells[i];
                MapFeature mapFeature = null;

                if ((int)mapShapeConfig.mapShape < 1000 && !cell.IsGhostCell)
                {
                    if (cell.FeatureType == HexCellFeature.None)
                    {
                        Dictionary<int, List<MapFeature>> features = Configurations._configs.mapFeatures.GetSpawnableFeaturesTypesForBiomeAndBlocker(cell.CurrentBiome, cell.BlockerType);
                        if (features.Count > 0)
                        {
                            for (int y = 5; y >= 1; y--)
                            {
                                // Once a feature is chosen the remaining lower keys are skipped,
                                // although the loop still counts down.
                                if (mapFeature == null)
                                {
                                    List<MapFeature> features2;
                                    if (!features.TryGetValue(y, out features2))
                                    {
                                        continue;
                                    }
                                    if (features2.Count > 1)
                                    {
                                        List<MapFeature> _features = new List<MapFeature>();
                                        for (int z = 0; z < features2.Count; z++)
                                        {
                                            if (Helper.ChanceNormalizedToBool(mapInfo.GetFeatureSpawnChanceByType(features2[z].FeatureType)))
                                            {
                                                _features.Add(features2[z]);
                                            }
                                        }

                                        if (_features.Count > 0)
                                        {
                                            int rand = Helper.RandomRange(0, _features.Count);
                                            mapFeature = _features[rand];
                                        }
                                    }
                                    else if (features2.Count == 1 && Helper.ChanceNormalizedToBool(mapInfo.GetFeatureSpawnChanceByType(features2[0].FeatureType)))
                                    {
                                        mapFeature = features2[0];
                                    }
                                }
                            }
                        }

                        if (mapFeature != null)
                        {
                            // Blocker features become the cell's blocker; all others set both the
                            // feature and the current feature.
                            if (mapFeature.IsBlocker)
                            {
                                cell.SetBlocker(mapFeature.FeatureType);
                            }
                            else
                            {
                                cell.SetFeature(mapFeature.FeatureType);
                                cell.SetCurrentFeature(mapFeature.FeatureType);
                            }
                        }
                    }
                }
            }
            return cells;
        }

        #region CreateCellDatas With Heightmap

        /// <summary>
        /// Returns the red channel of pixel (yCoord, xCoord). The swap makes xCoord, the cell's Z,
        /// the pixel row. It reads the heightMap field.
        /// </summary>
        private float GetElevationAtHeightmapCoordiantes(int xCoord, int yCoord, Texture2D heightmap)
        {
            Color pixelColor = heightMap.GetPixel(yCoord, xCoord);

            return pixelColor.r;
        }

        /// <summary>
        /// Data-only counterpart of CreateCells with the same layout, index i = z * mapSizeX + x.
        /// All records are created first, then a second pass links neighbours by coordinates. Each
        /// link also sets the opposite direction on the older record, so every record ends up with
        /// all its existing neighbours.
        /// </summary>
        public HexCellData[] CreateCellDatas()
        {
            #region ChunkInfos

            int chunkCount = chunkInfo.chunkCount;
            int mapSizeX = chunkCount * 4;
            int mapSizeZ = chunkCount * 4;
            #endregion

            HexCellData[] cells = new HexCellData[mapSizeX * mapSizeZ];

            int i = 0;
            for (int z = 0; z < mapSizeZ; z++)
            {
                for (int x = 0; x < mapSizeX; x++)
                {
                    cells[i] = CreateCellData(chunkCount, heightMap, x, z, heightMapElevationOffset);

                    i++;
                }
            }

            // The second pass starts over at index 0 because every record now exists and both
            // sides of each link can be written.
            i = 0;
            for (int z = 0; z < mapSizeZ; z++)
            {
                for (int x = 0; x < mapSizeX; x++)
                {
                    if (x > 0)
                    {
                        cells[i].SetNeighbor(HexDirection.W, cells[i - 1].coordinates);
                        cells[i - 1].SetNeighbor(HexDirectionExtensions.Opposite(HexDirection.W), cells[i].coordinates);
                    }
                    if (z > 0)
                    {
                        if ((z & 1) == 0)
                        {
                            cells[i].SetNeighbor(HexDirection.SE, cells[i - mapSizeX].coordinates);
                            cells[i - mapSizeX].SetNeighbor(HexDirectionExtensions.Opposite(HexDirection.SE), cells[i].coordinates);
                            if (x > 0)
                            {
                                cells[i].SetNeighbor(HexDirection.SW, cells[i - mapSizeX - 1].coordinates);
                                cells[i - mapSizeX - 1].SetNeighbor(HexDirectionExtensions.Opposite(HexDirection.SW), cells[i].coordinates);
                            }
                        }
                        else
                        {
                            cells[i].SetNeighbor(HexDirection.SW, cells[i - mapSizeX].coordinates);
                            cells[i - mapSizeX].SetNeighbor(HexDirectionExtensions.Opposite(HexDirection.SW), cells[i].coordinates);
                            if (x < mapSizeX - 1)
                            {
                                cells[i].SetNeighbor(HexDirection.SE, cells[i - mapSizeX + 1].coordinates);
                                cells[i - mapSizeX + 1].SetNeighbor(HexDirectionExtensions.Opposite(HexDirection.SE), cells[i].coordinates);
                            }
                        }
                    }
                    i++;
                }
            }

            return cells;
        }

        /// <summary>
        /// Same rule as SetMountains applied to data records. Here a river means an incoming or
        /// outgoing river, and neighbouring Rocks are found through the stored neighbour
        /// coordinates. Records are again visited in index order, so earlier rocks count toward the
        /// limit of later ones.
        /// </summary>
        public HexCellData[] SetMountainCellDatas(HexCellData[] cellDatas)
        {
            for (int i = 0; i < cellDatas.Length; i++)
            {
                HexCellFeature blocker = cellDatas[i].blockerType;

                if ((int)mapShapeConfig.mapShape < 1000 && !cellDatas[i].isGhostCell)
                {
                    if (!cellDatas[i].IsUnderwater)
                    {
                        if (!(cellDatas[i].elevation < 5) && !cellDatas[i].hasIncomingRiver && !cellDatas[i].hasOutgoingRiver)
                        {
                            int neighborMountainCount = 0;
                            for (int j = 0; j < cellDatas[i].neighbors.Length; j++)
                            {
                                if (cellDatas[i].neighbors[j] != null && GetCellData(cellDatas, cellDatas[i].neighbors[j]).blockerType == HexCellFeature.Rocks)
                                {
                                    neighborMountainCount++;
                                }
                            }
                            if (neighborMountainCount < maxMountainNeighborCount)
                            {
                                blocker = HexCellFeature.Rocks;
                            }
                        }
                    }
                    cellDatas[i].blockerType = blocker;
                }
            }
            return cellDatas;
        }

        /// <summary>
        /// Water before land, for the same neighbour reasons as SetBiomes.
        /// </summary>
        public HexCellData[] SetBiomeDatas(HexCellData[] cellDatas)
        {
            cellDatas = SetWaterBiomeDatas(cellDatas);
            cellDatas = SetLandBiomeDatas(cellDatas);
            return cellDatas;
        }

        /// <summary>
        /// Coordinate-based version of SetWaterBiomes. Every underwater record is remembered in
        /// cellDataWaterWithClusters. Each record not yet found in a cluster starts a flood fill,
        /// and the resulting list is assigned to every member so they all share one list. The
        /// second loop then labels each record LAKE or SEA by that list's count and refreshes its
        /// vertex color.
        /// </summary>
        private HexCellData[] SetWaterBiomeDatas(HexCellData[] cellDatas)
        {
            List<List<HexCoordinates>> clusters = new List<List<HexCoordinates>>();
            List<HexCoordinates> cellDataWaterWithClusters = new List<HexCoordinates>();


            for (int i = 0; i < cellDatas.Length; i++)
            {
                if (cellDatas[i] != null && cellDatas[i].IsUnderwater)
                {
                    cellDataWaterWithClusters.Add(cellDatas[i].coordinates);

                    // Linear search over every coordinate of every known cluster; the inner break
                    // plus the outer check stops at the first match.
                    bool clusterExists = true;
                    foreach (List<HexCoordinates> cluster in clusters)
                    {
                        foreach (HexCoordinates cellCluster in cluster)
                        {
                            if (cellCluster.Equals(cellDatas[i].coordinates))
                            {
                                cellDatas[i].waterCluster = cluster;
                                clusterExists = false;
                                break;
                            }
                        }
                        if (!clusterExists)
                        {
                            break;
                        }
                    }

                    {
                        if (clusterExists)
                        {
                            // After the fill, every member is pointed at the same list, so a later
                            // lookup through any member sees the full body size.
                            cellDatas[i].waterCluster = GetWaterCluster(cellDatas, cellDatas[i].coordinates, new List<HexCoordinates>(), cellDatas[i].waterCluster);
                            foreach (HexCoordinates item in cellDatas[i].waterCluster)
                            {
                                GetCellData(cellDatas, item).waterCluster = cellDatas[i].waterCluster;
                            }

                            clusters.Add(cellDatas[i].waterCluster);
                        }
                    }
                }
            }

            for (int i = 0; i < cellDataWaterWithClusters.Count; i++)
            {
                // For example, with maxLakeSize 10, a 12-coordinate list makes each of its records
                // SEA.
                GetCellData(cellDatas, cellDataWaterWithClusters[i]).biome = GetCellData(cellDatas, cellDataWaterWithClusters[i]).waterCluster.Count <= maxLakeSize ? HexCellBiome.LAKE : HexCellBiome.SEA;
                GetCellData(cellDatas, cellDataWaterWithClusters[i]).currentBiome = GetCellData(cellDatas, cellDataWaterWithClusters[i]).waterCluster.Count <= maxLakeSize ? HexCellBiome.LAKE : HexCellBiome.SEA;

                if (GetCellData(cellDatas, cellDataWaterWithClusters[i]).currentBiome != HexCellBiome.None)
                {
                    // For water records the vertex color takes the current biome as its first
                    // argument and None as its second.
                    GetCellData(cellDatas, cellDataWaterWithClusters[i]).vertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(GetCellData(cellDatas, cellDataWaterWithClusters[i]).currentBiome, HexCellBiome.None);
                }
                else
                {
                    GetCellData(cellDatas, cellDataWaterWithClusters[i]).vertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(GetCellData(cellDatas, cellDataWaterWithClusters[i]).biome, HexCellBiome.None);
                }
            }

            return cellDatas;
        }

        /// <summary>
        /// Has to check all coordinates, because of possible ghost cell gap between "cells"
        /// </summary>
        private List<HexCoordinates> GetWaterCluster(HexCellData[] cellDatas, HexCoordinates cellDataCoords, List<HexCoordinates> checkedCells, List<HexCoordinates> waterCluster)
        {
            // Coordinates already visited end this branch and hand back the shared accumulator.
            for (int i = 0; i < checkedCells.Count; i++)
            {
                HexCoordinates checkedCell = checkedCells[i];
                if (checkedCell.Equals(cellDataCoords))
                {
                    return waterCluster;
                }
            }

            checkedCells.Add(cellDataCoords);
            waterCluster.Add(cellDataCoords);

            // For each underwater neighbour the fill recurses, then merges the returned
            // coordinates into this record's own waterCluster list, skipping duplicates. The
            // method returns that list.
            for (int i = 0; i < GetCellData(cellDatas, cellDataCoords).neighbors.Length; i++)
            {
                if (GetCellData(cellDatas, GetCellData(cellDatas, cellDataCoords).neighbors[i]) != null && GetCellData(cellDatas, GetCellData(cellDatas, cellDataCoords).neighbors[i]).IsUnderwater)
                {
                    List<HexCoordinates> wC = GetWaterCluster(cellDatas, GetCellData(cellDatas, GetCellData(cellDatas, cellDataCoords).neighbors[i]).coordinates, checkedCells, waterCluster);
                    List<HexCoordinates> wC2 = GetCellData(cellDatas, GetCellData(cellDatas, cellDataCoords).coordinates).waterCluster;

                    foreach (HexCoordinates wC_item in wC)
                    {
                        bool exists = false;
                        foreach (HexCoordinates wC2_item in wC2)
                        {
                            if (wC2_item.Equals(wC_item))
                            {
                                exists = true;
                                break;
                            }
                        }

                        if (!exists)
                        {
                            wC2.Add(wC_item);
                        }
                    }

                    GetCellData(cellDatas, GetCellData(cellDatas, cellDataCoords).coordinates).waterCluster = wC2;
                }
            }

            return GetCellData(cellDatas, GetCellData(cellDatas, cellDataCoords).coordinates).waterCluster;
        }

        /// <summary>
        /// Same rules as SetLandBiomes, but HIGHLANDS is checked before the beach rule. Because the
        /// beach rule needs elevation 1, the outcome is the same. It also recomputes each record's
        /// vertex color and stops counting SEA neighbours as soon as the threshold is met.
        /// </summary>
        private HexCellData[] SetLandBiomeDatas(HexCellData[] cellDatas)
        {
            for (int i = 0; i < cellDatas.Length; i++)
            {
                HexCellBiome biome = cellDatas[i].biome;

                if (biome != HexCellBiome.CUSTOM)
                {
                    if (!cellDatas[i].IsUnderwater)
                    {
                        biome = HexCellBiome.ROCKY;
                    }

                    if (cellDatas[i].elevation >= 4)
                    {
                        biome = HexCellBiome.HIGHLANDS;
                    }

                    if (biome == HexCellBiome.ROCKY && cellDatas[i].elevation == 1)
                    {
                        int seaCount = 0;
                        for (int j = 0; j < cellDatas[i].neighbors.Length; j++)
                        {
                            if (GetCellData(cellDatas, cellDatas[i].neighbors[j]) != null && GetCellData(cellDatas, cellDatas[i].neighbors[j]).currentBiome == HexCellBiome.SEA)
                            {
                                seaCount++;
                                if (seaCount >= minSeaTilesForCoast)
                                {
                                    biome = HexCellBiome.BEACHFRONT;
                                    break;
                                }
                            }
                        }
                    }

                    if (biome == HexCellBiome.ROCKY)
                    {
                        if (cellDatas[i].hasOutgoingRiver || cellDatas[i].hasIncomingRiver)
                        {
                            biome = HexCellBiome.GRASSLAND;
                        }
                        else
                        {
                            // riverNeighborCount counts LAKE neighbours, and the first one found
                            // is enough for GRASSLAND.
                            int riverNeighborCount = 0;
                            for (int j = 0; j < cellDatas[i].neighbors.Length; j++)
                            {
                                if (GetCellData(cellDatas, cellDatas[i].neighbors[j]) != null && GetCellData(cellDatas, cellDatas[i].neighbors[j]).currentBiome == HexCellBiome.LAKE)
                                {
                                    riverNeighborCount++;
                                    if (riverNeighborCount > 0)
                                    {
                                        biome = HexCellBiome.GRASSLAND;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                cellDatas[i].biome = biome;
                // Ghost records keep their current biome unless they are half or third cells, so
                // their color comes from that current biome.
                if (!cellDatas[i].isGhostCell || cellDatas[i].isHalfOrThirdCell)
                    cellDatas[i].currentBiome = biome;

                if (cellDatas[i].currentBiome != HexCellBiome.None)
                {
                    cellDatas[i].vertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cellDatas[i].biome, cellDatas[i].currentBiome);
                }
                else
                {
                    cellDatas[i].vertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cellDatas[i].biome, HexCellBiome.None);
                }
            }

            // Same grass, thicket, swamp order as the object pipeline.
            cellDatas = SetGrassClusterDatas(cellDatas);
            cellDatas = SetThicketClusterDatas(cellDatas);
            cellDatas = SetSwampClusterDatas(cellDatas);

            return cellDatas;
        }

        private HexCellData[] SetGrassClusterDatas(HexCellData[] cellDatas)
        {
            return SetBiomeClusterDatas(cellDatas, HexCellBiome.GRASSLAND, new HexCellBiome[] { HexCellBiome.ROCKY },
                grassClustersMaxCount, grassClusterRange, grassClusterChanceDecreasePerRange, minGrassClusterCenterNeighborBiomeCells, false);
        }

        private HexCellData[] SetThicketClusterDatas(HexCellData[] cellDatas)
        {
            return SetBiomeClusterDatas(cellDatas, HexCellBiome.THICKET, new HexCellBiome[] { HexCellBiome.ROCKY, HexCellBiome.GRASSLAND },
                thicketClustersMaxCount, thicketClusterRange, thicketClusterChanceDecreasePerRange, minThicketClusterCenterNeighborBiomeCells, false);
        }

        private HexCellData[] SetSwampClusterDatas(HexCellData[] cellDatas)
        {
            return SetBiomeClusterDatas(cellDatas, HexCellBiome.SWAMP, new HexCellBiome[] { HexCellBiome.GRASSLAND },
                swampClustersMaxCount, swampClusterRange, swampClusterChanceDecreasePerRange, minSwampClusterCenterNeighborBiomeCells, true);
        }


        /// <summary>
        /// Same algorithm as SetBiomeClusters, but it uses this class's own neighbour counting and
        /// ring helpers and recolours every record it converts.
        /// </summary>
        private HexCellData[] SetBiomeClusterDatas(HexCellData[] cellDatas, HexCellBiome biome, HexCellBiome[] spawnBiomes, int maxClusterCount, int clusterRange,
            float clusterChanceDecreasePerRange, int minClusterCenterNeighborBiomeCells, bool needsTouchingBiomeCell)
        {
            List<int> spawnableCells = new List<int>();

            for (int i = 0; i < cellDatas.Length; i++)
            {
                if (cellDatas[i] != null && !cellDatas[i].isGhostCell)
                {
                    if (cellDatas[i].blockerType == HexCellFeature.None || cellDatas[i].blockerType == HexCellFeature.River)
                    {
                        bool canSpawn = false;
                        for (int j = 0; j < spawnBiomes.Length; j++)
                        {
                            if (cellDatas[i].currentBiome == spawnBiomes[j])
                            {
                                canSpawn = true;
                                break;
                            }
                        }

                        if (canSpawn)
                        {
                            if (GetNeighborWithBiomesCount(cellDatas, i, spawnBiomes) >= minClusterCenterNeighborBiomeCells)
                            {
                                spawnableCells.Add(i);
                            }
                        }
                    }
                }
            }

            int currentClusterCount = 0;
            int maxTryCount = 100;

            for (int t = 0; t < maxTryCount; t++)
            {
                if (spawnableCells.Count <= 0 || currentClusterCount >= maxClusterCount)
                    break;

                int spawnableIndex = Helper.RandomRange(0, spawnableCells.Count);
                int cellIndex = spawnableCells[spawnableIndex];

                spawnableCells.RemoveAt(spawnableIndex);

                // A one-element biome array turns the multi-biome counter into a single-biome
                // check.
                if (GetNeighborWithBiomesCount(cellDatas, cellIndex, new HexCellBiome[] { biome }) <= 0)
                {
                    currentClusterCount++;
                    cellDatas[cellIndex].biome = biome;
                    cellDatas[cellIndex].currentBiome = biome;

                    if (cellDatas[cellIndex].currentBiome != HexCellBiome.None)
                    {
                        cellDatas[cellIndex].vertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cellDatas[cellIndex].biome, cellDatas[cellIndex].currentBiome);
                    }
                    else
                    {
                        cellDatas[cellIndex].vertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cellDatas[cellIndex].biome, HexCellBiome.None);
                    }

                    // Ring i is recomputed around the centre for each i, with i running from 1 to
                    // clusterRange - 1.
                    for (int i = 1; i < clusterRange; i++)
                    {
                        List<HexCoordinates> cellCoords = GetCellCoordsOfRange(cellDatas[cellIndex], i);
                        for (int j = 0; j < cellCoords.Count; j++)
                        {
                            // Ring coordinates that fall off the map give -1 and are skipped.
                            int grassSpawnCellIndex = GetCellIndex(cellDatas, cellCoords[j]);

                            if (grassSpawnCellIndex > -1)
                            {
                                bool cellCanSpawn = false;
                                for (int x = 0; x < spawnBiomes.Length; x++)
                                {
                                    if (cellDatas[grassSpawnCellIndex].currentBiome == spawnBiomes[x])
                                    {
                                        cellCanSpawn = true;
                                        break;
                                    }
                                }

                                if (cellCanSpawn)
                                {
                                    if (needsTouchingBiomeCell && GetNeighborWithBiomesCount(cellDatas, grassSpawnCellIndex, new HexCellBiome[] { biome }) <= 0)
                                    {
                                        continue;
                                    }
                                    // The chance again falls with the position j inside the ring
                                    // list. For example, a swamp falloff of 0.1 gives 0.7 at j 3.
                                    if (Helper.ChanceNormalizedToBool(Mathf.Clamp01(1f - j * clusterChanceDecreasePerRange)))
                                    {
                                        spawnableCells.Remove(grassSpawnCellIndex);
                                        cellDatas[grassSpawnCellIndex].biome = biome;
                                        cellDatas[grassSpawnCellIndex].currentBiome = biome;

                                        if (cellDatas[grassSpawnCellIndex].currentBiome != HexCellBiome.None)
                                        {
                                            cellDatas[grassSpawnCellIndex].vertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cellDatas[grassSpawnCellIndex].biome, cellDatas[grassSpawnCellIndex].currentBiome);
                                        }
                                        else
                                        {
                                            cellDatas[grassSpawnCellIndex].vertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cellDatas[grassSpawnCellIndex].biome, HexCellBiome.None);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return cellDatas;
        }

        /// <summary>
        /// Data counterpart of SetRandomSpawnableFeatures, with the same key order from 5 down to 1
        /// and the same per-feature chance rolls.
        /// </summary>
        public HexCellData[] SetFeatureDatas(HexCellData[] cellDatas)
        {
            for (int i = 0; i < cellDatas.Length; i++)
            {
                MapFeature mapFeature = null;

                if ((int)mapShapeConfig.mapShape < 1000 && !cellDatas[i].isGhostCell)
                {
                    if (cellDatas[i].featureType == HexCellFeature.None)
                    {
                        Dictionary<int, List<MapFeature>> features = Configurations._configs.mapFeatures.GetSpawnableFeaturesTypesForBiomeAndBlocker(cellDatas[i].currentBiome, cellDatas[i].blockerType);
                        if (features.Count > 0)
                        {
                            for (int y = 5; y >= 1; y--)
                            {
                                if (mapFeature == null)
                                {
                                    List<MapFeature> features2;
                                    if (!features.TryGetValue(y, out features2))
                                    {
                                        continue;
                                    }
                                    if (features2.Count > 1)
                                    {
                                        List<MapFeature> _features = new List<MapFeature>();
                                        for (int z = 0; z < features2.Count; z++)
                                        {
                                            if (Helper.ChanceNormalizedToBool(mapInfo.GetFeatureSpawnChanceByType(features2[z].FeatureType)))
                                            {
                                                _features.Add(features2[z]);
                                            }
                                        }

                                        if (_features.Count > 0)
                                        {
                                            int rand = Helper.RandomRange(0, _features.Count);
                                            mapFeature = _features[rand];
                                        }
                                    }
                                    else if (features2.Count == 1 && Helper.ChanceNormalizedToBool(mapInfo.GetFeatureSpawnChanceByType(features2[0].FeatureType)))
                                    {
                                        mapFeature = features2[0];
                                    }
                                }
                            }
                        }

                        if (mapFeature != null)
                        {
                            if (mapFeature.IsBlocker)
                            {
                                cellDatas[i].blockerType = mapFeature.FeatureType;
                            }
                            else
                            {
                                cellDatas[i].featureType = mapFeature.FeatureType;
                                cellDatas[i].currentFeatureType = mapFeature.FeatureType;
                            }
                        }
                    }
                }
            }
            return cellDatas;
        }

        /// <summary>
        /// Counts the six ring-one coordinates around the record whose index lookup succeeds and
        /// whose current biome is in biomes. Off-map coordinates return -1 and are skipped. Each
        /// neighbour counts once even if biomes repeats a value.
        /// </summary>
        public int GetNeighborWithBiomesCount(HexCellData[] cellDatas, int cellIndex, HexCellBiome[] biomes)
        {
            int count = 0;
            List<HexCoordinates> cellCoords = GetCellCoordsOfRange(cellDatas[cellIndex], 1);
            for (int i = 0; i < cellCoords.Count; i++)
            {
                int grassSpawnCellIndex = GetCellIndex(cellDatas, cellCoords[i]);
                if (grassSpawnCellIndex > -1)
                {
                    for (int j = 0; j < biomes.Length; j++)
                    {
                        if (cellDatas[grassSpawnCellIndex].currentBiome == biomes[j])
                        {
                            count++;
                            break;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Lists every axial coordinate within range as a hexagon. The lower half goes row by row
        /// from z - range up to z, widening on the left; the upper half goes from z + range down to
        /// z + 1, widening on the right. Range 1 at (0,0) gives
        /// (0,-1),(1,-1),(-1,0),(0,0),(1,0),(-1,1),(0,1), which is 7 cells, and range r gives
        /// 3r(r+1)+1. Range 0 or less yields only the record's own coordinate. Coordinates are not
        /// checked against the map.
        /// </summary>
        public List<HexCoordinates> GetCellCoordsInRange(HexCellData cellData, int range)
        {
            List<HexCoordinates> cellCoords = new List<HexCoordinates>();
            int x = cellData.coordinates.X;
            int z = cellData.coordinates.Z;

            if (range > 0)
            {
                int yOffset = 0;
                for (int i = z - range; i <= z; i++)
                {
                    for (int j = x - yOffset; j <= x + range; j++)
                    {
                        cellCoords.Add(new HexCoordinates(j, i));
                    }
                    yOffset++;
                }

                int yOffset2 = 0;
                for (int i = z + range; i > z; i--)
                {
                    for (int j = x - range; j <= x + yOffset2; j++)
                    {
                        cellCoords.Add(new HexCoordinates(j, i));
                    }
                    yOffset2++;
                }
            }
            else
            {
                cellCoords.Add(cellData.coordinates);
            }

            return cellCoords;
        }

        /// <summary>
        /// Returns the ring at exactly range by removing the range - 1 hexagon, so range 1 gives 6
        /// coordinates and range 2 gives 12. Except relies on HexCoordinates equality and also
        /// drops duplicates. Range 0 or less returns the centre.
        /// </summary>
        public List<HexCoordinates> GetCellCoordsOfRange(HexCellData cellData, int range)
        {
            List<HexCoordinates> rangeCoordsList = GetCellCoordsInRange(cellData, range);
            if (range > 0)
            {
                List<HexCoordinates> excludingRangeCoordsList = GetCellCoordsInRange(cellData, range - 1);

                return rangeCoordsList.Except(excludingRangeCoordsList).ToList();
            }
            else
            {
                return rangeCoordsList;
            }
        }
        #endregion

        #region perlin noise

        /// <summary>
        /// Produces one color per pixel from a landscape-shaped, quantized Perlin value. The seed's
        /// absolute value is split into its first and second half of digits to offset the noise:
        /// 123456 gives offsets 123 and 456, and with an odd digit count, 12345 gives 12 and 34.
        /// Each sample is multiplied by the landscape curve evaluated on a radial gradient, then
        /// snapped to steps of 0.2, or to 0 or 1 when binary.
        /// </summary>
        private Color[] CalculateNoise(int width, int height, int seed, float scale, float heightScale, LandscapeType type, Vector2 normalizedCurveOffset, bool binary = false)
        {
            Color[] pixels = new Color[width * height];

            int actualSeed = Mathf.Abs(seed);

            string stringSeed = actualSeed.ToString();

            float offsetX = float.Parse(stringSeed.Substring(0, stringSeed.Length / 2));
            float offsetY = float.Parse(stringSeed.Substring(stringSeed.Length / 2, stringSeed.Length / 2));

            // The curve comes from the landscape configuration that matches the map's landscape
            // type.
            AnimationCurve curve = Configurations._configs.mapShapes.GetLandscapeConfigurationsByLandscapeType(type).Value.curve;

            // Gradient values are indexed [x, y]; normalizedCurveOffset is passed through to the
            // gradient builder.
            float[,] values = CreateRadialGradient(width, height, normalizedCurveOffset);

            float[,] landScape = new float[width, height];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < height; x++)
                {
                    float randValX = ((float)x / width) * scale;
                    float randValY = ((float)y / height) * scale;

                    float value = offsetX + randValX;
                    float value2 = offsetY + randValY;

                    // Unity's PerlinNoise can slightly leave 0..1, hence the clamp before
                    // heightScale multiplies the value.
                    float perlinVal = Mathf.Clamp(Mathf.PerlinNoise(value, value2), 0, 1) * heightScale;
                    float curveVal = curve.Evaluate(values[x, y]);

                    landScape[x, y] = curveVal;

                    perlinVal = curveVal * perlinVal;

                    if (binary)
                    {
                        // Binary mode: anything above 0.01 becomes 1, so only flat zero areas stay
                        // 0.
                        perlinVal = perlinVal > 0.01f ? 1 : 0;
                    }
                    else
                    {
                        // (int)(v * 5) * 0.2 snaps down to 0, 0.2, 0.4 and so on, so 0.67 becomes
                        // 0.6.
                        perlinVal = ((int)(perlinVal * 5)) * 0.2f;
                    }

                    // Row-major index y * width + x, which matches the layout SetPixels expects.
                    pixels[y * width + x] = new Color(perlinVal, perlinVal, perlinVal);
                }
            }

            // The curve-only values become landscapeMap, and Apply uploads them.
            landscapeMap = HexMetrics.ArrayToImage(landScape);
            landscapeMap.Apply();

            return pixels;
        }
        #endregion
    }
}
