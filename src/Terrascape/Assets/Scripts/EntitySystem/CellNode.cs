/*
 * Holds the nodes of one cell together with the link records of those nodes, and answers lookups
 * and random path choices over them. Adding or removing a node also adds or removes its link
 * records in the same step, but only for nodes that implement IMetaNodeLink. Links are found by ID
 * in the shared link list, and their target IDs are resolved back to nodes through FindNode.
 * FindNode searches top-level nodes first and then the children of group nodes. The weighted pick
 * biases the choice away from the previous node and from spawn nodes.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public class CellNodeData
    {
        public List<IMetaNode> MetaNodes { get { return metaNodes; } }
        public List<NodeLinkData> NodeLinks { get { return metaNodeLinks; } }
        
        private List<IMetaNode> metaNodes = new List<IMetaNode>();
        private List<NodeLinkData> metaNodeLinks = new List<NodeLinkData>();
        
        public CellNodeData() { }
        
        public CellNodeData(IMetaNode metaNodeGroup)
        {
            metaNodes = new List<IMetaNode>();
            metaNodeLinks = new List<NodeLinkData>();
            AddNode(metaNodeGroup);
        }

        /// <summary>
        /// Nodes that don't implement IMetaNodeLink, or that report a null or empty link list, add
        /// nothing. Otherwise their records are appended to the shared list, even if records with
        /// the same ID are already there.
        /// </summary>
        private void TryAddLinks(IMetaNode metaNode)
        {
            IMetaNodeLink metaNodeLink = metaNode as IMetaNodeLink;
            if (metaNodeLink != null)
            {
                List<NodeLinkData> nodeLinks = metaNodeLink.GetLinks();
                if (nodeLinks != null && nodeLinks.Count > 0)
                {
                    metaNodeLinks.AddRange(nodeLinks);
                }
            }
        }

        /// <summary>
        /// Walks the shared list backwards so that RemoveAt never shifts an entry that has not been
        /// checked yet. It drops every entry whose ID matches any of the node's links. For example,
        /// shared IDs [3, 5, 3] and node links [3] leave [5].
        /// </summary>
        private void TryRemoveLinks(IMetaNode metaNode)
        {
            IMetaNodeLink metaNodeLink = metaNode as IMetaNodeLink;
            if (metaNodeLink != null)
            {
                List<NodeLinkData> nodeLinks = metaNodeLink.GetLinks();
                for (int j = NodeLinks.Count - 1; nodeLinks != null && j >= 0; j--)
                {
                    for (int i = 0; i < nodeLinks.Count; i++)
                    {
                        if (NodeLinks[j].ID == nodeLinks[i].ID)
                        {
                            NodeLinks.RemoveAt(j);
                            break;
                        }
                    }
                }
            }
        }

        public void Clear()
        {
            metaNodes.Clear();
            NodeLinks.Clear();
        }

        public void AddNode(IMetaNode node)
        {
            metaNodes.Add(node);
            TryAddLinks(node);
        }

        /// <summary>
        /// Removing a node that is not in the list still strips any link records whose IDs match
        /// that node's links.
        /// </summary>
        public void RemoveNode(IMetaNode node)
        {
            metaNodes.Remove(node);
            TryRemoveLinks(node);
        }
        
        /// <summary>
        /// Returns the first match in list order. A top-level node's own ID is checked before its
        /// group children, and null comes back when nothing matches.
        /// </summary>
        public IMetaNode FindNode(int id)
        {
            for (int i = 0; i < metaNodes.Count; i++)
            {
                if (metaNodes[i].ID == id)
                {
                    return metaNodes[i];
                }
                if (metaNodes[i] is IMetaNodeGroup groupMetaNode)
                {
                    IMetaNode children = groupMetaNode.FindChildByID(id);
                    if (children != null)
                    {
                        return children;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A linear search by ID, so the first record wins when IDs repeat.
        /// </summary>
        public NodeLinkData FindNodeLink(int id)
        {
            for (int i = 0; i < NodeLinks.Count; i++)
            {
                NodeLinkData node = NodeLinks[i];
                if (node.ID == id)
                {
                    return NodeLinks[i];
                }
            }
            
            // When no link has the ID, the caller gets a newly constructed NodeLinkData rather
            // than null.
            return new NodeLinkData();
        }

        public int GetRandomNodeLink(int id)
        {
            NodeLinkData link = FindNodeLink(id);
            // The integer Random.Range excludes its upper bound, so every entry of LinkIds is
            // equally likely.
            int random = Random.Range(0, link.LinkIds.Count);
            return link.LinkIds[random];
        }

        public IMetaNode GetRandomLinkedNode(int id)
        {
            return FindNode(GetRandomNodeLink(id));
        }

        /// <summary>
        /// Only runs the weighted draw when there are at least two candidate links. A single link
        /// is returned directly, even if it points back to previousID.
        /// </summary>
        public IMetaNode GetRandomWeightedLinkedNode(int id, int previousID)
        {
            NodeLinkData link = FindNodeLink(id);
            if (link.LinkIds.Count > 1)
            {
                List<IMetaNode> nodes = new List<IMetaNode>();
                for (int i = 0; i < link.LinkIds.Count; i++)
                {
                    nodes.Add(FindNode(link.LinkIds[i]));
                }

                List<int> weights = new List<int>();
                for (int i = 0; i < nodes.Count; i++)
                {
                    if (nodes[i].ID != previousID)
                    {
                        // Each candidate gets weight × 10 slots in the list: spawn nodes get 0,
                        // despawn nodes 15 and others 10. For example, one plain node and one
                        // despawn node, with the previous node excluded, give 10 and 15 slots, so
                        // the plain node is chosen 10 times in 25.
                        float weight = GetWeight(nodes[i]) * 10;
                        for (int j = 0; j < weight; j++)
                        {
                            weights.Add(i);
                        }
                    }
                }
                
                if (weights.Count > 0)
                {
                    int random = weights[Random.Range(0, weights.Count)];
                    return nodes[random];
                }

                // Reached when every candidate is either the previous node or a spawn node, so the
                // first link is used.
                return nodes[0];
            }

            return FindNode(link.LinkIds[0]);
        }

        private float GetWeight(IMetaNode node)
        {
            if (node is SpawnNode) return 0f;
            if (node is DespawnNode) return 1.5f;
            
            return 1f;
        }
    }
}
