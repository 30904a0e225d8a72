/*
 * Moves one model along the children of a PathNode in a loop, driven by a small state machine. The
 * constructor spawns the model and enters Spawn. The first Update places it at child 0, and later
 * updates walk it toward each following child. On arrival, the child's behaviour type selects
 * Move, Despawn or Animate, and Animate waits for the clip duration before moving on. Kill returns
 * the model through EntityManager, while Destroy destroys the GameObject.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public class PersistentEntity : IEntity
    {
        protected enum State { None, Spawn, Despawn, Move, Animate }
        
        protected EntityManager entityManager;
        
        protected State currentState;

        protected PathNode pathNode;
        
        protected float animationTimer;
        protected float animationDuration;
        
        public IMetaNode InitialNode { get; set; }
        public List<IEntityComponent> Components { get; set; }
        public EntityConfigData EntityConfigData { get; protected set; }
        public Transform Transform { get; set; }
        public Renderer Renderer { get; set; }
        public Animator Animator { get; set; }
        
        public bool Alive { get; set; }
        public bool Empty { get; set; }
        public float MoveSpeed { get; set; }
        
        /// <summary>
        /// Starts at -1 so that the first GetNextTarget call selects child 0.
        /// </summary>
        protected int pathIndex = -1;
        
        protected Vector3 currentTarget = Vector3.zero;

        /// <summary>
        /// InitialNode must be a PathNode, or the cast throws. Entering Spawn here creates the
        /// model immediately.
        /// </summary>
        public PersistentEntity(IMetaNode currentNode, EntityConfigData data, EntityManager entityManager)
        {
            this.entityManager = entityManager;
            EntityConfigData = data;
            InitialNode = currentNode;

            Alive = true;
            Empty = false;
            MoveSpeed = data.MoveSpeed;
            
            pathNode = (PathNode)currentNode;

            OnStateEnter(State.Spawn);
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
        /// Components are notified of their removal before the model is returned to EntityManager.
        /// </summary>
        public void Kill()
        {
            Alive = false;
            StopComponents();
            DestroyVisuals();
        }

        /// <summary>
        /// Destroys the GameObject directly instead of handing it back through DespawnEntityModel.
        /// </summary>
        public void Destroy()
        {
            Alive = false;
            StopComponents();
            if (Transform != null) GameObject.Destroy(Transform.gameObject);
        }

        protected void StopComponents()
        {
            if (Components == null) return;
            for (int i = 0; i < Components.Count; i++)
            {
                if (Components[i] != null) Components[i].OnRemove(this);
            }
        }

        protected virtual void DestroyVisuals()
        {
            if (Transform != null) EntityManager.DespawnEntityModel(Transform.gameObject, EntityConfigData);
        }

        #endregion

        #region Animation System

        /// <summary>
        /// Returns true only when a trigger was actually set. It is false when the state is already
        /// playing, or when the animation data or Animator is missing.
        /// </summary>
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
        /// Skips all work while the renderer is off-screen if the manager disallows invisible
        /// updates. Spawn still runs, so the model is always positioned at least once.
        /// </summary>
        public IEntity Update(int index)
        {
            if (entityManager.UpdateWhenNotVisible == false && currentState != State.Spawn)
                if (Renderer.isVisible == false)
                    return this;
            
            OnStateUpdate();

            return this;
        }

        protected void OnStateEnter(State newState)
        {
            currentState = newState;
            switch (currentState)
            {
                // Caches the Animator and renderer from the spawned model's EntityData for the
                // animation and visibility checks.
                case State.Spawn:
                    Transform = EntityManager.SpawnEntityModel(EntityConfigData, InitialNode);
                    
                    EntityData currentEntityData = Transform.GetComponent<EntityData>();
                    Animator = currentEntityData.Animator;
                    Renderer = currentEntityData.MeshRenderer;
                    break;
                // Despawn behaves exactly like Move, so the entity keeps walking past despawn
                // nodes.
                case State.Despawn:
                case State.Move:
                    currentTarget = GetNextTarget();
                    TryTriggerAnimation(NodeBehaviorType.Move, MoveSpeed);
                    break;
                case State.Animate:
                    IMetaNode currentNode = GetCurrentChildNode();
                    // A missing animation entry yields a zero duration, which ends Animate on the
                    // next update.
                    animationDuration = EntityConfigData.GetEntityAnimationData(currentNode.BehaviorType)?.Duration ?? 0f;

                    TryTriggerAnimation(currentNode.BehaviorType);
                    break;
            }
        }

        protected void OnStateUpdate()
        {
            switch (currentState)
            {
                case State.Spawn:
                    // Moves pathIndex from -1 to 0, so the model appears at child 0 before Move
                    // targets child 1.
                    Transform.position = GetNextTarget();

                    OnStateExit();
                    OnStateEnter(State.Move);
                    break;
                case State.Despawn:
                case State.Move:
                    // Calculate new look rotation and position.
                    Vector3 position = Transform.position;
                    
                    Quaternion lookRotation = Quaternion.LookRotation(currentTarget - position);
                    // Turns gradually toward the target at RotationSpeed per second. Only the yaw
                    // is applied below, so the model stays upright.
                    Vector3 rotation = Quaternion.Lerp(Transform.rotation, lookRotation, EntityConfigData.RotationSpeed * Time.deltaTime).eulerAngles;
                    
                    // MoveTowards clamps at the target, so the 0.02 distance check below is always
                    // eventually satisfied.
                    position = Vector3.MoveTowards(position, currentTarget, MoveSpeed * Time.deltaTime);
                    
                    Transform.position = position;
                    Transform.rotation = Quaternion.Euler(0, rotation.y, 0);
                    
                    // Change to node.
                    if (Vector3.Distance(position, currentTarget) < 0.02f)
                    {
                        // The child at pathIndex is the one just reached, and its behaviour type
                        // chooses the next state.
                        ChangeToNodeState();
                    }
                    break;
                case State.Animate:
                    animationTimer += Time.deltaTime;
                    // The exit step resets the timer before Move enters, so the next animation
                    // starts counting from zero.
                    if (animationTimer >= animationDuration)
                    {
                        OnStateExit();
                        OnStateEnter(State.Move);
                    }
                    break;
            }
        }
        
        protected void OnStateExit()
        {
            switch (currentState)
            {
                case State.Spawn:
                    break;
                case State.Despawn:
                    break;
                case State.Move:
                    break;
                case State.Animate:
                    animationTimer = 0f;
                    break;
            }
        }
        
        /// <summary>
        /// Spawn and Move nodes lead to Move, Despawn nodes lead to Despawn, and any other
        /// behaviour type plays an animation.
        /// </summary>
        protected void ChangeToNodeState()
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

        protected IMetaNode GetCurrentChildNode()
        {
            return pathNode.GetChild(pathIndex);
        }

        /// <summary>
        /// Wraps to 0 when the index reaches ChildCount. With 3 children the targets cycle 0, 1, 2,
        /// 0.
        /// </summary>
        protected Vector3 GetNextTarget()
        {
            pathIndex++;
            
            if (pathIndex == pathNode.ChildCount())
                pathIndex = 0;

            return pathNode.GetChild(pathIndex).WorldPosition;
        }
        
        /// <summary>
        /// Falls back to the manager's default action only when the config reports that it handled
        /// nothing.
        /// </summary>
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
