using System;
using System.Collections.Generic;

namespace TerraScape.Configs
{
    [Serializable]
    public class MapTransitions
    {
        public List<MapTransition> mapTransitions = new List<MapTransition>();

        public List<MapTransition> GetAllMapTransitions()
        {
            return mapTransitions;
        }

        public MapTransition GetMapTransition(HexCellTransition transition)
        {
            return mapTransitions.Find(x => x.Transition == transition);
        }

        public MapTransition GetCellTransitionByType(HexCellTransition transition)
        {
            return GetMapTransition(transition);
        }
    }
}
