/*
 * Value-type node for the Animate_* behaviors: GetState creates an AnimateEntityState carrying
 * this node's behavior type, and Take/Release toggle occupancy. As a struct, Take and Release
 * change only the instance they are called on, such as the boxed copy held through IMetaNode.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public struct AnimationNode : IMetaNode
    {
        public int ID { get; set; }
        public NodeBehaviorType BehaviorType { get; set; }
        public int HashCode { get; set; }
        public bool IsOccupied { get; set; }
        public Vector3 WorldPosition { get; set; }

        public AnimationNode(int id, Vector3 worldPosition, NodeBehaviorType behaviorType, int hashCode)
        {
            ID = id;
            WorldPosition = worldPosition;
            IsOccupied = false;
            BehaviorType = behaviorType;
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
            return new AnimateEntityState(BehaviorType);
        }

        public int GetStateID()
        {
            return AnimateEntityState.ID;
        }
    }
}
