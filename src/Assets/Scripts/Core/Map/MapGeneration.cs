using Con = TerraScape.Configs.Configurations;
using Helper = TerraScape.Utilities.Helper;
using HexMetrics = TerraScape.Configs.HexMetrics;
using TerraScape.Configs;
using TerraScape.Utilities;
using TerraScape.Gameplay;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using MyBox;

namespace TerraScape.Map
{
    public abstract class MapGeneration : MonoBehaviour
    {
        [Header("Map Settings")]
        [Space(20)]
        [SerializeField]
        protected int riverSpawnHeight = 3;
        [SerializeField]
        protected bool makeBiggerLakesFromRivers = true;
        [SerializeField]
        protected int maxMountainNeighborCount = 2;

        [SerializeField]
        protected int riverCount = 3;
        [SerializeField]
        protected int minRiverLength = 4;
        [SerializeField]
        protected int maxRiverLength = 16;
        [SerializeField]
        protected int maxRiverNeighborBlocker = 2;

        [SerializeField]
        protected int maxLakeSize = 12;

        protected MapData mapData;
        protected TerraScape.Configs.Map mapInfo;
        protected MapChunkSize chunkInfo;
        protected MapShapeConfigurations mapShapeConfig;
        protected int hashedSeed;

        [SerializeField] private Texture2D noiseSource;
        [SerializeField] protected Texture2D islandMaskMap;
        [SerializeField] protected Texture2D shapeMap;
        [SerializeField] protected Texture2D gradientMap;
        [SerializeField] protected Texture2D maskMap;

        public abstract HexCell[] CreateMap(HexCell cellPrefab, Action<int, int, int, HexCell> onCellCreated, Action<HexCell[]> onMapCreated);

        public abstract HexCell[] SetBiomes(HexCell[] cells, HexGrid hexGrid);
        public abstract HexCell[] SetMountains(HexCell[] cells);
        public abstract HexCell[] SetFeatures(HexCell[] cells);

        public virtual void DestroyMap()
        {
            islandMaskMap = null;
            gradientMap = null;
            shapeMap = null;
            maskMap = null;
            riverCount = 0;
        }

        public virtual void InitializeMap(MapData mapData, int hashedSeed)
        {
            this.mapData = mapData;
            this.mapInfo = Con._configs.mapInfos.GetMapBySizeAndShape(mapData.mapSize, mapData.mapShape);
            this.chunkInfo = Con._configs.mapInfos.GetMapChunkSizesBySize(mapData.mapSize).Value;
            this.mapShapeConfig = Con._configs.mapShapes.GetMapShapeConfigurationsByMapShape(mapData.mapShape).Value;

            this.hashedSeed = hashedSeed;
            UnityEngine.Random.InitState(hashedSeed);

            HexMetrics.SetNoiseSourceAndCalculatePerturbArray(noiseSource);
        }

        public virtual HexCell[] SetElevations(HexCell[] cells)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                int elevation = 1;
                if (cells[i].IsGhostCell)
                {
                    int neighborTilleOnPair = 0, tillesOnPair = 0, elevationOnPair = 0;
                    for (int j = 0; j < 6; j++)
                    {
                        HexCell c = cells[i].GetNeighbor((HexDirection)j);
                        if (c != null && c.IsGhostCell == false)
                        {
                            neighborTilleOnPair++;
                            elevationOnPair += c.Elevation;
                            if (c.IsUnderwater)
                            {
                                tillesOnPair++;
                            }
                        }
                    }

                    elevation = 1;
                    if (tillesOnPair > 1)
                    {
                        elevation = Mathf.Min(elevationOnPair / neighborTilleOnPair, 0);
                    }

                    cells[i].SetElevation(elevation);
                }
                if (cells[i].IsUnderwater)
                {
                    //Make underwater elevation is smaller if cell is alone / only have ghost neighbors.
                    bool isAlone = true;
                    for (int j = 0; j < 6; j++)
                    {
                        if (cells[i].neighbors[j] != null && cells[i].neighbors[j].IsUnderwater == false)
                        {
                            isAlone = false;
                        }
                    }
                    if (isAlone)
                    {
                        cells[i].SetElevation(cells[i].Elevation - 1);
                    }
                }
            }

            return cells;
        }

        public virtual HexCell[] CreateRivers(HexCell[] cells)
        {
            List<HexCell> springs = new List<HexCell>();
            for (int i = 0; i < cells.Length; i++)
            {
                if (cells[i] != null
                    && cells[i].IsGhostCell == false
                    && cells[i].GetNeighborCount(false) == 6
                    && cells[i].BlockerType == HexCellFeature.None
                    && cells[i].Elevation >= riverSpawnHeight
                    && cells[i].GetNeighborsWithBlockers().Count <= this.maxRiverNeighborBlocker)
                {
                    springs.Add(cells[i]);
                }
            }

            int riverCountRandom = 0;
            for(int i = 0, pickIndex = 100; i < pickIndex && springs.Count > 0 && riverCountRandom < this.riverCount; i++)
            {
                int at = Helper.RandomRange(0, springs.Count);
                HexCell pick = springs[Helper.RandomRange(0, springs.Count)];
                springs.RemoveAt(at);
                if(pick.BlockerType == HexCellFeature.None)
                {
                    List<HexCell> neighborBlockers = pick.GetNeighborsWithBlocker(HexCellFeature.River);
                    if (neighborBlockers.Count == 0 && pick.GetNeighborsWithBlockers().Count <= this.maxRiverNeighborBlocker)
                    {
                        pick.SetBlocker(HexCellFeature.River);
                        List<HexCell> newRiver = new List<HexCell>();
                        newRiver.Add(pick);

                        List<HexCell> result = GenerateRiver(newRiver);
                        if (result != null)
                        {
                            riverCountRandom++;
                        }
#if UNITY_EDITOR
                        Debug.Log("Start : " + pick.coordinates + " - " + " Counts : " + riverCountRandom);
#endif
                    }
                }
            }

            return cells;
        }

        private List<HexCell> GenerateRiver(List<HexCell> riverCells)
        {
            bool sign = false;

            HexCell lastCell = riverCells.LastOrDefault();

            if(lastCell != null)
            {
                List<HexDirection> targetRiverDirection = new List<HexDirection>();
                if (!lastCell.IsUnderwater)
                {
                    foreach (HexDirection direction in Enum.GetValues(typeof(HexDirection)))
                    {
                        HexCell candidateCell = lastCell.GetNeighbor(direction);
                        if (candidateCell != null && candidateCell.IsGhostCell == false && lastCell.IsValidRiverDestination(candidateCell))
                        {
                            if (candidateCell.GetNeighborCount(false) == 6 && candidateCell.GetNeighborsWithBlockers().Count <= this.maxRiverNeighborBlocker && !candidateCell.HasRiver)
                            {
                                targetRiverDirection.Add(direction);
                            }
                        }
                    }
                }

                if (targetRiverDirection.Count > 0 && riverCells.Count < maxRiverLength)
                {
                    HexDirection chooseRiverDirection = targetRiverDirection[Helper.RandomRange(0, targetRiverDirection.Count - 1)];
                    lastCell.SetOutgoingRiver(chooseRiverDirection);
                    riverCells.Add(lastCell.GetNeighbor(chooseRiverDirection));
                    sign = GenerateRiver(riverCells) != null ? true : false; //if false, then current river search is dead end
                }
                else if (targetRiverDirection.Count == 0 && riverCells.Count >= minRiverLength)
                {
                    //Lake generation
                    if (lastCell.IsUnderwater)
                    {
                        return riverCells;
                    }
                    else
                    {
                        if (lastCell.GetNeighborsThatAreUnderwater(true).Count == 0)
                        {
                            int prevElevation = lastCell.Elevation;
                            int lakeElevation = lastCell.WaterLevel - 1;
                            lastCell.SetBiome(HexCellBiome.River);
                            lastCell.SetCurrentBiome(HexCellBiome.River);
                            lastCell.SetElevation(lakeElevation);
                            HexCell previousCell = lastCell.GetNeighbor(lastCell.IncomingRiver);
                            previousCell.SetElevation(Mathf.Min(previousCell.Elevation, lastCell.WaterLevel));

                            if (makeBiggerLakesFromRivers)
                            {
                                foreach (HexCell cell in lastCell.neighbors)
                                {
                                    if (!cell.HasRiver && cell.GetNeighborsThatAreUnderwater(true).Count == 1 && cell.Elevation == prevElevation)
                                    {
                                        cell.SetBiome(HexCellBiome.River);
                                        cell.SetCurrentBiome(HexCellBiome.River);
                                        cell.SetElevation(lakeElevation);
                                    }
                                }
                            }
                            sign = true;
                        }
                    }
                }
                else
                {
                    sign = false;
                }
            }

            if (!sign)
            {
                foreach (HexCell cell in riverCells)
                {
                    cell.RemoveRiver();
                }
                return null;
            }

            return riverCells;
        }

        public virtual HexCell[] SetMountainRidges(HexCell[] cells, HexGrid hexGrid)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                if (cells[i].BlockerType == HexCellFeature.MountainRange_Middle)
                {
                    float spawnRate = Con._configs.mapTransitions.GetMapTransition(HexCellTransition.Mountain_Direct_Line).SpawnChance;
                    if (!cells[i].HasMountainRidge && Helper.ChanceNormalizedToBool(spawnRate))
                    {
                        List<HexCell> mountainRangeMiddleNeighborCells = cells[i].GetNeighborsWithBlocker(HexCellFeature.MountainRange_Middle);
                        mountainRangeMiddleNeighborCells.RemoveAll(x => x.mountainRidgeDirection.HasValue && x.GetNeighbor(x.mountainRidgeDirection.Value) == cells[i]);
                        if (mountainRangeMiddleNeighborCells.Count > 0)
                        {
                            HexCell targetMiddle = mountainRangeMiddleNeighborCells[Helper.RandomRange(0, mountainRangeMiddleNeighborCells.Count)];
                            cells[i].SetMountainRidgeDirection(cells[i].GetDirection(targetMiddle));
                        }
                    }
                }
            }
            return cells;
        }

        public List<HexCell> GetRiverFromSpring(HexCell cell, List<HexCell> river)
        {
            river.Add(cell);
            if (cell.HasOutgoingRiver)
            {
                HexCell neighbor = cell.GetNeighbor(cell.OutgoingRiver);
                return GetRiverFromSpring(neighbor, river);
            }
            return river;
        }

        public virtual HexCellData[] SetElevationDatas(HexCellData[] cellDatas)
        {
            for (int i = 0; i < cellDatas.Length; i++)
            {
                int elevation = 1;
                if (cellDatas[i].isGhostCell)
                {
                    int neighborTilleOnPair = 0, tillesOnPair = 0, elevationOnPair = 0;
                    for (int j = 0; j < 6; j++)
                    {
                        HexCellData n = GetCellData(cellDatas, cellDatas[i].neighbors[j]);
                        if (n != null && n.isGhostCell == false)
                        {
                            neighborTilleOnPair++;
                            elevationOnPair += n.elevation;
                            if (n.IsUnderwater)
                            {
                                tillesOnPair++;
                            }
                        }
                    }

                    elevation = 1;
                    if (tillesOnPair > 1)
                    {
                        elevation = Mathf.Min(elevationOnPair / neighborTilleOnPair, 0);
                    }

                    cellDatas[i].elevation = elevation;
                }
                if (cellDatas[i].IsUnderwater)
                {
                    //Make underwater elevation is smaller if cell is alone / only have ghost neighbors.
                    bool isAlone = true;
                    for (int j = 0; j < 6; j++)
                    {
                        if (GetCellData(cellDatas, cellDatas[i].neighbors[j]) != null && GetCellData(cellDatas, cellDatas[i].neighbors[j]).IsUnderwater == false)
                        {
                            isAlone = false;
                        }
                    }
                    if (isAlone)
                    {
                        cellDatas[i].elevation = cellDatas[i].elevation - 1;
                    }
                }
            }

            return cellDatas;
        }

        public virtual HexCellData[] CreateRiverDatas(HexCellData[] cellDatas)
        {
            List<int> springs = new List<int>();
            for (int i = 0; i < cellDatas.Length; i++)
            {
                if (cellDatas[i] != null
                    && cellDatas[i].isGhostCell == false
                    && cellDatas[i].blockerType == HexCellFeature.None
                    && cellDatas[i].elevation >= riverSpawnHeight)
                {
                    int totalBlocker = 0;
                    int entireCell = 0;
                    for(int j = 0; j < cellDatas[i].neighbors.Length; j++)
                    {
                        if (cellDatas[i].neighbors[j] != null)
                        {
                            if (GetCellData(cellDatas, cellDatas[i].neighbors[j]).blockerType != HexCellFeature.None)
                            {
                                totalBlocker++;
                            }
                            if (!cellDatas[i].isGhostCell)
                            {
                                entireCell++;
                            }
                        }
                    }
                    if (entireCell == 6 && totalBlocker <= this.maxRiverNeighborBlocker)
                    {
                        springs.Add(i);
                    }
                }
            }

            int riverCountRandom = 0;
            for(int i = 0, pickIndex = 100; i < pickIndex && springs.Count > 0 && riverCountRandom < this.riverCount; i++)
            {
                int at = Helper.RandomRange(0, springs.Count);
                int pick = springs[Helper.RandomRange(0, springs.Count)];
                springs.RemoveAt(at);

                if(cellDatas[pick].blockerType == HexCellFeature.None)
                {
                    int neighborBlockerCount = 0;
                    int neighborRiverCount = 0;
                
                    for (int j = 0; j < cellDatas[pick].neighbors.Length; j++)
                    {
                        if (cellDatas[pick].neighbors[j] != null && GetCellData(cellDatas, cellDatas[pick].neighbors[j]).blockerType != HexCellFeature.None)
                        {
                            neighborBlockerCount++;
                            if (GetCellData(cellDatas, cellDatas[pick].neighbors[j]).blockerType == HexCellFeature.River)
                            {
                                neighborRiverCount++;
                            }
                        }
                    }
                    if (neighborRiverCount == 0 && neighborBlockerCount <= this.maxRiverNeighborBlocker)
                    {
                        cellDatas[pick].blockerType = HexCellFeature.River;
                        List<HexCellData> newRiver = new List<HexCellData>();
                        newRiver.Add(cellDatas[pick]);

                        List<HexCellData> result = GenerateRiverDatas(cellDatas, newRiver);
                        if (result != null)
                        {
                            riverCountRandom++;
                        }
#if UNITY_EDITOR
                        Debug.Log("Start : " + cellDatas[pick].coordinates + " - " + " Counts : " + riverCountRandom);
#endif
                    }
                }
            }
            return cellDatas;
        }

        private List<HexCellData> GenerateRiverDatas(HexCellData[] cellDatas, List<HexCellData> riverCellDatas)
        {
            bool sign = false;

            HexCellData lastCell = cellDatas[GetCellIndex(cellDatas, riverCellDatas[riverCellDatas.Count - 1].coordinates)];

            if (lastCell != null)
            {
                List<HexDirection> targetRiverDirection = new List<HexDirection>();
                if (!lastCell.IsUnderwater)
                {
                    foreach (HexDirection direction in Enum.GetValues(typeof(HexDirection)))
                    {
                        HexCellData candidateCell = GetCellData(cellDatas, lastCell.neighbors[(int)direction]);
                        if (candidateCell != null && candidateCell.isGhostCell == false && candidateCell.hasOutgoingRiver == false && candidateCell.hasIncomingRiver == false && candidateCell.elevation <= lastCell.elevation)
                        {
                            int totalBlocker = 0;
                            int entireCell = 0;
                            for (int j = 0; j < candidateCell.neighbors.Length; j++)
                            {
                                if (candidateCell.neighbors[j] != null)
                                {
                                    if (GetCellData(cellDatas, candidateCell.neighbors[j]).blockerType != HexCellFeature.None)
                                    {
                                        totalBlocker++;
                                    }
                                    if (!candidateCell.isGhostCell)
                                    {
                                        entireCell++;
                                    }
                                }
                            }
                            if (entireCell == 6 && totalBlocker <= maxRiverNeighborBlocker)
                            {
                                targetRiverDirection.Add(direction);
                            }
                        }
                    }
                }

                if (targetRiverDirection.Count > 0 && riverCellDatas.Count < maxRiverLength)
                {
                    HexDirection chooseRiverDirection = targetRiverDirection[Helper.RandomRange(0, targetRiverDirection.Count - 1)];

                    lastCell.outgoingRiver = chooseRiverDirection;
                    lastCell.hasOutgoingRiver = true;
                    lastCell.blockerType = HexCellFeature.River;

                    GetCellData(cellDatas, lastCell.neighbors[(int)chooseRiverDirection]).incomingRiver = chooseRiverDirection.Opposite();
                    GetCellData(cellDatas, lastCell.neighbors[(int)chooseRiverDirection]).hasIncomingRiver = true;
                    GetCellData(cellDatas, lastCell.neighbors[(int)chooseRiverDirection]).blockerType = HexCellFeature.River;

                    riverCellDatas.Add(GetCellData(cellDatas, lastCell.neighbors[(int)chooseRiverDirection]));

                    sign = GenerateRiverDatas(cellDatas, riverCellDatas) != null ? true : false; //if false, then current river search is dead end
                }
                else if (targetRiverDirection.Count == 0 && riverCellDatas.Count >= minRiverLength)
                {
                    //Lake generation
                    if (lastCell.IsUnderwater)
                    {
                        return riverCellDatas;
                    }
                    else
                    {
                        int undewaterNeighbors = 0;
                        for (int i = 0; i < lastCell.neighbors.Length; i++)
                        {
                            if (lastCell.neighbors[i] != null && GetCellData(cellDatas, lastCell.neighbors[i]).IsUnderwater)
                            {
                                undewaterNeighbors++;
                            }
                        }
                        if (undewaterNeighbors == 0)
                        {
                            int prevElevation = lastCell.elevation;
                            int lakeDepth = -1;
                            lastCell.biome = HexCellBiome.River;
                            lastCell.currentBiome = HexCellBiome.River;
                            lastCell.vertexColor = Con._configs.mapBiomes.GetBiomeVertexColor(HexCellBiome.River, HexCellBiome.Water);
                            lastCell.elevation = lakeDepth + lastCell.waterLevel;
                            
                            HexCellData cellData = GetCellData(cellDatas, lastCell.neighbors[(int)lastCell.incomingRiver]);
                            cellData.elevation = Mathf.Min(cellData.elevation, lastCell.waterLevel);

                            if (makeBiggerLakesFromRivers)
                            {
                                for (int i = 0; i < lastCell.neighbors.Length; i++)
                                {
                                    if (!GetCellData(cellDatas, lastCell.neighbors[i]).hasOutgoingRiver && !GetCellData(cellDatas, lastCell.neighbors[i]).hasIncomingRiver && GetCellData(cellDatas, lastCell.neighbors[i]).elevation == prevElevation)
                                    {
                                        int junctionCheck = 0;
                                        for (int j = 0; j < GetCellData(cellDatas, lastCell.neighbors[i]).neighbors.Length; j++)
                                        {
                                            if (GetCellData(cellDatas, lastCell.neighbors[i]).neighbors[j] != null && GetCellData(cellDatas, GetCellData(cellDatas, lastCell.neighbors[i]).neighbors[j]).IsUnderwater)
                                            {
                                                junctionCheck++;
                                            }
                                        }
                                        if (junctionCheck == 1)
                                        {
                                            GetCellData(cellDatas, lastCell.neighbors[i]).biome = HexCellBiome.River;
                                            GetCellData(cellDatas, lastCell.neighbors[i]).currentBiome = HexCellBiome.River;
                                            GetCellData(cellDatas, lastCell.neighbors[i]).vertexColor = Con._configs.mapBiomes.GetBiomeVertexColor(HexCellBiome.River, HexCellBiome.Water);
                                            GetCellData(cellDatas, lastCell.neighbors[i]).elevation = lakeDepth + lastCell.waterLevel;
                                        }
                                    }
                                }
                            }
                            sign = true;
                        }
                    }
                }
                else
                {
                    sign = false;
                }
            }

            if (!sign)
            {
                for(int i = 0; i < riverCellDatas.Count; i++)
                {
                    HexCellData cellData = cellDatas[GetCellIndex(cellDatas, riverCellDatas[i].coordinates)]; 
                    cellData.hasIncomingRiver = false;
                    cellData.hasOutgoingRiver = false;
                    cellData.blockerType = HexCellFeature.None;
                }
                return null;
            }

            return riverCellDatas;
        }

        public virtual HexCellData[] SetMountainRidgeDatas(HexCellData[] cellDatas)
        {
            for (int i = 0; i < cellDatas.Length; i++)
            {
                if (cellDatas[i].blockerType == HexCellFeature.MountainRange_Middle)
                {
                    float spawnRate = Con._configs.mapTransitions.GetMapTransition(HexCellTransition.Mountain_Direct_Line).SpawnChance;
                    if (!cellDatas[i].hasMountainRidge && Helper.ChanceNormalizedToBool(spawnRate))
                    {
                        List<HexCellData> mountainRangeMiddleNeighborCells = new List<HexCellData>();
                        for (int j = 0; j < cellDatas[i].neighbors.Length; j++)
                        {
                            if (cellDatas[i].neighbors[j] != null && GetCellData(cellDatas, cellDatas[i].neighbors[j]).blockerType == HexCellFeature.MountainRange_Middle)
                            {
                                mountainRangeMiddleNeighborCells.Add(GetCellData(cellDatas, cellDatas[i].neighbors[j]));
                            }
                        }
                        mountainRangeMiddleNeighborCells.RemoveAll(x => x.mountainRidgeDirection.HasValue && GetCellData(cellDatas, x.neighbors[(int)x.mountainRidgeDirection.Value]) == cellDatas[i]);

                        if (mountainRangeMiddleNeighborCells.Count > 0)
                        {
                            HexCellData targetMiddle = mountainRangeMiddleNeighborCells[Helper.RandomRange(0, mountainRangeMiddleNeighborCells.Count)];
                            cellDatas[i].mountainRidgeDirection = null;
                            for (int j = 0; j < cellDatas[j].neighbors.Length; j++)
                            {
                                if (cellDatas[i].neighbors[j].Equals(targetMiddle.coordinates))
                                {
                                    cellDatas[i].mountainRidgeDirection = (HexDirection)j;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return cellDatas;
        }

        public HexCellData GetCellData(HexCellData[] cellDatas, HexCoordinates? coordinates)
        {
            if(!coordinates.HasValue)
            {
                return null;
            }
            return GetCellData(cellDatas, coordinates.Value);
        }

        public HexCellData GetCellData(HexCellData[] cellDatas, HexCoordinates coordinates)
        {
            int cellWidth = chunkInfo.chunkCount * 4;
            int cellHeight = chunkInfo.chunkCount * 4;

            int z = coordinates.Z;
            if (z < 0 || z >= cellHeight)
            {
                return null;
            }
            int x = coordinates.X + z / 2;
            if (x < 0 || x >= cellWidth)
            {
                return null;
            }
            return cellDatas[x + z * cellWidth];
        }

        public int GetCellIndex(HexCellData[] cellDatas, HexCoordinates coordinates)
        {
            int cellWidth = chunkInfo.chunkCount * 4;
            int cellHeight = chunkInfo.chunkCount * 4;

            int z = coordinates.Z;
            if (z < 0 || z >= cellHeight)
            {
                return -1;
            }
            int x = coordinates.X + z / 2;
            if (x < 0 || x >= cellWidth)
            {
                return -1;
            }
            if(x + z * cellWidth < cellDatas.Length)
            {
                return x + z * cellWidth;
            }
            return -1;
        }

        protected Texture2D CreateMaskMap(int width, int height, int seed, MapShapeConfigurations mapShapeConfig, Vector2 normalizedCurveOffset)
        {
            float[,] finalMask = new float[width, height];

            if (mapShapeConfig.mapShape == MapShape.FullLand || mapShapeConfig.mapShape == MapShape.Rectangle)
            {
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        finalMask[i, j] = 1;
                    }
                }
            }
            else
            {
                float[,] gradient = CreateGradientMap(width, height, mapShapeConfig.edge0, mapShapeConfig.edge1);
                gradientMap = HexMetrics.ArrayToImage(gradient);
                gradientMap.Apply();

                float[,] shape = CreateShapeMap(width, height, seed, mapShapeConfig);

                shapeMap = HexMetrics.ArrayToImage(shape);
                shapeMap.Apply();

                finalMask = HexMetrics.MultiplyMaps(gradient, shape);

                if (mapShapeConfig.addMiddleLandmass)
                {
                    finalMask = HexMetrics.AddMap(finalMask, CreateGradientMap(width, height, mapShapeConfig.edge0 - 0.1f, mapShapeConfig.edge1 - 0.3f));
                }

                finalMask = HexMetrics.ConvertArrayToBinary(finalMask, mapShapeConfig.maskThreshold);
            }

            maskMap = HexMetrics.ArrayToImage(finalMask);

            return maskMap;
        }

        protected float[,] CreateShapeMap(int width, int height, int seed, MapShapeConfigurations mapShapeConfig)
        {
            float[,] mask = new float[width, height];
            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    float final = 0;
                    bool isLand = true;
                    if ((int)mapShapeConfig.mapShape < 1000)
                    {
                        isLand = IsLandInPerlinShape(new Vector2(HexMetrics.RescaleValue(i, 0, width, -1, 1), HexMetrics.RescaleValue(j, 0, height, -1, 1)), seed, mapShapeConfig);
                    }
                    if (isLand)
                    {
                        final = 1;
                    }
                    mask[i, j] = final;
                }
            }
            return mask;
        }

        protected float[,] CreateGradientMap(int width, int height, float edge0, float edge1)
        {
            float[,] gradientSource = CreateRadialGradient(width, height);
            float[,] gradient = new float[width, height];

            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    gradient[i, j] = HexMetrics.Smoothstep(edge0, edge1, gradientSource[i, j]);
                }
            }
            return gradient;
        }

        protected float[,] CreateRadialGradient(int width, int height)
        {
            return CreateRadialGradient(width, height, Vector2.zero);
        }

        protected float[,] CreateRadialGradient(int width, int height, Vector2 offset)
        {
            float[,] gradient = new float[width, height];
            Vector2 center = new Vector2(width / 2, height / 2);
            float max = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    gradient[x, y] = Mathf.Sqrt(Mathf.Abs(Mathf.Pow(x - center.x, 2)) + Mathf.Abs(Mathf.Pow(y - center.y, 2))); //Pythagoras
                    if (max < gradient[x, y])
                    {
                        max = gradient[x, y];
                    }
                }
            }
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    gradient[x, y] = gradient[x, y] / max;
                }
            }

            if (offset != Vector2.zero)
            {
                float[,] outy = new float[width, height];
                Vector2Int offsetCur = new Vector2Int((int)(width / 2 * offset.x), (int)(height / 2 * offset.y));
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int x1 = (width + (x + offsetCur.x)) % width;
                        int y1 = (height + (y + offsetCur.y)) % height;
                        outy[x1, y1] = gradient[x, y];
                    }
                }
                return outy;
            }

            return gradient;
        }

        protected bool IsLandInPerlinShape(Vector2 position, int seed, MapShapeConfigurations mapShapeConfig)
        {
            bool sign = false;

            if (Mathf.PerlinNoise((position.x + mapShapeConfig.perlinOffset + seed * Mathf.Pow(10, -8)) * mapShapeConfig.perlinScale,
                (position.y + mapShapeConfig.perlinOffset + seed * Mathf.Pow(10, -8)) * mapShapeConfig.perlinScale) > mapShapeConfig.perlinThreshold + mapShapeConfig.perlinThreshold * position.sqrMagnitude)
            {
                sign = true;
            }
            return sign;
        }
    }
}
