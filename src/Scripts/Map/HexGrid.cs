using System;
using System.Collections;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map.Decoration;
using TerraScape.Map.Editor;
using UnityEngine;

namespace TerraScape.Map
{
    /// <summary>
    /// Creates the cells and chunks of a map and manages the objects that are placed on them.
    /// </summary>
    public class HexGrid : MonoBehaviour
    {
        #region Fields

        [SerializeField] HexCell cellPrefab;
        [SerializeField] HexGridChunk chunkPrefab;

        [Header("Map Generation")]
        [SerializeField] HeightmapMapGeneration heightmapMapGeneration;
        [SerializeField] WFCMapGeneration wfcMapGeneration;

        [Header("Map Objects")]
        [SerializeField] FeatureSpawner featureSpawner;
        [SerializeField] GameObject riverPrefab;
        [SerializeField] GameObject transitionPrefab;
        [SerializeField] GameObject borderCliffPrefab;

        public HexMapEditor hexMapEditor;

        public int chunkCountX, chunkCountZ;
        int cellCountX, cellCountZ;

        public HexCell[] cells;
        HexGridChunk[] chunks;

        MapData mapData;
        MapGeneration mapGeneration;

        Dictionary<HexCell, GameObject> blockerObjects = new Dictionary<HexCell, GameObject>();
        List<GameObject> riverCells = new List<GameObject>();

        public bool mapCreationCompleted = false;
        public Action onMapCreationCompleted;

        #endregion

        #region Properties

        public HexGridChunk[] GetHexGridChunks
        {
            get
            {
                return chunks;
            }
        }

        /// <summary>
        /// The river objects of all cells that carry a river.
        /// </summary>
        public List<GameObject> RiverCells
        {
            get
            {
                return riverCells;
            }
        }

        #endregion

        #region Map Creation

        /// <summary>
        /// Creates the map of the loaded game.
        /// </summary>
        public void InitializeMap()
        {
            MapData loadedMapData = GameData.loadedData.mapData;
            InitializeMap(loadedMapData, loadedMapData.allCellDatas != null && loadedMapData.allCellDatas.Count > 0);
        }

        /// <summary>
        /// Creates the map of the given map data, either from its saved cells or generated from its seed.
        /// </summary>
        public void InitializeMap(MapData mapData, bool loadCellDatas)
        {
            this.mapData = mapData;
            mapCreationCompleted = false;

            MapChunkSize chunkSize = Configurations._configs.mapInfos.GetMapChunkSizesBySize(mapData.mapSize).Value;
            chunkCountX = chunkSize.chunkCount;
            chunkCountZ = chunkSize.chunkCount;
            cellCountX = chunkCountX * HexMetrics.ChunkSizeX;
            cellCountZ = chunkCountZ * HexMetrics.ChunkSizeZ;

            CreateChunks();

            if (loadCellDatas && mapData.allCellDatas.Count > 0)
            {
                mapGeneration = null;
                OnMapCreated(CreateCells(mapData.allCellDatas), false);
            }
            else
            {
                mapGeneration = TerraScape.UI.DebugOptionsPanel.GetToggledWFC() ? (MapGeneration)wfcMapGeneration : heightmapMapGeneration;
                mapGeneration.InitializeMap(mapData, GetHashedSeed(mapData.seed));
                mapGeneration.CreateMap(cellPrefab, OnCellCreated, createdCells => OnMapCreated(createdCells, true));
            }
        }

        void CreateChunks()
        {
            chunks = new HexGridChunk[chunkCountX * chunkCountZ];

            for (int z = 0, i = 0; z < chunkCountZ; z++)
            {
                for (int x = 0; x < chunkCountX; x++)
                {
                    HexGridChunk chunk = Instantiate(chunkPrefab);
                    chunk.transform.SetParent(transform, false);
                    chunk.name = "Chunk " + i.ToString();
                    chunk.chunkNumber = i;
                    chunks[i++] = chunk;
                }
            }
        }

        HexCell[] CreateCells(List<HexCellData> cellDatas)
        {
            HexCellData[] orderedDatas = new HexCellData[cellCountX * cellCountZ];
            for (int i = 0; i < cellDatas.Count; i++)
            {
                int index = GetCellIndex(orderedDatas, cellDatas[i].coordinates);
                if (index > -1)
                    orderedDatas[index] = cellDatas[i];
            }

            HexCell[] newCells = new HexCell[cellCountX * cellCountZ];

            for (int z = 0, i = 0; z < cellCountZ; z++)
            {
                for (int x = 0; x < cellCountX; x++, i++)
                {
                    Vector3 position;
                    position.x = (x + z * 0.5f - z / 2) * (HexMetrics.InnerRadius * 2f);
                    position.y = 0f;
                    position.z = z * (HexMetrics.OuterRadius * 1.5f);

                    HexCell cell = Instantiate(cellPrefab, transform);
                    cell.Intitialize(new HexCellData(orderedDatas[i]), position);
                    cell.InitPropSpawnPositions();

                    if (x > 0)
                    {
                        cell.SetNeighbor(HexDirection.W, newCells[i - 1]);
                    }
                    if (z > 0)
                    {
                        if ((z & 1) == 0)
                        {
                            cell.SetNeighbor(HexDirection.SE, newCells[i - cellCountX]);
                            if (x > 0)
                            {
                                cell.SetNeighbor(HexDirection.SW, newCells[i - cellCountX - 1]);
                            }
                        }
                        else
                        {
                            cell.SetNeighbor(HexDirection.SW, newCells[i - cellCountX]);
                            if (x < cellCountX - 1)
                            {
                                cell.SetNeighbor(HexDirection.SE, newCells[i - cellCountX + 1]);
                            }
                        }
                    }

                    AddCellToChunk(x, z, cell);
                    newCells[i] = cell;
                }
            }

            return newCells;
        }

        void OnCellCreated(int chunkCount, int x, int z, HexCell cell)
        {
            AddCellToChunk(x, z, cell);
        }

        void AddCellToChunk(int x, int z, HexCell cell)
        {
            int chunkX = x / HexMetrics.ChunkSizeX;
            int chunkZ = z / HexMetrics.ChunkSizeZ;
            int chunkNumber = chunkX + chunkZ * chunkCountX;
            HexGridChunk chunk = chunks[chunkNumber];

            int localX = x - chunkX * HexMetrics.ChunkSizeX;
            int localZ = z - chunkZ * HexMetrics.ChunkSizeZ;
            chunk.AddCell(localX + localZ * HexMetrics.ChunkSizeX, cell);

            cell.SetData(x + z * cellCountX, chunkNumber, chunk);
        }

        void OnMapCreated(HexCell[] createdCells, bool generated)
        {
            cells = createdCells;

            if (generated)
            {
                cells = mapGeneration.SetElevations(cells);
                cells = mapGeneration.CreateRivers(cells);
                cells = mapGeneration.SetBiomes(cells, this);
                cells = mapGeneration.SetMountains(cells);
                cells = mapGeneration.SetFeatures(cells);
                cells = mapGeneration.SetMountainRidges(cells, this);
            }

            ApplyCellDatas(mapData.modifiedCellDatas);

            for (int i = 0; i < cells.Length; i++)
            {
                cells[i].OnElevationUpdate();
                cells[i].VertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cells[i].OriginalBiome, cells[i].CurrentBiome);
                cells[i].UpdateCollider();
            }

            for (int i = 0; i < cells.Length; i++)
            {
                SpawnCellObjects(cells[i]);
            }

            hexMapEditor.Initialize(this, mapData);

            mapCreationCompleted = true;
            onMapCreationCompleted?.Invoke();
        }

        /// <summary>
        /// Overrides the data of the cells at the coordinates of the given datas.
        /// </summary>
        void ApplyCellDatas(List<HexCellData> cellDatas)
        {
            if (cellDatas == null)
                return;

            for (int i = 0; i < cellDatas.Count; i++)
            {
                HexCell cell = GetCell(cellDatas[i].coordinates);
                if (cell == null)
                    continue;

                int cellNumber = cell.CellNumber;
                int chunkNumber = cell.CellData.chunkNumber;

                cell.SetCellData(cellDatas[i]);
                cell.SetData(cellNumber, chunkNumber, cell.chunk);
            }
        }

        void SpawnCellObjects(HexCell cell)
        {
            if (cell.BlockerType != HexCellFeature.None)
                SpawnFeatureOrBlocker(cell, cell.BlockerType, false, true);

            if (cell.CurrentFeatureType != HexCellFeature.None)
                SpawnFeatureOrBlocker(cell, cell.CurrentFeatureType, false, true);

            if (cell.mountainRidgeDirection.HasValue)
            {
                HexCell otherCell = cell.GetNeighbor(cell.mountainRidgeDirection.Value);
                if (otherCell != null)
                    SpawnMountainRidge(cell, otherCell);
            }

            RepaintRiver(cell);
            RepaintTransitions(cell, true);
            RepaintBorderCliffs(cell);
            SpawnCellDecorations(cell, cell.CurrentBiome);
        }

        /// <summary>
        /// Removes all cells, chunks and the objects on them.
        /// </summary>
        public void DestroyMap()
        {
            if (mapGeneration != null)
            {
                mapGeneration.DestroyMap();
                mapGeneration = null;
            }

            if (chunks != null)
            {
                for (int i = 0; i < chunks.Length; i++)
                {
                    if (chunks[i] != null)
                        Destroy(chunks[i].gameObject);
                }
            }

            cells = null;
            chunks = null;
            blockerObjects.Clear();
            riverCells.Clear();

            chunkCountX = 0;
            chunkCountZ = 0;
            cellCountX = 0;
            cellCountZ = 0;

            mapCreationCompleted = false;
        }

        /// <summary>
        /// Generates the cell datas of the given map without creating the map and returns a sprite that shows one pixel per cell.
        /// </summary>
        public IEnumerator GetHightmapMapDataSprite(MapData mapData, Action<Sprite> callback)
        {
            yield return null;

            heightmapMapGeneration.InitializeMap(mapData, GetHashedSeed(mapData.seed));
            heightmapMapGeneration.InitializeMapData();

            HexCellData[] cellDatas = heightmapMapGeneration.CreateCellDatas();
            cellDatas = heightmapMapGeneration.SetElevationDatas(cellDatas);
            cellDatas = heightmapMapGeneration.CreateRiverDatas(cellDatas);

            yield return null;

            cellDatas = heightmapMapGeneration.SetBiomeDatas(cellDatas);
            cellDatas = heightmapMapGeneration.SetMountainCellDatas(cellDatas);
            cellDatas = heightmapMapGeneration.SetFeatureDatas(cellDatas);

            heightmapMapGeneration.DestroyMap();

            int width = Configurations._configs.mapInfos.GetMapChunkSizesBySize(mapData.mapSize).Value.chunkCount * HexMetrics.ChunkSizeX;
            int height = cellDatas.Length / width;

            Texture2D texture = new Texture2D(width, height);
            texture.filterMode = FilterMode.Point;
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.name = "Map Preview " + mapData.seed;

            for (int z = 0, i = 0; z < height; z++)
            {
                for (int x = 0; x < width; x++, i++)
                {
                    texture.SetPixel(x, z, cellDatas[i].isGhostCell ? Color.clear : cellDatas[i].vertexColor);
                }
            }
            texture.Apply();

            callback?.Invoke(Sprite.Create(texture, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f)));
        }

        /// <summary>
        /// Turns the seed of a map into the number that seeds its generation, the same on every machine.
        /// </summary>
        static int GetHashedSeed(string seed)
        {
            unchecked
            {
                int hash = 17;
                for (int i = 0; i < seed.Length; i++)
                {
                    hash = hash * 31 + seed[i];
                }
                return hash;
            }
        }

        #endregion

        #region Cells

        public HexCell GetCell(Vector3 position)
        {
            position = transform.InverseTransformPoint(position);
            return GetCell(HexCoordinates.FromPosition(position));
        }

        public HexCell GetCell(HexCoordinates coordinates)
        {
            int z = coordinates.Z;
            if (z < 0 || z >= cellCountZ)
                return null;

            int x = coordinates.X + z / 2;
            if (x < 0 || x >= cellCountX)
                return null;

            return cells[x + z * cellCountX];
        }

        public int GetCellIndex<T>(T[] cells, HexCoordinates coordinates)
        {
            int z = coordinates.Z;
            if (z < 0 || z >= cellCountZ)
                return -1;

            int x = coordinates.X + z / 2;
            if (x < 0 || x >= cellCountX)
                return -1;

            int index = x + z * cellCountX;
            return index < cells.Length ? index : -1;
        }

        public int GetNeighborWithBiomeCount(HexCell[] cells, int cellIndex, HexCellBiome biome)
        {
            return cells[cellIndex].GetNeighborsWithBiome(biome).Count;
        }

        public int GetNeighborWithBiomesCount(HexCell[] cells, int cellIndex, HexCellBiome[] biomes)
        {
            return cells[cellIndex].GetNeighborsWithBiomes(biomes).Count;
        }

        /// <summary>
        /// Counts the cells of the map.
        /// </summary>
        /// <param name="cellCount">Playable cells.</param>
        /// <param name="landCellCount">Playable cells above water.</param>
        /// <param name="waterCellCount">Playable cells under water.</param>
        /// <param name="freeCellCount">Playable cells without building, extra or blocker.</param>
        /// <param name="freeWaterCellCount">Free cells under water.</param>
        /// <param name="freeLandCellCount">Free cells above water.</param>
        /// <param name="blockerCount">Playable cells with a blocker.</param>
        /// <param name="featureCount">Playable cells whose map placed a feature.</param>
        /// <param name="currentFeatureCount">Playable cells that carry a feature now.</param>
        /// <returns>The number of all cells, ghost cells included.</returns>
        public int GetCellCount(out int cellCount, out int landCellCount, out int waterCellCount,
            out int freeCellCount, out int freeWaterCellCount, out int freeLandCellCount,
            out int blockerCount, out int featureCount, out int currentFeatureCount)
        {
            cellCount = 0;
            landCellCount = 0;
            waterCellCount = 0;
            freeCellCount = 0;
            freeWaterCellCount = 0;
            freeLandCellCount = 0;
            blockerCount = 0;
            featureCount = 0;
            currentFeatureCount = 0;

            for (int i = 0; i < cells.Length; i++)
            {
                HexCell cell = cells[i];
                if (cell.IsGhostCell)
                    continue;

                cellCount++;
                if (cell.IsUnderwater)
                    waterCellCount++;
                else
                    landCellCount++;

                if (IsFreeBuildable(cell))
                {
                    freeCellCount++;
                    if (cell.IsUnderwater)
                        freeWaterCellCount++;
                    else
                        freeLandCellCount++;
                }

                if (cell.BlockerType != HexCellFeature.None)
                    blockerCount++;
                if (cell.FeatureType != HexCellFeature.None)
                    featureCount++;
                if (cell.CurrentFeatureType != HexCellFeature.None)
                    currentFeatureCount++;
            }

            return cells.Length;
        }

        static bool IsFreeBuildable(HexCell cell)
        {
            return !cell.IsGhostCell && cell.IsUnbuilt && cell.BlockerType == HexCellFeature.None;
        }

        static bool IsDemolishableBuilding(HexCell cell)
        {
            return !cell.IsGhostCell && cell.MergedBuildingType == MergedBuildingType.None
                && cell.BuildingType != BuildingType.None && cell.BuildingType != BuildingType.Keep;
        }

        public bool HasAnyFreeBuildableCell()
        {
            for (int i = 0; i < cells.Length; i++)
            {
                if (IsFreeBuildable(cells[i]))
                    return true;
            }
            return false;
        }

        public bool HasAnyDemolishableBuilding()
        {
            for (int i = 0; i < cells.Length; i++)
            {
                if (IsDemolishableBuilding(cells[i]))
                    return true;
            }
            return false;
        }

        public bool HasAnyDemolishableMergedBuilding()
        {
            for (int i = 0; i < cells.Length; i++)
            {
                if (!cells[i].IsGhostCell && cells[i].MergedBuildingType != MergedBuildingType.None)
                    return true;
            }
            return false;
        }

        public bool HasAnyDemolishableBlocker()
        {
            for (int i = 0; i < cells.Length; i++)
            {
                if (!cells[i].IsGhostCell && cells[i].BlockerType != HexCellFeature.None && cells[i].BlockerType != HexCellFeature.Unbuildable)
                    return true;
            }
            return false;
        }

        public bool HasDemolishableLandBuildings()
        {
            for (int i = 0; i < cells.Length; i++)
            {
                if (IsDemolishableBuilding(cells[i]) && !cells[i].IsUnderwater)
                    return true;
            }
            return false;
        }

        public bool HasDemolishableWaterBuildings()
        {
            for (int i = 0; i < cells.Length; i++)
            {
                if (IsDemolishableBuilding(cells[i]) && cells[i].IsUnderwater)
                    return true;
            }
            return false;
        }

        #endregion

        #region Features and Props

        /// <summary>
        /// Places the object of a feature or blocker on the cell.
        /// </summary>
        /// <param name="setData">Also sets the feature as the cell's current feature, or as its blocker.</param>
        /// <param name="randomRotation">Turns the object by a random step of 60 degrees.</param>
        public void SpawnFeatureOrBlocker(HexCell cell, HexCellFeature feature, bool setData, bool randomRotation)
        {
            if (feature == HexCellFeature.None)
                return;

            bool isBlocker = feature.IsBlocker();

            if (setData)
            {
                if (isBlocker)
                    cell.SetBlocker(feature);
                else
                    cell.SetCurrentFeature(feature);
            }

            if (cell.IsGhostCell && !cell.IsHalfOrThirdCell)
                return;

            if (isBlocker)
            {
                DestroyBlockerObject(cell);
                if (feature != HexCellFeature.River)
                    blockerObjects[cell] = featureSpawner.SpawnFeature(cell, feature, true, randomRotation);
            }
            else
            {
                RemoveFeatures(cell);
                cell.featureObject = featureSpawner.SpawnFeature(cell, feature, false, randomRotation);
            }
        }

        public void SpawnMountainRidge(HexCell cell, HexCell otherCell)
        {
            if (cell.mountainRidgeObject != null)
                Destroy(cell.mountainRidgeObject);

            cell.mountainRidgeObject = featureSpawner.SpawnMountainRidge(cell, otherCell);
        }

        /// <summary>
        /// Replaces the props of the cell with the ones of the given biome.
        /// </summary>
        public void SpawnCellDecorations(HexCell cell, HexCellBiome biome)
        {
            DestroyProps(cell);
            featureSpawner.SpawnProps(cell, biome);
            cell.onChangeProps?.Invoke(cell);
        }

        public void RemoveProps(HexCell cell)
        {
            DestroyProps(cell);
            cell.onChangeProps?.Invoke(cell);
        }

        public void RemoveFeatures(HexCell cell)
        {
            if (cell.featureObject != null)
            {
                Destroy(cell.featureObject);
                cell.featureObject = null;
            }
        }

        public void RemoveBlockerFeatures(HexCell cell)
        {
            DestroyBlockerObject(cell);

            if (cell.mountainRidgeObject != null)
            {
                Destroy(cell.mountainRidgeObject);
                cell.mountainRidgeObject = null;
            }
        }

        /// <summary>
        /// Removes the props, the feature and the blocker objects of the cell.
        /// </summary>
        public void RemovePropsAndFeatures(HexCell cell)
        {
            DestroyProps(cell);
            RemoveFeatures(cell);
            RemoveBlockerFeatures(cell);
            cell.onChangeProps?.Invoke(cell);
        }

        void DestroyProps(HexCell cell)
        {
            for (int i = 0; i < cell.props.Count; i++)
            {
                if (cell.props[i] != null)
                    Destroy(cell.props[i]);
            }
            cell.props.Clear();
        }

        void DestroyBlockerObject(HexCell cell)
        {
            GameObject blockerObject;
            if (blockerObjects.TryGetValue(cell, out blockerObject))
            {
                if (blockerObject != null)
                    Destroy(blockerObject);
                blockerObjects.Remove(cell);
            }
        }

        #endregion

        #region Rivers, Transitions and Cliffs

        /// <summary>
        /// Shows or hides the rivers of the cell and its neighbors.
        /// </summary>
        public void RepaintRivers(HexCell cell)
        {
            RepaintRiver(cell);
            for (int i = 0; i < cell.neighbors.Length; i++)
            {
                if (cell.neighbors[i] != null)
                    RepaintRiver(cell.neighbors[i]);
            }
        }

        void RepaintRiver(HexCell cell)
        {
            bool showRiver = cell.HasRiver && (!cell.IsGhostCell || cell.IsHalfOrThirdCell);

            if (showRiver)
            {
                if (cell.riverDecal == null || !riverCells.Contains(cell.riverDecal))
                {
                    cell.riverDecal = Instantiate(riverPrefab, cell.transform);
                    cell.riverDecal.name = "River";
                    cell.riverDecal.transform.localPosition = new Vector3(0f, cell.RiverSurfaceY - cell.Position.y, 0f);
                    riverCells.Add(cell.riverDecal);
                }

                HexDirection direction = cell.HasOutgoingRiver ? cell.OutgoingRiver : cell.IncomingRiver;
                cell.riverDecal.transform.localRotation = Quaternion.Euler(0f, 30f + 60f * (int)direction, 0f);
            }
            else if (cell.riverDecal != null && riverCells.Remove(cell.riverDecal))
            {
                Destroy(cell.riverDecal);
                cell.riverDecal = null;
            }
        }

        /// <summary>
        /// Updates the transitions of all edges of the cell.
        /// </summary>
        /// <param name="updateServer">Also rebuilds the transitions whose type did not change.</param>
        /// <param name="action">Called when the transitions are done.</param>
        public void RepaintAllTransitions(HexCell cell, bool updateServer, Action action)
        {
            RepaintTransitions(cell, updateServer);
            action?.Invoke();
        }

        void RepaintTransitions(HexCell cell, bool forceRepaint)
        {
            for (int i = 0; i < 6; i++)
            {
                HexDirection direction = (HexDirection)i;
                HexCellTransition transitionType = GetTransitionType(cell, direction);
                GameObject transition = cell.transitions[i];

                if (!forceRepaint && transitionType == cell.GetTransitionType(direction) && (transitionType == HexCellTransition.None || transition != null))
                    continue;

                if (transition != null)
                    Destroy(transition);

                transition = null;
                if (transitionType != HexCellTransition.None)
                {
                    transition = Instantiate(transitionPrefab, cell.transform);
                    transition.name = transitionType.ToString() + " " + direction.ToString();
                    transition.transform.localPosition = GetEdgeMiddle(direction);
                    transition.transform.localRotation = Quaternion.Euler(0f, 30f + 60f * i, 0f);
                }

                bool typeChanged = cell.GetTransitionType(direction) != transitionType;
                cell.transitions[i] = transition;
                cell.SetTransition(direction, transitionType, transition);

                if (!typeChanged)
                    cell.onSetTransition?.Invoke(cell);
            }
        }

        static HexCellTransition GetTransitionType(HexCell cell, HexDirection direction)
        {
            HexCell neighbor = cell.GetNeighbor(direction);
            if (neighbor == null || (cell.IsGhostCell && !cell.IsHalfOrThirdCell))
                return HexCellTransition.None;

            if (cell.HasRiverThroughEdge(direction))
            {
                if (cell.HasOutgoingRiver && cell.OutgoingRiver == direction)
                {
                    int drop = cell.Elevation - (neighbor.IsUnderwater ? neighbor.WaterLevel : neighbor.Elevation);
                    if (drop >= 2)
                        return HexCellTransition.BigWaterfall;
                    if (drop == 1)
                        return HexCellTransition.SmallWaterfall;
                }
                return HexCellTransition.RiverBank;
            }

            if (cell.mountainRidgeDirection == direction)
                return HexCellTransition.Mountain_Direct_Line;

            return HexCellTransition.None;
        }

        /// <summary>
        /// Rebuilds the cliffs of the cell and its neighbors toward cells that are not part of the map.
        /// </summary>
        public void RepaintAllBorderCliffs(HexCell cell)
        {
            RepaintBorderCliffs(cell);
            for (int i = 0; i < cell.neighbors.Length; i++)
            {
                if (cell.neighbors[i] != null)
                    RepaintBorderCliffs(cell.neighbors[i]);
            }
        }

        void RepaintBorderCliffs(HexCell cell)
        {
            for (int i = 0; i < cell.borderCliffs.Count; i++)
            {
                if (cell.borderCliffs[i] != null)
                    Destroy(cell.borderCliffs[i]);
            }
            cell.borderCliffs.Clear();

            if (cell.IsGhostCell && !cell.IsHalfOrThirdCell)
                return;

            for (int i = 0; i < 6; i++)
            {
                HexCell neighbor = cell.neighbors[i];
                if (neighbor != null && (!neighbor.IsGhostCell || neighbor.IsHalfOrThirdCell))
                    continue;

                GameObject cliff = Instantiate(borderCliffPrefab, cell.transform);
                cliff.name = "Border Cliff " + ((HexDirection)i).ToString();
                cliff.transform.localPosition = GetEdgeMiddle((HexDirection)i);
                cliff.transform.localRotation = Quaternion.Euler(0f, 30f + 60f * i, 0f);
                cell.borderCliffs.Add(cliff);
            }
        }

        static Vector3 GetEdgeMiddle(HexDirection direction)
        {
            float angle = (30f + 60f * (int)direction) * Mathf.Deg2Rad;
            return new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle)) * HexMetrics.InnerRadius;
        }

        #endregion
    }
}
