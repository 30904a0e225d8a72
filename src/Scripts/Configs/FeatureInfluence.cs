using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct FeatureInfluence
    {
        public HexCellFeature type;
        public int points;
        public bool highlight;
    }
}
