using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class HeightMapGenConfigs
    {
        public bool useDefaults = true;
        public int grassClustersMaxCount = 10;
        public int grassClusterRange = 8;
        public float grassClusterChanceDecreasePerRange = 0.05f;
        public int thicketClustersMaxCount = 10;
        public int thicketClusterRange = 4;
        public float thicketClusterChanceDecreasePerRange = 0.1f;
        public int swampClustersMaxCount = 5;
        public int swampClusterRange = 3;
        public float swampClusterChanceDecreasePerRange = 0.1f;
        public float noiseMapScale = 6f;
        public float heightMapScale = 1f;
        public float elevationScale = 5f;
        public int heightMapElevationOffset;
        public int minSeaTilesForCoast = 2;
        public Texture2D[] customHeightMaps;
        public Texture2D[] customMaskMaps;
    }
}
