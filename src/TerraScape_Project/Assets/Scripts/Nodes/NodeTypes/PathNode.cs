/*
 * Group node for path, crowd, building, animal and target behaviors, holding child nodes built by
 * MetaNodeManager and the NodeConfigurator that created it. Spawn-related calls go to that
 * configurator, which supplies custom entity settings and its transform as the parent. It supplies
 * no state of its own: GetState returns null and GetStateID returns 0.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public struct PathNode : IMetaNode, IMetaNodeGroup, ISpawnerNode
    {
        /// <summary>
        /// Holds the list passed in; GetChildNodes hands out this same list, so edits made through
        /// it change this node's children.
        /// </summary>
        private List<IMetaNode> children;
        private NodeConfigurator nodeConfigurator;

        public int ID { get; set; }
        public NodeBehaviorType BehaviorType { get; set; }
        public int HashCode { get; set; }
        public bool IsOccupied { get; set; }
        public Vector3 WorldPosition { get; set; }
        public bool HasCustomSettings => nodeConfigurator.HasCustomSpawnSettings();

        public PathNode(int id, Vector3 worldPosition, NodeBehaviorType behaviorType, List<IMetaNode> children, NodeConfigurator nodeConfigurator, int hashCode)
        {
            ID = id;
            WorldPosition = worldPosition;
            BehaviorType = behaviorType;
            this.children = children;
            IsOccupied = false;
            HashCode = hashCode;
            this.nodeConfigurator = nodeConfigurator;
        }

        public void Take()
        {
            IsOccupied = true;
        }

        public void Release()
        {
            IsOccupied = false;
        }

        public IMetaNode GetChild(int index)
        {
            // An index at or past the count gives null; a negative index still reaches the list
            // indexer, which throws.
            if (index < children.Count)
            {
                return children[index];
            }
            return null;
        }

        public int ChildCount()
        {
            return children.Count;
        }

        public IFSMState GetState()
        {
            
            return null;
        }

        public int GetStateID()
        {
            return 0;
        }

        public IMetaNode FindChildByID(int id)
        {
            // Checks direct children only, in order, and returns the first ID match; grandchildren
            // are not searched.
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].ID == id)
                {
                    return children[i];
                }
            }
            return null;
        }

        public List<IMetaNode> GetChildNodes()
        {
            return children;
        }

        public EntityConfigData GetCustomConfigData(Entities entities)
        {
            return nodeConfigurator.GetEntityConfigData(entities);   
        }

        public Transform GetParent()
        {
            return nodeConfigurator.transform;
        }
    }
}
