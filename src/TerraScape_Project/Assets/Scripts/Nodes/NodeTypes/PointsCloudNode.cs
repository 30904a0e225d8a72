/*
 * Group node for point clouds, holding its child nodes and the link list taken from the group data
 * when MetaNodeManager built it. Lookups cover the children by ID and the links as stored. It
 * supplies no state: GetState returns null and GetStateID returns 0.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public struct PointsCloudNode : IMetaNode, IMetaNodeGroup, IMetaNodeLink
    {
        private List<IMetaNode> children;

        public int ID { get; set; }
        public NodeBehaviorType BehaviorType { get; set; }
        public int HashCode { get; set; }
        public bool IsOccupied { get; set; } 
        public Vector3 WorldPosition { get; set; }
        /// <summary>
        /// Holds the list object from the group data's Links, not a copy, so a change through
        /// either is seen by both.
        /// </summary>
        public List<NodeLinkData> NodeLinks { get; set; }


        public PointsCloudNode(int id, Vector3 worldPosition, NodeBehaviorType behaviorType, List<IMetaNode> children, List<NodeLinkData> nodeLinks, int hashCode)
        {
            ID = id;
            WorldPosition = worldPosition;
            BehaviorType = behaviorType;
            this.children = children;
            IsOccupied = false;
            NodeLinks = nodeLinks;
            HashCode = hashCode;
        }

        public void Take()
        {
            IsOccupied = true;
        }

        public void Release()
        {
            IsOccupied = false;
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
            // Linear search of direct children only; the first matching ID wins, and nested
            // children are skipped.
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

        public List<NodeLinkData> GetLinks()
        {
            return NodeLinks;
        }
    }
}
