/*
 * Drives a small crowd of models along the children of a PathNode as one group. One model leads
 * and the others follow at fixed horizontal offsets. The constructor spawns the models at once,
 * but the first Update places them at child 0. After that, each Update moves the group toward the
 * next child and, on arrival, picks Move, Despawn or Animate from that child's behaviour type.
 * Animate waits for the configured clip duration and then resumes moving, so the path loops
 * forever. Kill returns the models through EntityManager, while Destroy destroys their
 * GameObjects.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public class PersistentCrowdEntity : IEntity
    {
        private enum State { None, Spawn, Despawn, Move, Animate }
        
        private State currentState;

        private PathNode pathNode;
        
        private float animationTimer;
        private float animationDuration;

        private EntityManager entityManager;

        private Transform[] transforms;
        private Animator[] animators;

        /// <summary>
        /// Per-member offset from the leader's position. Index 0 is always zero, so the leader sits
        /// exactly on the path.
        /// </summary>
        private Vector3[] offset;

        /// <summary>
        /// Starts at -1 so that the first GetNextTarget call lands on child 0.
        /// </summary>
        private int pathIndex = -1;
        
        private Vector3 currentTarget = Vector3.zero;

        /// <summary>
        /// These defaults are overwritten by the EntityManager values in the constructor, before
        /// the spawn uses them.
        /// </summary>
        private int crowdMax = 6;
        
        private float minCrowdRadius = 1.5f;
        private float maxCrowdRadius = 3f;
        
        public IMetaNode InitialNode { get; set; }
        public List<IEntityComponent> Components { get; set; }
        public EntityConfigData EntityConfigData { get; private set; }
        public bool Alive { get; set; }
        public bool Empty { get; set; }
        public float MoveSpeed { get; set; }
        
        public Transform Transform { get; set; }
        public Renderer Renderer { get; set; }
        public Animator Animator { get; set; }
        
        /// <summary>
        /// InitialNode must actually be a PathNode, or the cast below throws InvalidCastException.
        /// The crowd settings are read first because entering Spawn sizes the crowd from crowdMax.
        /// </summary>
        public PersistentCrowdEntity(IMetaNode currentNode, EntityConfigData data, EntityManager entityManager)
        {
            this.entityManager = entityManager;
            crowdMax = entityManager.CrowdMax;
            minCrowdRadius = entityManager.Entities.CrowdMinRadius;
            maxCrowdRadius = entityManager.Entities.CrowdMaxRadius;
            
            EntityConfigData = data;
            InitialNode = currentNode;

            Alive = true;
            Empty = false;
            MoveSpeed = data.MoveSpeed;
            
            pathNode = (PathNode)currentNode;

            OnStateEnter(State.Spawn);
        }
        
        /// <summary>
        /// Returns the first component assignable to T, or default when none is found. Components
        /// must have been assigned before this is called.
        /// </summary>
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
        /// Components are told of their removal before the models are handed back to EntityManager.
        /// transforms is then cleared, so a second call despawns nothing.
        /// </summary>
        public void Kill()
        {
            Alive = false;
            StopComponents();
            DestroyVisuals();
        }

        /// <summary>
        /// Unlike Kill, this destroys the GameObjects directly and tolerates members that are
        /// already null.
        /// </summary>
        public void Destroy()
        {
            Alive = false;
            StopComponents();
            if (transforms != null)
            {
                for (int i = 0; i < transforms.Length; i++)
                {
                    if (transforms[i] != null) GameObject.Destroy(transforms[i].gameObject);
                }
                
                transforms = null;
            }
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
            if (transforms != null)
            {
                for (int i = 0; i < transforms.Length; i++)
                {
                    EntityManager.DespawnEntityModel(transforms[i].gameObject, EntityConfigData);
                }

                transforms = null;
            }
        }

        #endregion

        #region Animation System

        /// <summary>
        /// Members already in the target state are skipped so their clip doesn't restart. The
        /// result is true whenever animation data and animators exist, even if every member was
        /// skipped.
        /// </summary>
        public bool TryTriggerAnimation(NodeBehaviorType behaviorType, float animationSpeed = 1)
        {
            EntityAnimationData entityAnimationData = EntityConfigData.GetEntityAnimationData(behaviorType);
            if (entityAnimationData != null && animators != null)
            {
                for (int i = 0; i < animators.Length; i++)
                {
                    if (animators[i].GetCurrentAnimatorStateInfo(0).IsName(entityAnimationData.StateName) == true) continue;
                    
                    animators[i].SetFloat(EntityConfigData.AnimationSpeedTrigger, animationSpeed);
                    animators[i].SetTrigger(entityAnimationData.Trigger);
                }
                
                return true;
            }

            return false;
        }
        
        #endregion

        #region Update System

        /// <summary>
        /// When off-screen updates are disabled, the group freezes while the leader's renderer is
        /// not visible. Spawn is exempt, so the first Update always places the models.
        /// </summary>
        public IEntity Update(int index)
        {
            if (entityManager.UpdateWhenNotVisible == false && currentState != State.Spawn)
                if (Renderer.isVisible == false)
                    return this;
            
            OnStateUpdate();

            return this;
        }

        private void OnStateEnter(State newState)
        {
            currentState = newState;
            switch (currentState)
            {
                case State.Spawn:
                    // The integer Random.Range has an exclusive upper bound, so with crowdMax 6
                    // the crowd holds 2 to 6 models.
                    int currentCrowdMax = Random.Range(2, crowdMax+1);
                    
                    transforms = new Transform[currentCrowdMax];
                    animators = new Animator[currentCrowdMax];
                    offset = new Vector3[currentCrowdMax];
                    for (int i = 0; i < currentCrowdMax; i++)
                    {
                        transforms[i] = EntityManager.SpawnEntityModel(EntityConfigData, InitialNode);

                        EntityData currentEntityData = transforms[i].GetComponent<EntityData>();
                        animators[i] = currentEntityData.Animator;
                        // The first model is the leader. The public Transform, Animator and
                        // Renderer point at it, and it drives the visibility check and the click
                        // position.
                        if (i == 0)
                        {
                            Transform = transforms[0];
                            Animator = animators[0];
                            Renderer = currentEntityData.MeshRenderer;
                            offset[i] = Vector3.zero;
                        }
                        else
                        {
                            // Followers get a random offset on the ground plane, fixed for the
                            // entity's lifetime.
                            offset[i] = GetRandomPointInTorus(minCrowdRadius, maxCrowdRadius);
                        }
                    }
                    break;
                // Despawn shares the Move handling here, so reaching a despawn node just continues
                // along the path.
                case State.Despawn:
                case State.Move:
                    currentTarget = GetNextTarget();
                    TryTriggerAnimation(NodeBehaviorType.Move, MoveSpeed);
                    break;
                case State.Animate:
                    IMetaNode currentNode = GetCurrentChildNode();
                    EntityAnimationData animationData = EntityConfigData.GetEntityAnimationData(currentNode.BehaviorType);
                    // A behaviour without animation data gets a zero duration, so Animate ends on
                    // the next update.
                    animationDuration = animationData != null ? animationData.Duration : 0f;

                    TryTriggerAnimation(currentNode.BehaviorType);
                    break;
            }
        }

        private EntityConfigData GetEntityConfigData()
        {
            ISpawnerNode spawnNode = InitialNode as ISpawnerNode;
            if (spawnNode.HasCustomSettings)
            {
                return spawnNode.GetCustomConfigData(Configurations._configs.entities);
            }

            return EntityConfigData;
        }

        private void OnStateUpdate()
        {
            switch (currentState)
            {
                // GetNextTarget moves pathIndex from -1 to 0, which places the group at child 0.
                // Entering Move then advances to child 1 as the first walk target.
                case State.Spawn:
                    Vector3 spawnPosition = GetNextTarget();
                    for (int i = 0; i < transforms.Length; i++)
                    {
                        if (i == 0) transforms[i].position = spawnPosition;
                        else transforms[i].position = spawnPosition + offset[i];
                    }
                    
                    OnStateExit();
                    OnStateEnter(State.Move);
                    break;
                case State.Despawn:
                case State.Move:
                    // Calculate new look rotation and position.
                    Vector3 position = transforms[0].position;
                    
                    Quaternion lookRotation = Quaternion.LookRotation(currentTarget - position);
                    // Lerps only part of the way each frame, so the turn is smoothed. Only the yaw
                    // is kept below, so the models stay upright.
                    Vector3 rotation = Quaternion.Lerp(transforms[0].rotation, lookRotation, EntityConfigData.RotationSpeed * Time.deltaTime).eulerAngles;
                    
                    // MoveTowards never overshoots, so the 0.02 arrival check is reliably reached.
                    Vector3 newPosition = Vector3.MoveTowards(position, currentTarget, MoveSpeed * Time.deltaTime);
                    
                    Quaternion eulerRotations = Quaternion.Euler(0, rotation.y, 0);

                    for (int i = 0; i < transforms.Length; i++)
                    {
                        // Every member copies the leader's new position plus its offset and the
                        // same rotation, so the formation moves rigidly.
                        transforms[i].position = newPosition + offset[i];
                        transforms[i].rotation = eulerRotations;
                    }
                    
                    // Change to node.
                    if (Vector3.Distance(newPosition, currentTarget) < 0.02f)
                    {
                        // pathIndex still refers to the child just reached, so its behaviour type
                        // decides the next state.
                        ChangeToNodeState();
                    }
                    break;
                case State.Animate:
                    // Accumulates frame time until the clip duration has passed. The exit step
                    // then resets the timer, and entering Move picks the next child.
                    animationTimer += Time.deltaTime;
                    if (animationTimer >= animationDuration)
                    {
                        OnStateExit();
                        OnStateEnter(State.Move);
                    }
                    break;
            }
        }
        
        private void OnStateExit()
        {
            switch (currentState)
            {
                case State.Spawn:
                case State.Despawn:
                case State.Move:
                    break;
                case State.Animate:
                    animationTimer = 0;
                    break;
            }
        }
        
        /// <summary>
        /// Spawn and Move nodes lead to Move, Despawn nodes lead to Despawn, and every other
        /// behaviour type plays an animation.
        /// </summary>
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
        
        private float GetRandomValue()
        {
            float value = Random.Range(minCrowdRadius, maxCrowdRadius);

            if (Random.value > 0.5)
                value *= -1;
            
            return value;
        }
        
        /// <summary>
        /// Picks a point on a ring of radius ringRadius at a random angle, adds a random point
        /// inside a sphere of radius wallRadius, and flattens y to 0. With ringRadius 1.5 and
        /// wallRadius 3, the follower lands at most 4.5 units from the leader and possibly right on
        /// it.
        /// </summary>
        private Vector3 GetRandomPointInTorus(float ringRadius, float wallRadius)
        {
            float centerAngle = Random.value * 6.28f;
            float sinCenter = Mathf.Sin(centerAngle);
            float cosCenter = Mathf.Cos(centerAngle);
            Vector3 centerPoint = new Vector3(sinCenter, 0, cosCenter) * ringRadius;
            
            Vector3 wallPoint = Random.insideUnitSphere * wallRadius;
            
            Vector3 finalPoint = centerPoint + wallPoint;
            return new Vector3(finalPoint.x, 0, finalPoint.z);
        }

        private Vector3 GetRandomPointInTorus(float ringRadius, float wallRadius, int index,int maxIndex)
        {
            float centerAngle = (float)index / (float)maxIndex * 6.28f;
            float sinCenter = Mathf.Sin(centerAngle);
            float cosCenter = Mathf.Cos(centerAngle);
            Vector3 centerPoint = new Vector3(sinCenter, 0, cosCenter) * ringRadius;
            
            Vector3 wallPoint = Random.insideUnitSphere * wallRadius;
            
            Vector3 finalPoint = centerPoint + wallPoint;
            return new Vector3(finalPoint.x, 0, finalPoint.z);
        }

        /// <summary>
        /// Advances and wraps the path index. With 3 children the targets run 0, 1, 2, 0 and so on,
        /// so the path loops indefinitely.
        /// </summary>
        public Vector3 GetNextTarget()
        {
            pathIndex++;
            
            if (pathIndex == pathNode.ChildCount())
                pathIndex = 0;

            return pathNode.GetChild(pathIndex).WorldPosition;
        }

        /// <summary>
        /// The config's click action gets the leader's position first. The manager's default action
        /// runs only when the config returns false.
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
