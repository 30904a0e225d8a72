/*
 * Spawn point node: GetState starts entities in a SetInitialPositionState, and the spawn-specific
 * members forward to the NodeConfigurator that built it, which supplies custom entity config and
 * the transform used as the parent. Take and Release flip occupancy on this struct instance only.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem {
    public struct SpawnNode : IMetaNode, ISpawnerNode
    {
        private NodeConfigurator nodeConfigurator;

        public int ID { get; set; }
        public NodeBehaviorType BehaviorType { get; set; }
        public int HashCode { get; set; } 
        public bool IsOccupied { get; set; }
        public Vector3 WorldPosition { get; set; }
        /// <summary>
        /// Read from the configurator on each access rather than stored at construction.
        /// </summary>
        public bool HasCustomSettings => nodeConfigurator.HasCustomSpawnSettings();

        public SpawnNode(int id, Vector3 worldPosition, NodeBehaviorType behaviorType, NodeConfigurator nodeConfigurator, int hashCode)
        {
            ID = id;
            WorldPosition = worldPosition;
            BehaviorType = behaviorType;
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

        public IFSMState GetState()
        {
            return new SetInitialPositionState();
        }

        public int GetStateID()
        {
            return SetInitialPositionState.ID;
        }

        public EntityConfigData GetCustomConfigData(Entities entities)
        {
            // Picks at random among the configurator's custom entities, so it needs
            // HasCustomSettings to be true.
            return nodeConfigurator.GetEntityConfigData(entities);
        }

        public Transform GetParent()
        {
            return nodeConfigurator.transform;
        }
    }
}
