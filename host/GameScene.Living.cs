using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.EntitySystem;
using UnityEngine;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>
    /// The living map's other node groups on a building: a crowd, a building entity and the animals (bunny and sheep)
    /// that walk from a spawn node around the building, and a points cloud whose spawn node sends out entities that
    /// wander its linked nodes until they reach its despawn node.
    /// </summary>
    public static partial class GameScene
    {
        /// <summary>Half the side of the square that the crowd, the building entity and the animals walk.</summary>
        private const float LivingPathRadius = 0.4f;

        /// <summary>The crowd's, the building entity's and the animals' paths, and the points cloud, beside the villager's path.</summary>
        private static void AddLivingNodes(NodeConfigurator configurator)
        {
            configurator.Paths.Add(LivingPath(NodeBehaviorType.Crowd, 10, NodeBehaviorType.Move));
            configurator.Paths.Add(LivingPath(NodeBehaviorType.Building, 20, NodeBehaviorType.Move));
            configurator.Paths.Add(LivingPath(NodeBehaviorType.Bunny, 30, NodeBehaviorType.Despawn));
            configurator.Paths.Add(LivingPath(NodeBehaviorType.Sheep, 40, NodeBehaviorType.Despawn));
            configurator.PointClouds = new List<NodeGroup> { PointsCloud(50) };
        }

        /// <summary>A group of the type: a spawn node and three corners around the building, the last of the given type.</summary>
        private static NodeGroup LivingPath(NodeBehaviorType type, int id, NodeBehaviorType last)
        {
            NodeGroup path = LivingNode<NodeGroup>(id, type, Vector3.zero);
            path.Children.Add(LivingNode<NodeData>(id + 1, NodeBehaviorType.Spawn, new Vector3(-1f, 0f, -1f) * LivingPathRadius));
            path.Children.Add(LivingNode<NodeData>(id + 2, NodeBehaviorType.Move, new Vector3(1f, 0f, -1f) * LivingPathRadius));
            path.Children.Add(LivingNode<NodeData>(id + 3, NodeBehaviorType.Move, new Vector3(1f, 0f, 1f) * LivingPathRadius));
            path.Children.Add(LivingNode<NodeData>(id + 4, last, new Vector3(-1f, 0f, 1f) * LivingPathRadius));
            return path;
        }

        /// <summary>A points cloud: a spawn node linked to two target nodes, linked to each other and to a despawn node.</summary>
        private static NodeGroup PointsCloud(int id)
        {
            NodeGroup cloud = LivingNode<NodeGroup>(id, NodeBehaviorType.PointsCloud, Vector3.zero);
            cloud.Children.Add(LivingNode<NodeData>(id + 1, NodeBehaviorType.Spawn, new Vector3(0f, 0f, -1f) * LivingPathRadius));
            cloud.Children.Add(LivingNode<NodeData>(id + 2, NodeBehaviorType.Move, new Vector3(-1f, 0f, 0f) * LivingPathRadius));
            cloud.Children.Add(LivingNode<NodeData>(id + 3, NodeBehaviorType.Move, new Vector3(1f, 0f, 0f) * LivingPathRadius));
            cloud.Children.Add(LivingNode<NodeData>(id + 4, NodeBehaviorType.Despawn, new Vector3(0f, 0f, 1f) * LivingPathRadius));
            cloud.Links.Add(new NodeLinkData { ID = id + 1, LinkIds = new List<int> { id + 2, id + 3 } });
            cloud.Links.Add(new NodeLinkData { ID = id + 2, LinkIds = new List<int> { id + 3, id + 4 } });
            cloud.Links.Add(new NodeLinkData { ID = id + 3, LinkIds = new List<int> { id + 2, id + 4 } });
            return cloud;
        }

        private static T LivingNode<T>(int id, NodeBehaviorType type, Vector3 localPosition) where T : NodeData, new()
        {
            T node = new T();
            Set(node, "id", id);
            Set(node, "behaviorType", type);
            Set(node, "localPosition", localPosition);
            return node;
        }
    }
}
