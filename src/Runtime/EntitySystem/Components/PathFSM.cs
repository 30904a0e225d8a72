using UnityEngine;

namespace TerraScape.EntitySystem
{
    /// <summary>
    /// Finite-state machine that drives an entity along the children of its initial path node,
    /// holding the active state as an interface reference and swapping it on each transition.
    /// </summary>
    public struct PathFSMComponent : IEntityComponent, IFSM
    {
        private bool isDone;
        public bool IsDone { readonly get => isDone; private set => isDone = value; }

        private IFSMState currentState;

        /// <summary>
        /// Index of the path child currently targeted. It starts at -1 so that the first
        /// GetNextTarget call moves it to child 0.
        /// </summary>
        private int pathIndex;

        public IEntity Initialize(IEntity entity)
        {
            // Every run begins in the initial-position state. Its OnEnter result is what
            // Initialize hands back to the caller.
            currentState = new SetInitialPositionState();
            pathIndex = -1;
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

        /// <summary>
        /// The old state's OnExit runs before the swap and the new state's OnEnter runs after it,
        /// so the two states never overlap.
        /// </summary>
        public void OnChangeState<T>(T newState, IEntity entity) where T : IFSMState
        {
            entity = currentState.OnExit(entity);

            currentState = newState;

            entity = currentState.OnEnter(entity);
        }

        public void OnChangeState(IEntity entity)
        {
            // The next state is looked up from the node at pathIndex before the current state
            // exits, so the exit cannot change which state is chosen.
            var newState = GetNodeBehaviorState(entity);
            entity = currentState.OnExit(entity);

            currentState = newState;

            entity = currentState.OnEnter(entity);
        }

        /// <summary>
        /// Advances pathIndex and returns that child's world position, holding on the last child
        /// once GetChild yields null.
        /// </summary>
        public Vector3 GetNextTarget(IEntity entity)
        {
            pathIndex++;
            // At index 0 there is no previous child to fall back on, so child 0 is returned
            // directly.
            if (pathIndex > 0)
            {
                if (((PathNode)entity.InitialNode).GetChild(pathIndex) == null)
                {
                    // For example, with three children: the call reaching index 3 finds no child
                    // and returns child 2 while pathIndex stays 3. The next call reaches 4, finds
                    // children 4 and 3 both missing, steps back to 3, and again returns child 2.
                    if (((PathNode)entity.InitialNode).GetChild(pathIndex - 1) == null) pathIndex--;
                    return ((PathNode)entity.InitialNode).GetChild(pathIndex - 1).WorldPosition;
                }
            }

            return ((PathNode)entity.InitialNode).GetChild(pathIndex).WorldPosition;
        }

        /// <summary>
        /// A missing child maps to the move state.
        /// </summary>
        public IFSMState GetNodeBehaviorState(IEntity entity)
        {
            if (((PathNode)entity.InitialNode).GetChild(pathIndex) == null)
            {
                return new MoveEntityToNextTarget();
            }

            var state = ((PathNode)entity.InitialNode).GetChild(pathIndex).GetState();

            // A node that reports the initial-position state is turned into the move state, so
            // positioning is not repeated in mid-path.
            if (state is SetInitialPositionState)
            {
                return new MoveEntityToNextTarget();
            }
            return state;
        }
    }




    /// <summary>
    /// Same path machine, but each state kind lives in its own field and is selected by stateID, so
    /// there is no interface-typed current state.
    /// </summary>
    public struct PathFSMNoAllocComponent : IEntityComponent, IFSM
    {
        private bool isDone;

        //State ID
        private int pathIndex;
        /// <summary>
        /// The state IDs are 0 for set position, 1 for kill, 2 for move and 3 for animate. Any
        /// other value matches no switch case, so enter, update and exit do nothing.
        /// </summary>
        private int stateID;

        //States
        private SetInitialPositionState setPositionState;
        private KillEntityState killState;
        private MoveEntityToNextTarget moveState;
        private AnimateEntityState animatedState;


        public bool IsDone { readonly get => isDone; private set => isDone = value; }

        public IEntity Initialize(IEntity entity)
        {
            setPositionState = new SetInitialPositionState();
            stateID = setPositionState.GetID;
            pathIndex = -1;
            return OnStateEnter(entity);
        }

        public IEntity OnUpdate(IEntity entity, int index)
        {
            entity = OnStateUpdate(entity, index);

            return entity;
        }

        public void OnRemove(IEntity entity)
        {
            entity = OnStateExit(entity);
        }

        /// <summary>
        /// Only newState's ID is used. A fresh instance of that state kind replaces its field,
        /// rather than newState itself being stored.
        /// </summary>
        public void OnChangeState<T>(T newState, IEntity entity) where T : IFSMState
        {
            OnStateExit(entity);

            stateID = newState.GetID;

            switch (stateID)
            {
                case 0:
                    setPositionState = new();
                    break;
                case 1:
                    killState = new();
                    break;
                case 2:
                    moveState = new();
                    break;
                case 3:
                    // The animate state gets its behavior type from the child at pathIndex, so
                    // that child must be an AnimationNode whenever the ID is 3.
                    var node = (AnimationNode)((PathNode)entity.InitialNode).GetChild(pathIndex);

                    animatedState = new AnimateEntityState(node.BehaviorType);
                    break;
            }

            OnStateEnter(entity);
        }

        public void OnChangeState(IEntity entity)
        {
            var node = ((PathNode)entity.InitialNode).GetChild(pathIndex);

            // When there is no child at pathIndex, the machine falls back to the move state
            // through the generic overload.
            if (node == null)
            {
                OnChangeState(new MoveEntityToNextTarget(), entity);
                return;
            }

            var newStateID = node.GetStateID();

            // The new ID is read before the current state exits because stateID decides which
            // state's OnExit runs.
            OnStateExit(entity);

            stateID = newStateID;

            switch (stateID)
            {
                case 0:
                    setPositionState = new();
                    break;
                case 1:
                    killState = new();
                    break;
                case 2:
                    moveState = new();
                    break;
                case 3:
                    AnimationNode animationNode = (AnimationNode)node;

                    animatedState = new AnimateEntityState(animationNode.BehaviorType);
                    break;
            }

            OnStateEnter(entity);
        }

        /// <summary>
        /// Unlike PathFSMComponent, this wraps around. With three children pathIndex runs 0, 1, 2,
        /// 0, 1 and so on, starting from -1.
        /// </summary>
        public Vector3 GetNextTarget(IEntity entity)
        {
            pathIndex++;

            if (pathIndex == ((PathNode)entity.InitialNode).ChildCount())
            {
                pathIndex = 0;
            }

            return ((PathNode)entity.InitialNode).GetChild(pathIndex).WorldPosition;
        }

        /// <summary>
        /// Returns null instead of a fallback state when the current child is missing.
        /// </summary>
        public IFSMState GetNodeBehaviorState(IEntity entity)
        {
            if (((PathNode)entity.InitialNode).GetChild(pathIndex) == null)
            {
                return null;
            }

            var state = ((PathNode)entity.InitialNode).GetChild(pathIndex).GetState();

            return state;
        }

        /// <summary>
        /// Forwards the update to whichever state field stateID selects, and returns that state's
        /// entity.
        /// </summary>
        private IEntity OnStateUpdate(IEntity entity, int index)
        {
            switch (stateID)
            {
                case 0:
                    entity = setPositionState.OnUpdate(entity, index);
                    break;
                case 1:
                    entity = killState.OnUpdate(entity, index);
                    break;
                case 2:
                    entity = moveState.OnUpdate(entity, index);
                    break;
                case 3:
                    entity = animatedState.OnUpdate(entity, index);
                    break;
            }

            return entity;
        }
        /// <summary>
        /// Runs OnEnter on the state field chosen by stateID, so stateID must be set before this is
        /// called.
        /// </summary>
        private IEntity OnStateEnter(IEntity entity)
        {
            switch (stateID)
            {
                case 0:
                    entity = setPositionState.OnEnter(entity);
                    break;
                case 1:
                    entity = killState.OnEnter(entity);
                    break;
                case 2:
                    entity = moveState.OnEnter(entity);
                    break;
                case 3:
                    entity = animatedState.OnEnter(entity);
                    break;
            }

            return entity;
        }

        private IEntity OnStateExit(IEntity entity)
        {
            switch (stateID)
            {
                case 0:
                    entity = setPositionState.OnExit(entity);
                    break;
                case 1:
                    entity = killState.OnExit(entity);
                    break;
                case 2:
                    entity = moveState.OnExit(entity);
                    break;
                case 3:
                    entity = animatedState.OnExit(entity);
                    break;
            }

            return entity;
        }
    }
}
