/*
 * Drives an entity through node states and along a graph of linked nodes. Initialize enters the
 * state of the entity's initial node, OnUpdate hands each tick to the current state, and both
 * OnChangeState overloads exit the old state before entering the new one. GetNextTarget walks the
 * node graph by weighted random choice and keeps the previous node ID between calls.
 */
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public struct PointsCloudFSMComponent : IEntityComponent, IFSM
    {
        private bool isDone;
        public bool IsDone { readonly get => isDone; private set => isDone = value; }

        private IFSMState currentState;

        /// <summary>
        /// Set by Initialize so that the first GetNextTarget call returns the initial node's own
        /// position without moving on.
        /// </summary>
        private bool firstNode;

        /// <summary>
        /// ID of the node visited before the current one, which is passed into the weighted pick of
        /// the next node.
        /// </summary>
        private int lastNodeID;

        /// <summary>
        /// Must run before OnUpdate or any state change, since those all call into currentState,
        /// which starts unset.
        /// </summary>
        public IEntity Initialize(IEntity entity)
        {
            currentState = entity.InitialNode.GetState();
            lastNodeID = entity.InitialNode.ID;
            firstNode = true;
            return currentState.OnEnter(entity);
        }

        public IEntity OnUpdate(IEntity entity, int index)
        {
            entity = currentState.OnUpdate(entity, index);

            return entity;
        }

        public void OnRemove(IEntity entity)
        {
            entity = currentState.OnExit(entity);
        }

        public void OnChangeState<T>(T newState, IEntity entity) where T : IFSMState
        {
            entity = currentState.OnExit(entity);

            currentState = newState;

            entity = currentState.OnEnter(entity);
        }

        public void OnChangeState(IEntity entity)
        {
            var newState = GetNodeBehaviorState(entity);

            entity = currentState.OnExit(entity);

            currentState = newState;

            entity = currentState.OnEnter(entity);
        }

        public Vector3 GetNextTarget(IEntity entity)
        {
            if (entity.InitialNode == null)
            {
                return new Vector3();
            }

            // Example: the first call after Initialize returns the initial node's position. The
            // second call replaces InitialNode with a linked node and stores the old ID in
            // lastNodeID.
            if (firstNode)
            {
                firstNode = false;
            }
            else if (MetaNodeManager.TryGetCellNodeData(entity.InitialNode.HashCode, out var cellNodeData))
            {
                var current = entity.InitialNode.ID;
                entity.InitialNode = cellNodeData.GetRandomWeightedLinkedNode(entity.InitialNode.ID, lastNodeID);
                lastNodeID = current;
            }
            else
            {
                // With no cell data for the node, the entity is marked dead, but the current
                // node's position is still returned.
                entity.Alive = false;
            }

            return entity.InitialNode.WorldPosition;
        }

        public IFSMState GetNodeBehaviorState(IEntity entity)
        {
            if (entity.InitialNode == null)
            {
                return null;
            }

            var state = entity.InitialNode.GetState();

            // A node whose state is SetInitialPositionState yields a new MoveEntityToNextTarget
            // instead, so OnChangeState moves the entity on. Initialize still enters that state
            // directly.
            if (state is SetInitialPositionState)
            {
                return new MoveEntityToNextTarget();
            }
            return state;
        }
    }
}
