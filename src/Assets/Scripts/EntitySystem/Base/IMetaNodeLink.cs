using System.Collections.Generic;
using TerraScape.Configs;

namespace TerraScape.EntitySystem
{
    /// <summary>
    /// Interface to support links between nodes so an entity can travel along the path
    /// </summary>
    public interface IMetaNodeLink
    {
        List<NodeLinkData> GetLinks();
    }
} // namespace TerraScape.EntitySystem
