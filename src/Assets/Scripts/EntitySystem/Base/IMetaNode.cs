/*
 * A node in the world with an id, behaviour type, hash code, world position and occupancy flag,
 * plus Take and Release operations and the FSM state it maps to.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public interface IMetaNode
    {
        int ID { get; set; }
        NodeBehaviorType BehaviorType { get; set; }
        int HashCode { get; set; }
        bool IsOccupied { get; set; }
        Vector3 WorldPosition { get; set; }

        void Take();
        void Release();
        IFSMState GetState();
        int GetStateID();
    }
} // namespace TerraScape.EntitySystem
