using System.Collections.Generic;

namespace TerraScape.Configs
{
    /// <summary>
    /// A node that holds child nodes and the links between them.
    /// </summary>
    public interface INodeGroupData
    {
        List<NodeData> Children { get; }
        List<NodeLinkData> Links { get; }
    }
}
