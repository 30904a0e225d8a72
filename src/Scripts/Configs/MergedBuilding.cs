using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class MergedBuilding
    {
        public MergedBuildingType MergedBuildingType;
        public string MergedBuildingLoca;
        public string TooltipLoca;
        public string GlossaryUnlockID;
        public Sprite Image;
        public Sprite BakedImage;
        public AudioClip MergeClip;
        public AudioClip AmbientClip;
        public float AmbientVolume = 1f;
        public Texture2D DecalHighlightTexture;
        public Color DecalHighlightColor = Color.white;
        public MergedBuildingFormation Formation = new MergedBuildingFormation();
        public int PointsReward;
        public int DemolitionPenalty;
        public List<BuildingStack> BuildingReward = new List<BuildingStack>();
        public List<CardStack> ExtraCardReward = new List<CardStack>();
        public RangeReward RangeReward;
        public bool AdjustTerrainHeight;
        public HexCellBiome ChangedMapBiome;
        public HexCellTransition TerraceTransitionTye;
        public List<WeightedMBPrefab> WeightedPrefabs = new List<WeightedMBPrefab>();

        [NonSerialized] private List<MergedBuildingFormation> rotatedFormations;

        public List<BuildingType> GetBuildingsInFormation()
        {
            return Formation.GetBuildingTypes();
        }

        public bool ContainsBuildingType(BuildingType buildingType)
        {
            return GetBuildingsInFormation().Contains(buildingType);
        }

        public List<MergedBuildingFormation> GetRotatedFormations()
        {
            if (rotatedFormations == null)
            {
                rotatedFormations = new List<MergedBuildingFormation>();
                for (int steps = 0; steps < 6; steps++)
                {
                    MergedBuildingFormation rotated = new MergedBuildingFormation(Formation, steps);
                    if (!rotatedFormations.Exists(x => x.IsEqualTo(rotated)))
                    {
                        rotatedFormations.Add(rotated);
                    }
                }
            }
            return rotatedFormations;
        }

        public MergedBuildingFormation GetRotatedFormation(HexDirection direction, bool inverse)
        {
            return inverse ? new MergedBuildingFormation(Formation, -(int)direction) : Formation.GetRotated(direction);
        }
    }
}
