/*
 * Keeps the game's ambient entities in step with the meta nodes placed on the hex map.
 * MetaNodeManager's add and remove events route each node by its behavior type: some become
 * long-lived persistent entities, and others go into a spawner queue from which temporary entities
 * are drawn on a cooldown. Once initialized, every frame spawns at most one temporary entity,
 * updates persistent and temporary entities, returns dead temporary ones and their nodes for
 * reuse, and tests mouse clicks against entities. Entities are also indexed by hex cell hash, so a
 * click only checks the entities of the cell it lands on. Native arrays and a Burst movement job
 * run between Update and LateUpdate only while Multithreading is set.
 */
using System.Collections.Generic;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.EventSystems;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.Optimizations;
using TerraScape.Utilities;

namespace TerraScape.EntitySystem
{
    /// <summary>
    /// Static members act on whatever Instance resolves to, and Awake makes that the most recently
    /// awakened manager.
    /// </summary>
    public class EntityManager : MonoBehaviour
    {
        /// <summary>
        /// Live temporary entities. Each entity's list position is passed to its Update, and
        /// removals during iteration go back to front.
        /// </summary>
        private List<IEntity> tempEntities = new List<IEntity>();
        /// <summary>
        /// One persistent entity per Crowd, Path or Building node. RemovePersistentNode finds an
        /// entry by matching its InitialNode.
        /// </summary>
        private List<IEntity> persistentNodesList = new List<IEntity>();
        /// <summary>
        /// Nodes waiting for a temporary entity. A node is taken out when it spawns and put back
        /// when its entity dies or is rebuilt. It is a List so that CreateEntity can pick either a
        /// random entry or the front one.
        /// </summary>
        private List<IMetaNode> spawnerQueue = new List<IMetaNode>();
        /// <summary>
        /// Pool of TempEntity objects, filled with MaxEntities entries. CreateEntityUpdate refuses
        /// every spawn while it is empty, including spawns that would create an EntityFSM.
        /// </summary>
        private Queue<IEntity> tempEntityQueue = new Queue<IEntity>();


        private static EntityManager instance;
        private static EntityManager Instance
        {
            get
            {
                // Unity's overloaded == also reports a destroyed component as null, so a stale
                // reference causes a fresh scene search.
                if (instance == null)
                {
                    instance = FindObjectOfType<EntityManager>();
                }

                return instance;
            }
        }

        /// <summary>
        /// Derived from the entity quality setting. It sets the pool size and the length of the
        /// native job arrays.
        /// </summary>
        public int MaxEntities { get; private set; }
        public float SpawnCooldown => entitiesData.SpawnCooldown;
        public float RandomSpawnPickChance => entitiesData.RandomSpawnPickChance;
        public int CrowdMax { get; private set; }
        public Entities Entities => entitiesData;
        public bool UpdateWhenNotVisible { get; private set; }
        public static bool Multithreading { get; private set; }

        private string containerName = "Entity Container";
        /// <summary>
        /// Accumulates frame time toward SpawnCooldown and is reset to zero on each spawn.
        /// </summary>
        private float spawnTimer;
        /// <summary>
        /// Set either by game initialization or by the first node added, whichever comes first.
        /// Update and LateUpdate do nothing until it is set.
        /// </summary>
        private bool initialized;
        private Transform entityContainer;
        private EntityConfigData defaultEntityData;
        private Entities entitiesData;

        /// <summary>
        /// Node events can arrive before the game finishes initializing, which is why OnAddNode
        /// initializes on demand. Game.currentGame must exist when Awake runs.
        /// </summary>
        private void Awake()
        {
            instance = this;
            Game.currentGame.onGameInitializationComplete += OnInitialize;
            MetaNodeManager.onAddNode += OnAddNode;
            MetaNodeManager.onRemoveNode += OnRemoveNode;
        }

        /// <summary>
        /// Destroys every remaining entity and then frees the native arrays. Arrays allocated with
        /// Allocator.Persistent are never freed automatically.
        /// </summary>
        private void OnDestroy()
        {
            MetaNodeManager.onAddNode -= OnAddNode;
            MetaNodeManager.onRemoveNode -= OnRemoveNode;

            for (int i = 0; i < tempEntities.Count; i++)
            {
                if (tempEntities[i] != null)
                {
                    tempEntities[i].Destroy();
                }
            }

            for (int i = 0; i < persistentNodesList.Count; i++)
            {
                if (persistentNodesList[i] != null)
                {
                    persistentNodesList[i].Destroy();
                }
            }

            initialized = false;
            tempEntities.Clear();
            persistentNodesList.Clear();

            // Each array is checked with IsCreated first, so this also works when the arrays were
            // never allocated.
            TryDisposeJobArrays();
        }

        private void Update()
        {
            OnUpdate();
        }

        private void LateUpdate()
        {
            OnLateUpdate();
        }

        /// <summary>
        /// Runs Initialize only if OnAddNode has not already done so.
        /// </summary>
        private void OnInitialize()
        {
            Game.currentGame.onGameInitializationComplete -= Initialize;

            if (!initialized)
            {
                Initialize();
            }
        }

        /// <summary>
        /// Entity data must load first, because the table step reads click settings from
        /// entitiesData and the multithreading step sizes its arrays from MaxEntities.
        /// </summary>
        private void Initialize()
        {
            InitializeEntityData();
            InitialzeEntitiesTable();
            InitializeMultithreading();

            initialized = true;
        }

        /// <summary>
        /// Fills the pool with MaxEntities TempEntity objects, each given its own slot number. For
        /// example, a MaxEntities of 20 yields entities numbered 0 to 19.
        /// </summary>
        private void InitializeEntityData()
        {
            entitiesData = Configurations._configs.entities;
            entitiesData.CreateCache();
            UpdateWhenNotVisible = entitiesData.UpdateWhenNotVisible;
            defaultEntityData = entitiesData.GetDefaultConfigData;
            MaxEntities = entitiesData.GetAmountByQualityLevel(Settings.CurrentSettings.currentEntityQualityLevel);
            tempEntities = new List<IEntity>(MaxEntities);
            CrowdMax = entitiesData.CrowdMax;

            tempEntityQueue = new Queue<IEntity>(MaxEntities);

            for (int i = 0; i < MaxEntities; i++)
            {
                tempEntityQueue.Enqueue(new TempEntity(this, i));
            }
        }

        /// <summary>
        /// Multithreading is assigned false just before the check, so the arrays are not allocated
        /// here. InternalTryGetEntityJobMoverResult then returns false and the job branches in
        /// Update and LateUpdate are skipped.
        /// </summary>
        private void InitializeMultithreading()
        {
            Multithreading = false;

            if (Multithreading)
            {
                results = new NativeArray<MoveResult>(MaxEntities, Allocator.Persistent);
                entityMoverData = new NativeArray<EntityJobMoverData>(MaxEntities, Allocator.Persistent);
            }
        }

        /// <summary>
        /// Entry point for quality changes. It does nothing when no manager can be found in the
        /// scene.
        /// </summary>
        public static void UpdateEntityQuality(int qualityLevel)
        {
            if (Instance != null)
            {
                Instance.UpdateMaxEntities(qualityLevel);
            }
        }

        private void UpdateMaxEntities(int qualityLevel)
        {
            UpdateBaseData(qualityLevel);
            UpdateMultithreadingData();
        }

        /// <summary>
        /// Rebuilds the pool at the new size, then destroys every live temporary entity and queues
        /// its node again, so respawns follow the new limit. Example: dropping from 30 to 10 leaves
        /// a pool of 10 fresh TempEntity objects, with all 30 nodes waiting in spawnerQueue.
        /// </summary>
        private void UpdateBaseData(int qualityLevel)
        {
            int newMaxAmount = entitiesData.GetAmountByQualityLevel(qualityLevel);
            MaxEntities = newMaxAmount;
            tempEntityQueue = new Queue<IEntity>(MaxEntities);

            for (int i = 0; i < MaxEntities; i++)
            {
                tempEntityQueue.Enqueue(new TempEntity(this, i));
            }

            for (int i = 0; i < tempEntities.Count; i++)
            {
                RemoveEntityFromCell(tempEntities[i].InitialNode.HashCode, tempEntities[i]);
                tempEntities[i].Destroy();
                // For an EntityFSM the node to requeue is its SpawnNode, otherwise its
                // InitialNode. TryRemoveFromActives and UpdateTempEntities use the same choice, so
                // a requeued node can later be matched again.
                spawnerQueue.Add(tempEntities[i] is EntityFSM fsm ? fsm.SpawnNode : tempEntities[i].InitialNode);
            }

            tempEntities = new List<IEntity>(MaxEntities);
        }

        /// <summary>
        /// The old Persistent arrays are disposed before new ones of the new length are allocated,
        /// so that their length again equals MaxEntities.
        /// </summary>
        private void UpdateMultithreadingData()
        {
            if (Multithreading)
            {
                TryDisposeJobArrays();
                results = new NativeArray<MoveResult>(MaxEntities, Allocator.Persistent);
                entityMoverData = new NativeArray<EntityJobMoverData>(MaxEntities, Allocator.Persistent);
            }
        }

        private void OnAddNode(IMetaNode node)
        {
            if (!initialized)
            {
                Initialize();
            }

            AddNode(node);
        }

        /// <summary>
        /// Crowd, Path and Building nodes get a persistent entity right away. A PointsCloud node
        /// contributes its SpawnNode children to the queue. Bunny and Sheep nodes are queued
        /// directly. Any other behavior type is ignored.
        /// </summary>
        private void AddNode(IMetaNode node)
        {
            switch (node.BehaviorType)
            {
                case NodeBehaviorType.Crowd:
                case NodeBehaviorType.Path:
                case NodeBehaviorType.Building:
                    CreatePersistentEntity(node);
                    break;

                case NodeBehaviorType.PointsCloud:
                    AddChildSpawnNodes(node);
                    break;

                case NodeBehaviorType.Bunny:
                case NodeBehaviorType.Sheep:
                    AddToSpawnerQueue(node);
                    break;
            }
        }

        private void AddChildSpawnNodes(IMetaNode node)
        {
            // PointsCloud nodes must implement IMetaNodeGroup, or the cast throws
            // InvalidCastException. The exact type comparison skips subclasses of SpawnNode.
            List<IMetaNode> childNodes = ((IMetaNodeGroup)node).GetChildNodes();

            for (int i = 0; i < childNodes.Count; i++)
            {
                if (childNodes[i].GetType() == typeof(SpawnNode))
                {
                    AddToSpawnerQueue(childNodes[i]);
                }
            }
        }

        private void AddToSpawnerQueue(IMetaNode node)
        {
            spawnerQueue.Add(node);
        }

        private void OnRemoveNode(IMetaNode node)
        {
            RemoveNode(node);
        }

        /// <summary>
        /// Mirrors AddNode's routing, so each node is removed from the same structure it was added
        /// to.
        /// </summary>
        private void RemoveNode(IMetaNode node)
        {
            switch (node.BehaviorType)
            {
                case NodeBehaviorType.Crowd:
                case NodeBehaviorType.Path:
                case NodeBehaviorType.Building:
                    RemovePersistentNode(node);
                    break;

                case NodeBehaviorType.PointsCloud:
                    RemoveChildSpawnNodes(node);
                    break;

                case NodeBehaviorType.Bunny:
                case NodeBehaviorType.Sheep:
                    RemoveSpawnerNode(node);
                    break;
            }
        }

        private void RemovePersistentNode(IMetaNode node)
        {
            // Only the first match found from the end is removed. The entity is unregistered from
            // its cell before Kill.
            for (int i = persistentNodesList.Count - 1; i >= 0; i--)
            {
                if (persistentNodesList[i].InitialNode == node)
                {
                    RemoveEntityFromCell(persistentNodesList[i].InitialNode.HashCode, persistentNodesList[i]);
                    persistentNodesList[i].Kill();
                    persistentNodesList.RemoveAt(i);
                    return;
                }
            }
        }

        private void RemoveChildSpawnNodes(IMetaNode node)
        {
            List<IMetaNode> childNodes = ((IMetaNodeGroup)node).GetChildNodes();

            for (int i = 0; i < childNodes.Count; i++)
            {
                if (childNodes[i].GetType() == typeof(SpawnNode))
                {
                    RemoveSpawnerNode(childNodes[i]);
                }
            }
        }

        /// <summary>
        /// A spawner node is either owned by a live entity or still waiting in the queue. The live
        /// entity is checked first, and List.Remove then drops only one queued occurrence.
        /// </summary>
        private void RemoveSpawnerNode(IMetaNode node)
        {
            if (!TryRemoveFromActives(node))
            {
                RemoveNodeFromQueue(node);
            }
        }

        /// <summary>
        /// The killed entity is removed from tempEntities right away, so the dead-entity path in
        /// UpdateTempEntities never sees it and its node is not put back into spawnerQueue.
        /// </summary>
        private bool TryRemoveFromActives(IMetaNode key)
        {
            for (int i = tempEntities.Count - 1; i >= 0; i--)
            {
                if ((tempEntities[i] is EntityFSM fsm ? fsm.SpawnNode : tempEntities[i].InitialNode) == key)
                {
                    IEntity entity = tempEntities[i];
                    RemoveEntityFromCell(entity.InitialNode.HashCode, entity);
                    entity.Kill();
                    tempEntities.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        private void RemoveNodeFromQueue(IMetaNode node)
        {
            spawnerQueue.Remove(node);
        }

        /// <summary>
        /// Spawning runs before the entity updates, so a freshly created temporary entity gets its
        /// first Update in the same frame. Click handling comes last.
        /// </summary>
        private void OnUpdate()
        {
            if (initialized)
            {
                if (Game.currentGame != null && Game.currentGame.hexGrid != null)
                {
                    CreateEntityUpdate();
                    UpdatePersistentEntities();
                    UpdateTempEntities();
                    OnclickEntity();
                }
            }
        }

        private void OnLateUpdate()
        {
            if (initialized)
            {
                if (Multithreading)
                {
                    if (Game.currentGame != null && Game.currentGame.hexGrid != null)
                    {
                        // Completing the job in LateUpdate ensures the worker threads have
                        // finished with the arrays before rendering and before the next frame
                        // writes to them.
                        entityMoverJobHandle.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// The timer only advances while both a pooled entity and a waiting node exist, so time
        /// spent blocked does not bank extra spawns. Example: with a cooldown of 0.5 and a
        /// deltaTime of 0.2, the third frame reaches 0.6, spawns one entity and resets to 0,
        /// discarding the extra 0.1.
        /// </summary>
        private void CreateEntityUpdate()
        {
            if (tempEntityQueue.Count == 0 || spawnerQueue.Count == 0)
            {
                return;
            }

            spawnTimer += Time.deltaTime;

            if (spawnTimer >= SpawnCooldown)
            {
                spawnTimer = 0;
                CreateEntity();
            }
        }

        private void UpdatePersistentEntities()
        {
            int count = persistentNodesList.Count;

            for (int i = 0; i < count; i++)
            {
                // Every persistent entity receives 0 as its index, unlike temporary entities,
                // which receive their list position.
                persistentNodesList[i].Update(0);
            }
        }

        private void UpdateTempEntities()
        {
            if (tempEntities.Count == 0)
            {
                return;
            }

            int entityCount = tempEntities.Count;

            // Iterating back to front keeps RemoveAt(i) from skipping the entity that slides into
            // slot i.
            for (int i = entityCount - 1; i >= 0; i--)
            {
                IEntity entity = tempEntities[i];

                // A dead entity is unregistered from its cell, its node goes back to spawnerQueue,
                // and, only if it is a TempEntity, the object returns to the pool. An EntityFSM is
                // simply dropped, because CreateEntity builds a new one each time.
                if (!entity.Alive)
                {
                    RemoveEntityFromCell(entity.InitialNode.HashCode, entity);
                    spawnerQueue.Add(entity is EntityFSM fsm ? fsm.SpawnNode : tempEntities[i].InitialNode);
                    tempEntities.RemoveAt(i);
                    if (entity is TempEntity)
                        tempEntityQueue.Enqueue(entity as TempEntity);
                }
                else
                {
                    entity.Update(i);
                }
            }

            if (Multithreading)
            {
                EntityJobMoverSelf moverJob = new EntityJobMoverSelf
                {
                    deltaTime = Time.deltaTime,
                    entitiesData = entityMoverData,
                    results = results
                };

                // The job length is the count taken before this frame's removals, with batches of
                // 32 indices. The job runs on worker threads until OnLateUpdate completes it.
                entityMoverJobHandle = moverJob.Schedule(entityCount, 32);
            }
        }

        private void CreateEntity()
        {

            // Picks a random queued node with probability RandomSpawnPickChance, otherwise the
            // oldest one. For example, with a chance of 0.3, Random.value must be at most 0.3 for
            // a random pick, and a chance of 1 always picks randomly.
            IMetaNode node = Random.value <= RandomSpawnPickChance ? GetRandomNode() : GetFirstNode();
            IEntity entity;

            // Only an exact PathNode reuses a pooled TempEntity. Every other node gets a new
            // EntityFSM with a PointsCloudFSMComponent.
            if (node.GetType().Equals(typeof(PathNode)))
            {
                EntityConfigData data = GetEntityConfigData(node);
                entity = tempEntityQueue.Dequeue();
                (entity as TempEntity).Initialize(node, data);
            }
            else
            {
                EntityConfigData data = GetEntityConfigData(node);
                entity = new EntityFSM(node, data, new PointsCloudFSMComponent());

                for (int i = 0; i < entity.Components.Count; i++)
                {
                    // A component's Initialize may return a different entity, which replaces
                    // entity both for the following components and for registration below.
                    entity = entity.Components[i].Initialize(entity);
                }
            }

            AddEntityToCell(node.HashCode, entity);
            tempEntities.Add(entity);
        }

        /// <summary>
        /// Creates one entity per node, choosing the class by behavior type. Any other type leaves
        /// entity null and nothing is registered.
        /// </summary>
        private void CreatePersistentEntity(IMetaNode node)
        {
            EntityConfigData data = GetEntityConfigData(node);
            IEntity entity = null;

            if (node.BehaviorType == NodeBehaviorType.Crowd)
            {
                entity = new PersistentCrowdEntity(node, data, this);
            }
            else if (node.BehaviorType == NodeBehaviorType.Path)
            {
                entity = new PersistentEntity(node, data, this);
            }
            else if (node.BehaviorType == NodeBehaviorType.Building)
            {
                entity = new PersistentBuildingEntity(node, data, this);
            }

            if (entity != null)
            {
                AddEntityToCell(node.HashCode, entity);
                persistentNodesList.Add(entity);
            }
        }

        private IMetaNode GetFirstNode()
        {
            // Takes the queue's front entry. RemoveAt(0) shifts every remaining entry down one
            // place.
            IMetaNode node = spawnerQueue[0];
            spawnerQueue.RemoveAt(0);

            return node;
        }

        /// <summary>
        /// Removes the chosen entry so the same queued occurrence cannot be picked twice.
        /// </summary>
        private IMetaNode GetRandomNode()
        {
            int index = Helper.RandomRange(0, spawnerQueue.Count);
            IMetaNode node = spawnerQueue[index];
            spawnerQueue.RemoveAt(index);

            return node;
        }

        /// <summary>
        /// Settings are chosen in this order: the node's custom settings, then the cell's building
        /// type, then the cell's merged building type, then the default data. The node must
        /// implement ISpawnerNode and FindHexCell must return a cell, or a NullReferenceException
        /// follows.
        /// </summary>
        private EntityConfigData GetEntityConfigData(IMetaNode node)
        {
            HexCell cell = GetHexcell(node);
            ISpawnerNode spawnerNode = node as ISpawnerNode;

            if (spawnerNode.HasCustomSettings)
            {
               return spawnerNode.GetCustomConfigData(entitiesData);
            }

            if(cell.BuildingType != BuildingType.None)
            {
                // The middle argument is 0 for a BuildingType id and 1 for a MergedBuildingType
                // id. It tells the lookup which enum the int cast came from, and the last argument
                // marks Bunny and Sheep nodes.
                return entitiesData.GetEntityConfigDataByID((int)cell.BuildingType, 0, IsAnimalNode(node));
            }
            
            if(cell.MergedBuildingType != MergedBuildingType.None)
            {
                return entitiesData.GetEntityConfigDataByID((int)cell.MergedBuildingType, 1, IsAnimalNode(node));
            }

            return defaultEntityData;
        }

        private bool IsAnimalNode(IMetaNode node)
        {
            if(node.BehaviorType == NodeBehaviorType.Bunny || node.BehaviorType == NodeBehaviorType.Sheep)
            {
                return true;
            }

            return false;
        }

        private HexCell GetHexcell(IMetaNode node)
        {
            return MetaNodeManager.FindHexCell(node.WorldPosition);
        }

        /// <summary>
        /// Takes a model from ObjectPool at the world origin. It is parented either to the node's
        /// own parent, when custom settings apply, or to the manager's entity container.
        /// </summary>
        public static Transform SpawnEntityModel(EntityConfigData data, IMetaNode node)
        {
            ISpawnerNode spawnerNode = node as ISpawnerNode;
            Transform parent = spawnerNode.HasCustomSettings ? spawnerNode.GetParent() : Instance.entityContainer;
            
            return ObjectPool.Spawn(data.GetPrefab, Vector3.zero, Quaternion.identity, parent).transform;
        }

        public static void DespawnEntityModel(GameObject model, EntityConfigData data)
        {
            ObjectPool.Despawn(data.GetPrefab, model); 
        }

        /// <summary>
        /// Instead of returning the model to the pool at once, queues a batch operation that waits
        /// for a fixed update and then despawns it.
        /// </summary>
        public static void DespawnEntityModelDelayed(GameObject model, EntityConfigData data)
        {
            List<BatchTask> tasks = new List<BatchTask>();
            tasks.Add(new WaitForFixedUpdateBatchTask());
            tasks.Add(new GameObjectsBatchTask(ObjectPool.Despawn, data.GetPrefab, model, BatchOperation.BatchTaskType.WaitForFixedUpdate));
            Batcher.AddBatchOperation(new BatchOperation(tasks));
        }

        /// <summary>
        /// Only exact PathNode and PointsCloudNode types pass IsValidNodeType, so other node types
        /// are filtered out before routing.
        /// </summary>
        public static void AddNode<T>(T node) where T : IMetaNode
        {
            if (IsValidNodeType(node))
            {
                Instance.AddNode(node);
            }
        }

        public static void RemoveNode<T>(T node) where T : IMetaNode
        {
            if (IsValidNodeType(node))
            {
                Instance.RemoveNode(node);
            }
        }

        public static bool IsValidNodeType(IMetaNode node)
        {
            if (node.GetType().Equals(typeof(PathNode)))
            {
                return true;
            }
            
            if(node.GetType().Equals(typeof(PointsCloudNode)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Per-entity job input. EntityJobMoverSelf writes the moved position and rotation back
        /// into it, so each run continues from the previous one.
        /// </summary>
        public struct EntityJobMoverData
        {
            public Vector3 target;
            public Vector3 position;
            public Quaternion rotation;
            public float moveSpeed;
            public float rotationSpeed;
        }

        /// <summary>
        /// Works only while the arrays are allocated and index is below their length of
        /// MaxEntities.
        /// </summary>
        public void InternalSetEntityMoveData(EntityJobMoverData data, int index)
        {
            entityMoverData[index] = data;
        }

        public static void SetEntityMoveData(EntityJobMoverData data, int index)
        {
            Instance.entityMoverData[index] = data;
        }

        public struct MoveResult
        {
            public Vector3 position;
            public Quaternion rotation;
            public float distance;
        }

        /// <summary>
        /// When the arrays were never allocated, returns false with a default result so callers can
        /// move the entity another way.
        /// </summary>
        public bool InternalTryGetEntityJobMoverResult(int index, out MoveResult data)
        {
            if (results.IsCreated)
            {
                data = results[index];
                return true;
            }

            data = new MoveResult();

            return false;
        }

        public static bool TryGetEntityJobMoverResult(int index, out MoveResult data)
        {
            if (Instance.results.IsCreated)
            {
                data = Instance.results[index];
                return true;
            }

            data = new MoveResult();

            return false;
        }

        /// <summary>
        /// Moves each entity toward its target by at most moveSpeed*deltaTime without overshooting.
        /// For example, a speed of 2 and a deltaTime of 0.02 give a step of 0.04 units. Rotation
        /// blends toward facing the target, and Quaternion.Lerp clamps its factor to 1, then only
        /// the yaw is kept. The reported distance is measured from the position before the move.
        /// When the entity is already at its target, the rotation stored and reported is the
        /// identity.
        /// </summary>
        [BurstCompile]
        private struct EntityJobMoverSelf : IJobParallelFor
        {
            public NativeArray<EntityJobMoverData> entitiesData;

            public NativeArray<MoveResult> results;

            public float deltaTime;

            public void Execute(int index)
            {
                var position = entitiesData[index].position;
                var target = entitiesData[index].target;
                var rotation = entitiesData[index].rotation;
                var moveSpeed = entitiesData[index].moveSpeed;
                var rotationSpeed = entitiesData[index].rotationSpeed;
                var dir = target - position;
                var newPOs = Vector3.MoveTowards(position, target, moveSpeed * deltaTime);
                Quaternion newRot = Quaternion.identity;

                if (dir != Vector3.zero)
                {
                    Quaternion lookRotation = Quaternion.LookRotation(dir);
                    Vector3 rot = Quaternion.Lerp(rotation, lookRotation, rotationSpeed * deltaTime).eulerAngles;
                    newRot = Quaternion.Euler(0, rot.y, 0);
                }

                var distance = Vector3.Distance(position, target);

                entitiesData[index] = new EntityJobMoverData()
                {
                    moveSpeed = moveSpeed,
                    position = newPOs,
                    rotation = newRot,
                    rotationSpeed = rotationSpeed,
                    target = target
                };

                results[index] = new MoveResult()
                {
                    rotation = newRot,
                    position = newPOs,
                    distance = distance
                };
            }
        }

        /// <summary>
        /// Single-threaded variant that walks every array entry in one Execute. It writes only
        /// results and leaves the mover data unchanged.
        /// </summary>
        [BurstCompile]
        private struct EntityJob : IJob
        {
            public NativeArray<EntityJobMoverData> entitiesData;
            public NativeArray<MoveResult> results;
            public float deltaTime;

            public void Execute()
            {
                for (int i = 0; i < entitiesData.Length; i++)
                {
                    int index = i;
                    var position = entitiesData[index].position;
                    var target = entitiesData[index].target;
                    var mRotation = entitiesData[index].rotation;
                    var dir = target - position;
                    var newPOs = Vector3.MoveTowards(position, target, entitiesData[index].moveSpeed * deltaTime);
                    Quaternion newRot = Quaternion.identity;

                    if (dir != Vector3.zero)
                    {
                        Quaternion lookRotation = Quaternion.LookRotation(dir);

                        Vector3 rot = Quaternion.Lerp(mRotation, lookRotation, entitiesData[index].rotationSpeed * deltaTime).eulerAngles;
                        newRot = Quaternion.Euler(0, rot.y, 0);
                    }

                    var distance = Vector3.Distance(position, target);

                    results[index] = new MoveResult()
                    {
                        rotation = newRot,
                        position = newPOs,
                        distance = distance
                    };
                }
            }
        }

        /// <summary>
        /// Both arrays are allocated with Allocator.Persistent at length MaxEntities, and
        /// TryDisposeJobArrays frees them. Calling Complete on a default JobHandle returns
        /// immediately.
        /// </summary>
        private NativeArray<EntityJobMoverData> entityMoverData;
        private NativeArray<MoveResult> results;
        private JobHandle entityMoverJobHandle;

        public void PlayDefaultClickAction(Vector3 pos)
        {
            entitiesData.PlayerRandomEntityClickAction(pos);
        }

        private void TryDisposeJobArrays()
        {
            if (entityMoverData.IsCreated)
            {
                entityMoverData.Dispose();
            }

            if (results.IsCreated)
            {
                results.Dispose();
            }
        }

        /// <summary>
        /// Caches the click settings, camera, grid and EventSystem, then seeds an empty entity list
        /// for each cell, keyed by the cell's GetHashCode. TryAdd ignores a hash that is already
        /// present.
        /// </summary>
        private void InitialzeEntitiesTable()
        {
            if (Game.currentGame != null && Game.currentGame.hexGrid != null)
            {
                entityAntiClickTime = entitiesData.EntityAntiClickTime;
                entityClickDistance = entitiesData.EntityClickDistance;
                mainCamera = Camera.main;
                terrainMask = entitiesData.TerrainMask;
                hexGrid = Game.currentGame.hexGrid;
                eventSystem = EventSystem.current;
                HexCell[] cells = hexGrid.cells;

                for (int i = 0; i < cells.Length; i++)
                {
                    entitiesTable.TryAdd(cells[i].GetHashCode(), new List<IEntity>());
                }
            }
        }

        /// <summary>
        /// Keys not seeded at startup get a new list on first use.
        /// </summary>
        private void AddEntityToCell(int hashCode, IEntity entity)
        {
            if (entitiesTable.ContainsKey(hashCode))
            {
                entitiesTable[hashCode].Add(entity);
            }
            else
            {
                entitiesTable.Add(hashCode, new List<IEntity> { entity });
            }
        }

        /// <summary>
        /// An unknown key is ignored, and List.Remove drops only the first occurrence of the
        /// entity.
        /// </summary>
        private void RemoveEntityFromCell(int hashCode, IEntity entity)
        {
            if (entitiesTable.ContainsKey(hashCode))
            {
                entitiesTable[hashCode].Remove(entity);
            }
        }

        /// <summary>
        /// Maps a hash code to the entities registered under it. Entities are added with their
        /// node's HashCode, while clicks look up a cell's hash.
        /// </summary>
        private Dictionary<int, List<IEntity>> entitiesTable = new Dictionary<int, List<IEntity>>();
        private Camera mainCamera;
        private LayerMask terrainMask;
        private float entityClickTimer;
        private float entityAntiClickTime;
        /// <summary>
        /// This default of 4 is overwritten from entity data when the table is initialized.
        /// </summary>
        private float entityClickDistance = 4;
        private HexGrid hexGrid;
        private EventSystem eventSystem;

        /// <summary>
        /// Clicks are ignored while clicking is disabled, while a building preview is shown or
        /// while the pointer is over UI. After a click, the timer restarts from 0 and collects
        /// frame time until it reaches entityAntiClickTime. Example: with an anti-click time of
        /// 0.5, input is ignored for about half a second after each click.
        /// </summary>
        private void OnclickEntity()
        {
            if (!entitiesData.CanClickOnEntity || Game.currentGame.HasBuildingPreview || eventSystem.IsPointerOverGameObject())
            {
                return;
            }

            if (entityClickTimer < entityAntiClickTime)
            {
                entityClickTimer += Time.deltaTime;
                return;
            }

            if (UnityEngine.Input.GetMouseButtonDown(0))
            {
                entityClickTimer = 0f;

                // The ray only tests the terrain layers, so entities are never hit directly. The
                // distance check below picks them instead.
                if (Physics.Raycast(mainCamera.ScreenPointToRay(UnityEngine.Input.mousePosition)
                    , out RaycastHit hit, Mathf.Infinity, terrainMask))
                {
                    HexCell hexCell = hexGrid.GetCell(hit.point);

                    // Half, third and ghost cells have no clickable entities.
                    if(hexCell == null || hexCell.IsHalfOrThirdCell || hexCell.IsGhostCell)
                    {
                        return;
                    }

                    // Keep and merged building cells resolve to a single representative cell, so
                    // clicking any cell of that building finds the entities listed under that
                    // representative cell.
                    int hashCode = GetEntityHashcode(hexCell);

                    if (!entitiesTable.ContainsKey(hashCode))
                    {
                        return;
                    }

                    List<IEntity> entities = entitiesTable[hashCode];

                    for (int i = 0; i < entities.Count; i++)
                    {
                        // The entity is flattened to the hit height, so only horizontal distance
                        // counts. Example: an entity at (3,5,0) and a hit at (0,1,0) become
                        // (3,1,0) and (0,1,0), a distance of 3, which is under 4 and triggers the
                        // click. The first alive entity in range wins.
                        Vector3 entityPosition = new Vector3(entities[i].Transform.position.x, hit.point.y, entities[i].Transform.position.z);

                        if (entities[i].Alive && Vector3.Distance(entityPosition, hit.point) < entityClickDistance)
                        {
                            entities[i].PlayClickAction();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The keep check runs before the merged building check, and any other cell uses its own
        /// hash.
        /// </summary>
        private int GetEntityHashcode(HexCell cell)
        {
            if (IsKeep(cell))
            {
                return GetKeepHashcode(cell);
            }
            else if (IsMergedBuilding(cell))
            {
                return GetMergedBuildingHashcode(cell);
            }

            return cell.GetHashCode();
        }

        private bool IsKeep(HexCell cell)
        {
            if(cell.BuildingType != BuildingType.Keep)
            {
                return false;
            }

            return true;
        }

        private int GetKeepHashcode(HexCell cell)
        {
            // Looks up the cached built keep by the cell's builtObjectId and uses the hash of that
            // keep's own hex cell.
            return GameData.loadedData.GetBuiltBuildingCached(BuildingType.Keep, cell.builtObjectId).GetHexCell().GetHashCode();
        }

        private bool IsMergedBuilding(HexCell cell)
        {
            if(cell.MergedBuildingType == MergedBuildingType.None)
            {
                return false;
            }

            return true;
        }

        private int GetMergedBuildingHashcode(HexCell cell)
        {
            // Uses the hash of the cell at the merged building's center coordinates.
            BuiltMergedBuilding building = GameData.loadedData.GetBuiltMergedBuildingCached(cell.MergedBuildingType, cell.builtObjectId);
            return hexGrid.GetCell(building.centerCoordinates).GetHashCode();
        }
    }
}
