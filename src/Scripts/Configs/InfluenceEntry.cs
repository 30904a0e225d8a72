using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct InfluenceEntry
    {
        public int type;
        public int points;
        public bool highlight;
    }
}
