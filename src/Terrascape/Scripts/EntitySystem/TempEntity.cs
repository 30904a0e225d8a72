/*
 * Walks one model along a PathNode's children until it reaches a despawn node, and then kills
 * itself. Construction only stores references; Initialize sets the path and state and spawns the
 * model, and resetting pathIndex there lets the same object be reused. When
 * EntityManager.Multithreading is on, Move sends its start data to the manager under this entity's
 * index and reads back the moved position. Otherwise it moves itself each frame. After Despawn,
 * the entity sits in None and does nothing until it is initialized again.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public class TempEntity : IEntity
    {
        private enum State { None, Spawn, Despawn, Move, Animate }
        
        private EntityManager entityManager;
        
        private State currentState;

        private PathNode pathNode;
        
        private float animationTimer;
        private float animationDuration;

        private Vector3 currentTarget = Vector3.zero;

        private int pathIndex = -1;
        /// <summary>
        /// This entity's slot in the manager's job mover data. It is used for both sending move
        /// requests and reading their results.
        /// </summary>
        private int index;
        
        public IMetaNode InitialNode { get; set; }
        public List<IEntityComponent> Components { get; set; }
        public EntityConfigData EntityConfigData { get; private set; }
        public Transform Transform { get; set; }
        public Renderer Renderer { get; set; }
        public Animator Animator { get; set; }
        
        public bool Alive { get; set; }
        public bool Empty { get; set; }
        public float MoveSpeed { get; set; }

        /// <summary>
        /// Leaves the entity without a path or model. Initialize must be called before Update.
        /// </summary>
        public TempEntity(EntityManager entityManager, int index)
        {
            this.index = index;
            this.entityManager = entityManager;
        }

        /// <summary>
        /// Stores the config and node but does not spawn. Initialize still has to run to set the
        /// path, speed and state.
        /// </summary>
        public TempEntity(IMetaNode currentNode, EntityConfigData data, EntityManager entityManager, int index)
        {
            this.index = index;
            this.entityManager = entityManager;
            
            EntityConfigData = data;
            InitialNode = currentNode;
        }

        /// <summary>
        /// InitialNode must be a PathNode, or the cast throws. Resetting the state fields lets a
        /// killed entity be reused on a new path.
        /// </summary>
        public IEntity Initialize(IMetaNode currentNode, EntityConfigData data)
        {
            EntityConfigData = data;
            InitialNode = currentNode;

            Alive = true;
            Empty = false;
            MoveSpeed = data.MoveSpeed;
            
            pathNode = (PathNode)currentNode;
            pathIndex = -1;
            
            OnStateEnter(State.Spawn);

            return this;
        }
        
        public T GetComponent<T>() where T : IEntityComponent
        {
            for (int i = 0; i < Components.Count; i++)
                if (Components[i] is T entityComponent) return entityComponent;

            return default;
        }

        #region Public Actions

        public IFSM GetStateMachine()
        {
            return null;
        }

        /// <summary>
        /// Components are told of their removal before the model is handed back to EntityManager.
        /// </summary>
        public void Kill()
        {
            Alive = false;
            StopComponents();
            DestroyVisuals();
        }
        
        public void Destroy()
        {
            Alive = false;
            StopComponents();
            if (Transform != null) GameObject.Destroy(Transform.gameObject);
        }

        private void StopComponents()
        {
            if (Components == null) return;
            for (int i = 0; i < Components.Count; i++)
            {
                if (Components[i] != null) Components[i].OnRemove(this);
            }
        }

        private void DestroyVisuals()
        {
            if (Transform != null) EntityManager.DespawnEntityModel(Transform.gameObject, EntityConfigData);
        }

        #endregion

        #region Animation System

        public bool TryTriggerAnimation(NodeBehaviorType behaviorType, float animationSpeed = 1)
        {
            EntityAnimationData entityAnimationData = EntityConfigData.GetEntityAnimationData(behaviorType);
            if (entityAnimationData != null && Animator != null)
            {
                if (Animator.GetCurrentAnimatorStateInfo(0).IsName(entityAnimationData.StateName) == false)
                {
                    Animator.SetFloat(EntityConfigData.AnimationSpeedTrigger, animationSpeed);
                    Animator.SetTrigger(entityAnimationData.Trigger);
                    
                    return true;
                }
            }

            return false;
        }
        
        #endregion

        #region Update System

        /// <summary>
        /// Uses the index stored at construction, which is the same slot used for the job mover
        /// data.
        /// </summary>
        public IEntity Update(int index)
        {
            if (entityManager.UpdateWhenNotVisible == false && currentState != State.Spawn)
                if (Renderer.isVisible == false)
                    return this;
            
            OnStateUpdate(this.index);

            return this;
        }

        private void OnStateEnter(State newState)
        {
            currentState = newState;
            switch (currentState)
            {
                case State.Spawn:
                    Transform = EntityManager.SpawnEntityModel(EntityConfigData, InitialNode);
                    
                    EntityData currentEntityData = Transform.GetComponent<EntityData>();
                    Animator = currentEntityData.Animator;
                    Renderer = currentEntityData.MeshRenderer;
                    break;
                // Nothing happens on entering Despawn. The kill is done by the next update.
                case State.Despawn:
                    break;
                case State.Move:
                    currentTarget = GetNextTarget();
                    TryTriggerAnimation(NodeBehaviorType.Move, MoveSpeed);
                    // In threaded mode, the start position, rotation, speed and target are sent
                    // once per leg. The per-frame movement then comes from the manager's results.
                    if (EntityManager.Multithreading == true)
                    {
                        EntityManager.EntityJobMoverData singleData = new EntityManager.EntityJobMoverData()
                        {
                            moveSpeed = MoveSpeed,
                            position = Transform.position,
                            rotation = Transform.rotation,
                            rotationSpeed = EntityConfigData.RotationSpeed,
                            target = currentTarget
                        };
                        
                        entityManager.InternalSetEntityMoveData(singleData, index);
                    }
                    break;
                case State.Animate:
                    IMetaNode currentNode = GetCurrentChildNode();
                    EntityAnimationData currentAnimationData = EntityConfigData.GetEntityAnimationData(currentNode.BehaviorType);
                    animationDuration = currentAnimationData != null ? currentAnimationData.Duration : 0;

                    TryTriggerAnimation(currentNode.BehaviorType);
                    break;
            }
        }

        private void OnStateUpdate(int index)
        {
            switch (currentState)
            {
                case State.Spawn:
                    Transform.position = GetNextTarget();

                    OnStateExit();
                    OnStateEnter(State.Move);
                    break;
                case State.Despawn:
                    // The Alive check keeps an entity already killed elsewhere from running Kill
                    // again. Leaving Despawn calls Kill, and None has no update behaviour, so the
                    // entity goes idle.
                    if (Alive)
                    {
                        OnStateExit();
                        OnStateEnter(State.None);
                    }
                    break;
                case State.Move:
                    // -1 marks a frame where the distance is unknown, so arrival is not checked on
                    // that frame.
                    float distance = -1;
                    
                    if (EntityManager.Multithreading == false)
                    {
                        // Calculate new look rotation and position.
                        Vector3 position = Transform.position;
                        
                        Quaternion lookRotation = Quaternion.LookRotation(currentTarget - position);
                        Vector3 rotation = Quaternion.Lerp(Transform.rotation, lookRotation, EntityConfigData.RotationSpeed * Time.deltaTime).eulerAngles;
                        
                        position = Vector3.MoveTowards(position, currentTarget, MoveSpeed * Time.deltaTime);

                        Transform.position = position;
                        Transform.rotation = Quaternion.Euler(0, rotation.y, 0);

                        distance = Vector3.Distance(position, currentTarget);
                    }
                    else
                    {
                        // Frames without a result leave the model where it is and the distance at
                        // -1.
                        if (entityManager.InternalTryGetEntityJobMoverResult(this.index, out EntityManager.MoveResult result))
                        {
                            Transform.position = result.position;
                            Transform.rotation = result.rotation;

                            distance = result.distance;
                        }
                    }
                    
                    // Change to node.
                    if (distance > -1 && distance < 0.02f)
                    {
                        // The child at pathIndex is the one just reached, and its behaviour type
                        // decides the next state.
                        ChangeToNodeState();
                    }
                    break;
                case State.Animate:
                    animationTimer += Time.deltaTime;
                    if (animationTimer >= animationDuration)
                    {
                        OnStateExit();
                        OnStateEnter(State.Move);
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Exiting Despawn is what kills the entity. Exiting Animate resets the timer so the next
        /// animation counts from zero.
        /// </summary>
        private void OnStateExit()
        {
            switch (currentState)
            {
                case State.Spawn:
                    break;
                case State.Despawn:
                    Kill();
                    break;
                case State.Move:
                    break;
                case State.Animate:
                    animationTimer = 0;
                    break;
            }
        }
        
        private void ChangeToNodeState()
        {
            OnStateExit();

            switch (GetCurrentChildNode().BehaviorType)
            {
                case NodeBehaviorType.Spawn:
                    OnStateEnter(State.Move);
                    break;
                case NodeBehaviorType.Despawn:
                    OnStateEnter(State.Despawn);
                    break;
                case NodeBehaviorType.Move:
                    OnStateEnter(State.Move);
                    break;
                default:
                    OnStateEnter(State.Animate);
                    break;
            }
        }

        private IMetaNode GetCurrentChildNode()
        {
            return pathNode.GetChild(pathIndex);
        }

        /// <summary>
        /// Wraps to 0 at ChildCount. With 3 children the targets cycle 0, 1, 2, 0 until a despawn
        /// node ends the walk.
        /// </summary>
        public Vector3 GetNextTarget()
        {
            pathIndex++;
            
            if (pathIndex == pathNode.ChildCount())
                pathIndex = 0;

            return pathNode.GetChild(pathIndex).WorldPosition;
        }

        public void PlayClickAction()
        {
            if (EntityConfigData.PlayClickAction(Transform.position) == false)
            {
                entityManager.PlayDefaultClickAction(Transform.position);
            }
        }
        
        #endregion
    }
}
