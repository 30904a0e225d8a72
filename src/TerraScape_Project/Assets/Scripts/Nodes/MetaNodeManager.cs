/*
 * Keeps a registry of runtime nodes in per-hex-cell buckets keyed by the HexCell's GetHashCode,
 * reached through static methods backed by one scene instance. Once the game finishes
 * initializing, it creates an empty bucket per grid cell, then raises onAddPreInit so waiting
 * configurators can register their nodes, then raises onInitilizationComplete. GetRuntimeNode
 * builds positioned node trees from serialized data, and AddNode/RemoveNode store or drop them
 * while raising onAddNode/onRemoveNode.
 */
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public class MetaNodeManager : MonoBehaviour
    {
        private static MetaNodeManager instance;
        public static Action onAddPreInit;
        public static Action onInitilizationComplete;
        public static Action<IMetaNode> onAddNode;
        public static Action<IMetaNode> onRemoveNode;

        private Dictionary<int, CellNodeData> cellNodesData = new();
        private HexGrid hexGrid;

        // - Properties
        private static MetaNodeManager Instance
        {
            get
            {
                // A destroyed Unity object compares equal to null, so after this manager is
                // destroyed the next access searches the scene again.
                if (instance == null)
                {
                    instance = FindObjectOfType<MetaNodeManager>();
                }
                return instance;
            }
        }

        public static bool IsInitialized { get; private set; } = false;

        // - Mono Behavior Routines

        private void Awake()
        {
            instance = this;
            // Game.currentGame must already exist here; the buckets and hexGrid stay empty until
            // its event fires.
            Game.currentGame.onGameInitializationComplete += LateInitialize;
        }

        private void OnDestroy()
        {
            // These are static and outlive this object; resetting them keeps subscribers and the
            // flag from carrying into a later scene's manager.
            onInitilizationComplete = null;
            onAddNode = null;
            onRemoveNode = null;
            onAddPreInit = null;
            IsInitialized = false;
        }

        // - Methodes

        private void LateInitialize()
        {
            hexGrid = Game.currentGame.hexGrid;
            InitialzeDictionary();
            // Set before onAddPreInit fires, because NodeConfigurator.Initialize, subscribed
            // there, returns early unless this is already true.
            IsInitialized = true;
            onAddPreInit?.Invoke();
            onInitilizationComplete?.Invoke();
        }

        private void InitialzeDictionary()
        {
            if (Game.currentGame != null && Game.currentGame.hexGrid != null)
            {
                HexCell[] cells  = Game.currentGame.hexGrid.cells;
                for (int i = 0; i < cells.Length; i++)
                {
                    // Dictionary.Add throws on a repeated key, so this relies on running once and
                    // on distinct cell hash codes.
                    cellNodesData.Add(cells[i].GetHashCode(), new CellNodeData());    
                }
            }
        }

        public static bool AddNode(IMetaNode node)
        {
            // False only when no manager exists in the scene. Initialization isn't required, since
            // a missing bucket is created on demand.
            if (Instance != null)
            {
                AddNodeToGroup(node);
                return true;
            }
            return false;
        }

        public static bool RemoveNode(IMetaNode node)
        {
            if (Instance != null)
            {
                RemoveNodeFromGroup(node);
                return true;
            }
            return false;
        }

        public static void ClearNodeGroup(int hashcode)
        {
            // Unknown hashes are ignored; onRemoveNode fires for each node before the bucket is
            // emptied, so listeners can still read each one.
            if (Instance != null && Instance.cellNodesData.TryGetValue(hashcode, out CellNodeData data))
            {
                for (int i = 0; i < data.MetaNodes.Count; i++)
                {
                    onRemoveNode?.Invoke(data.MetaNodes[i]);
                }
                data.Clear();
            }
        }

        // - Working with nodes

        private static void AddNodeToGroup(IMetaNode node)
        {
            AddAsLocalNode(node);
            onAddNode?.Invoke(node);
        }

        private static void AddAsLocalNode(IMetaNode node)
        {
            if (Instance.cellNodesData.TryGetValue(node.HashCode, out CellNodeData data))
            {
                data.AddNode(node);
                return;
            }
            // A hash matching no grid cell gets its own bucket, seeded with this node.
            Instance.cellNodesData.Add(node.HashCode, new CellNodeData(node));    
        }

        private static void RemoveNodeFromGroup(IMetaNode node)
        {
            RemoveLocalNode(node);
            onRemoveNode?.Invoke(node);
        }

        private static void RemoveLocalNode(IMetaNode node)
        {
            if (Instance.cellNodesData.TryGetValue(node.HashCode, out CellNodeData data))
            {
                data.RemoveNode(node);
            }
        }

        public static Vector3? GetRandomLocalTarget(IMetaNode groupNode, int currentTargetID)
        {
            // Null when the bucket is missing or GetRandomLinkedNode returns no node for the
            // current target ID.
            if (Instance.cellNodesData.TryGetValue(groupNode.HashCode, out CellNodeData data))
            {
                IMetaNode node = data.GetRandomLinkedNode(currentTargetID);
                if (node != null)
                {
                    return node.WorldPosition;
                }
            }
            return null;
        }

        public static bool TryGetNode(int hashCode, int id, out IMetaNode node)
        {
            if (Instance.cellNodesData.TryGetValue(hashCode, out CellNodeData data))
            {
                node = data.FindNode(id);
                if (node != null)
                {
                    return true;
                }
            }
            node = null;
            return false;
        }

        public static bool TryGetCellNodeData(int hashCode, out CellNodeData data)
        {
            if (Instance.cellNodesData.TryGetValue(hashCode, out data))
            {
                return true;    
            }
            return false;
        }

        public static HexCell FindHexCell(Vector3 position)
        {
            // hexGrid is assigned in LateInitialize, so this, and GetRuntimeNode without a
            // hashCode, need initialization to have run.
            return Instance.hexGrid.GetCell(position);
        }

        // - Creating Nodes

        public static IMetaNode GetRuntimeNode<T>(T data, NodeConfigurator nodeConfigurator, Vector3 worldPosition, Vector3 pivot, Vector3 angles, int? hashCode = null) where T : INodeData
        {
            // Example: worldPosition (10,0,0), LocalPosition (1,0,0), pivot (10,0,0) and angles
            // (0,90,0) give point (11,0,0), whose offset (1,0,0) rotates to (0,0,-1), so the
            // position is (10,0,-1).
            Vector3 position = RotatePointAroundPivot(worldPosition + data.LocalPosition, pivot, angles);
            // Children always receive their parent's hash, so a whole tree sits in the parent's
            // bucket even when a child lies over another cell.
            int nodeHashCode = hashCode != null ? (int)hashCode : CreateNodeHashCode(position);

            switch (data.BehaviorType)
            {
                case NodeBehaviorType.Spawn:
                    return new SpawnNode(data.ID, position, data.BehaviorType, nodeConfigurator, nodeHashCode);
                
                case NodeBehaviorType.Despawn:
                    return new DespawnNode(data.ID, position, data.BehaviorType, nodeHashCode);

                case NodeBehaviorType.Path:
                case NodeBehaviorType.Crowd:
                case NodeBehaviorType.Building:
                case NodeBehaviorType.Bunny:
                case NodeBehaviorType.Sheep:
                case NodeBehaviorType.Target_Fly:
                case NodeBehaviorType.Target_Swim:
                case NodeBehaviorType.Target_Walk:
                case NodeBehaviorType.LastTarget_Fly:
                case NodeBehaviorType.LastTarget_Swim:
                    // These types need data implementing INodeGroupData or the cast throws.
                    // Children reuse the same worldPosition, pivot and angles, so their
                    // LocalPosition is relative to the configurator origin, not to this node.
                    return new PathNode(data.ID, position, data.BehaviorType, GetChildren((INodeGroupData)data, nodeConfigurator, worldPosition, pivot, angles, nodeHashCode), nodeConfigurator, nodeHashCode);

                case NodeBehaviorType.PointsCloud:
                    return new PointsCloudNode(data.ID, position, data.BehaviorType, GetChildren((INodeGroupData)data, nodeConfigurator, worldPosition, pivot, angles, nodeHashCode), ((INodeGroupData)data).Links, nodeHashCode);

                case NodeBehaviorType.Animate_Greet:
                case NodeBehaviorType.Animate_Attack:
                case NodeBehaviorType.Animate_Flee:
                case NodeBehaviorType.Animate_Idle:
                case NodeBehaviorType.Animate_Follow:
                case NodeBehaviorType.Animate_Feed:
                case NodeBehaviorType.Animate_Stop:
                    return new AnimationNode(data.ID, position, data.BehaviorType, nodeHashCode);
                    
                default:
                    return new TargetNode(data.ID, position, data.BehaviorType, nodeHashCode);
            }
        }

        private static int CreateNodeHashCode(Vector3 worldPosition)
        {
            // Uses the same GetHashCode as InitialzeDictionary, so the node maps to the bucket of
            // the cell under its rotated position.
            return FindHexCell(worldPosition).GetHashCode();
        }

        private static List<IMetaNode> GetChildren(INodeGroupData data, NodeConfigurator nodeConfigurator, Vector3 worldPosition, Vector3 pivot, Vector3 angles, int hashCode)
        {
            List<NodeData> children = data.Children;
            int count = children.Count;
            List<IMetaNode> nodes = new(count);
            for (int i = 0; i < count; i++)
            {
                nodes.Add(GetRuntimeNode(children[i], nodeConfigurator, worldPosition, pivot, angles, hashCode));    
            }
            return nodes;
        }

        private static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
        {
            // If there is no rotation we return point
            if (angles == Vector3.zero)
            {
                return point;     
            }
            // Shifts the point into pivot space, rotates by the Euler angles in degrees, then
            // shifts it back.
            return Quaternion.Euler(angles) * (point - pivot) + pivot; 
        }

        public static T AddNode<T>(T node) where T : IMetaNode
        {
            if (Instance != null)
            {
                // Unlike the bool overload, the node is returned whether or not a manager exists.
                // A struct T is boxed when stored, so the stored copy is separate from the
                // returned value.
                AddNodeToGroup(node);
            }
            return node;
        }
    }
}
