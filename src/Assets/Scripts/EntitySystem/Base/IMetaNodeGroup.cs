/*
 * A container of meta nodes that can list its children or look one up by its integer id.
 */
using System.Collections.Generic;
using TerraScape.Configs;

namespace TerraScape.EntitySystem
{
    public interface IMetaNodeGroup
    {
        IMetaNode FindChildByID(int id);
        List<IMetaNode> GetChildNodes();
    }
} // namespace TerraScape.EntitySystem
