using System;
using System.Collections.Generic;

namespace TerraScape.Configs
{
    /// <summary>
    /// The nodes that an entity may move on to from the node with this ID.
    /// </summary>
    [Serializable]
    public class NodeLinkData
    {
        public int ID;
        public List<int> LinkIds = new List<int>();
    }
}
