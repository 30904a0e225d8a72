using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct MapShapeConfigurations
    {
        public MapShape mapShape;
        public float edge0;
        public float edge1;
        public bool addMiddleLandmass;
        public float perlinOffset;
        public float perlinScale;
        public float perlinThreshold;
        public float maskThreshold;
    }
}
