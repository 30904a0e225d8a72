using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    /// <summary>
    /// A path or points cloud of nodes, with the links between its nodes.
    /// </summary>
    [Serializable]
    public class NodeGroup : NodeData, INodeGroupData
    {
        [SerializeField] private List<NodeData> children = new List<NodeData>();
        [SerializeField] private List<NodeLinkData> links = new List<NodeLinkData>();

        public List<NodeData> Children => children;
        public List<NodeLinkData> Links => links;

        public bool IsValid => children != null && children.Count > 0;
    }
}
