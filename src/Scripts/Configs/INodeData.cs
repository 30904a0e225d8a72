using UnityEngine;

namespace TerraScape.Configs
{
    /// <summary>
    /// A node of an entity path or points cloud, placed relative to the object that holds it.
    /// </summary>
    public interface INodeData
    {
        int ID { get; }
        NodeBehaviorType BehaviorType { get; }
        Vector3 LocalPosition { get; }
    }
}
