using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class HexCellData
    {
        public int cellNumber;
        public int chunkNumber;
        public int uOffset;
        public HexCoordinates coordinates;

        public int elevation;
        public int waterLevel = 1;

        public bool isGhostCell;
        public bool isHalfOrThirdCell;

        public bool hasIncomingRiver;
        public bool hasOutgoingRiver;
        public HexDirection incomingRiver;
        public HexDirection outgoingRiver;

        public Color vertexColor;
        public HexCellBiome biome = HexCellBiome.None;
        public HexCellBiome currentBiome = HexCellBiome.None;
        public HexCellBiome previewBiome = HexCellBiome.None;

        public BuildingType buildingType = BuildingType.None;
        public MergedBuildingType mergedBuildingType = MergedBuildingType.None;
        public ExtraCardType extraType = ExtraCardType.None;

        public HexCellFeature featureType = HexCellFeature.None;
        public HexCellFeature currentFeatureType = HexCellFeature.None;
        public HexCellFeature blockerType = HexCellFeature.None;

        public bool hasMountainRidge;
        [SerializeField]
        private HexDirection mountainRidge;

        public HexCellTransition[] transitionTypes = new HexCellTransition[6];
        public MapMarkerType mapMarkerType = MapMarkerType.None;

        [NonSerialized]
        public HexCoordinates?[] neighbors = new HexCoordinates?[6];
        [NonSerialized]
        public List<HexCoordinates> waterCluster = new List<HexCoordinates>();

        public HexDirection? mountainRidgeDirection
        {
            get
            {
                return hasMountainRidge ? mountainRidge : (HexDirection?)null;
            }
            set
            {
                hasMountainRidge = value.HasValue;
                if (value.HasValue)
                    mountainRidge = value.Value;
            }
        }

        public bool IsUnderwater
        {
            get
            {
                return waterLevel > elevation;
            }
        }

        public HexCellData()
        {
        }

        public HexCellData(HexCellData cellData)
        {
            cellNumber = cellData.cellNumber;
            chunkNumber = cellData.chunkNumber;
            uOffset = cellData.uOffset;
            coordinates = cellData.coordinates;

            elevation = cellData.elevation;
            waterLevel = cellData.waterLevel;

            isGhostCell = cellData.isGhostCell;
            isHalfOrThirdCell = cellData.isHalfOrThirdCell;

            hasIncomingRiver = cellData.hasIncomingRiver;
            hasOutgoingRiver = cellData.hasOutgoingRiver;
            incomingRiver = cellData.incomingRiver;
            outgoingRiver = cellData.outgoingRiver;

            vertexColor = cellData.vertexColor;
            biome = cellData.biome;
            currentBiome = cellData.currentBiome;
            previewBiome = cellData.previewBiome;

            buildingType = cellData.buildingType;
            mergedBuildingType = cellData.mergedBuildingType;
            extraType = cellData.extraType;

            featureType = cellData.featureType;
            currentFeatureType = cellData.currentFeatureType;
            blockerType = cellData.blockerType;

            hasMountainRidge = cellData.hasMountainRidge;
            mountainRidge = cellData.mountainRidge;

            transitionTypes = cellData.transitionTypes != null ? (HexCellTransition[])cellData.transitionTypes.Clone() : new HexCellTransition[6];
            mapMarkerType = cellData.mapMarkerType;

            neighbors = cellData.neighbors != null ? (HexCoordinates?[])cellData.neighbors.Clone() : new HexCoordinates?[6];
            waterCluster = cellData.waterCluster != null ? new List<HexCoordinates>(cellData.waterCluster) : new List<HexCoordinates>();
        }

        public void SetNeighbor(HexDirection direction, HexCoordinates coordinates)
        {
            neighbors[(int)direction] = coordinates;
        }
    }
}
