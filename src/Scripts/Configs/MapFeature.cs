using System;
using System.Collections.Generic;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class MapFeature
    {
        public HexCellFeature FeatureType;
        public string Name;
        public bool IsBlocker;
        public bool CanBeSpawnedAsReward = true;
        public Sprite Image;
        public Sprite BakedImage;
        public AudioClip AmbientClip;
        public float AmbientVolume = 1f;
        public int spawnPriority = 1;
        public List<HexCellBiome> spawnBiomes = new List<HexCellBiome>();
        public List<HexCellFeature> spawnOnBlockers = new List<HexCellFeature>();
        public List<MapFeatureVariant> variants = new List<MapFeatureVariant>();

        [NonSerialized] private string tooltipLocaCached;

        public string TooltipLocaCached
        {
            get
            {
                if (tooltipLocaCached == null)
                {
                    tooltipLocaCached = Helper.ToTooltipLocaId(FeatureType);
                }
                return tooltipLocaCached;
            }
        }

        public bool CanSpawnOn(HexCellBiome biome, HexCellFeature blocker)
        {
            if (!spawnBiomes.Contains(biome))
            {
                return false;
            }
            if (blocker == HexCellFeature.None)
            {
                return spawnOnBlockers.Count == 0 || spawnOnBlockers.Contains(HexCellFeature.None);
            }
            return spawnOnBlockers.Contains(blocker);
        }
    }
}
