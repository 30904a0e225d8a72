/*
 * Turns serialized point-cloud and path groups into runtime nodes placed relative to a root
 * transform, or its own, registers them with MetaNodeManager, and keeps them in a list so it can
 * remove them later. If the manager is not yet initialized, Initialize subscribes itself to
 * onAddPreInit and runs again when the manager raises it. With selfInitialize set, it builds in
 * Awake and removes its nodes only on destroy. Otherwise another component calls Initialize, and
 * the nodes are removed on disable.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;
using TerraScape.Settings;
using TerraScape.UI;
using TerraScape.Utilities;

namespace TerraScape.EntitySystem
{
    public class NodeConfigurator : MonoBehaviour
    {
        // - Root Attributes

        [SerializeField] private Transform rootObject;
        [SerializeField] private bool selfInitialize;

        // - Node Config Assets

        [SerializeField] private List<NodeGroup> paths = new();
        [SerializeField] private List<NodeGroup> pointClouds = new();

        // - Unique Entity Spawner

        [SerializeField] private EntityDataLink[] customEntities;

        // - Private declarations

        private bool initialized;

        private Vector3 worldPosition;
        private Vector3 pivot;
        private Vector3 euler;

        private List<IMetaNode> nodes = new List<IMetaNode>();

        public List<NodeGroup> Paths { get => paths; set => paths = value; }
        public List<NodeGroup> PointClouds { get => pointClouds; set => pointClouds = value; }
        
        // - Mono Behavior Routines
        
        private void Awake()
        {
            if(selfInitialize)
                Initialize();
        }
        
        public virtual void OnDisable()
        {
            // Returns early while a loading screen is active, leaving the nodes registered and the
            // flag set.
            if(selfInitialize || !initialized || LoadingScreen.IsActive())
                return;

            RemoveNodes();
            // Cleared so that a later Initialize call rebuilds the nodes.
            initialized = false;
        }

        private void OnDestroy()
        {
            if(selfInitialize)
                RemoveNodes();
        }
        
        // - Method

        public void Initialize()
        {
            if (initialized || !gameObject.activeSelf || !gameObject.activeInHierarchy)
                return;

            if (!MetaNodeManager.IsInitialized)
            {
                // Each call made before the manager is ready subscribes again, but once the first
                // run sets initialized, the extra invocations return at the first check.
                MetaNodeManager.onAddPreInit += Initialize;
                return;
            }
            
            InitializeWorldPosition();
            // Point clouds are built and registered before paths, which fixes their order in the
            // node list.
            InitializePointClouds();
            InitializePathNodes();
            
            initialized = true;
        }
        
        private void InitializeWorldPosition()
        {
            if (rootObject != null)
            {
                worldPosition = rootObject.position;
                // The pivot equals the world position, so node offsets rotate about the root
                // itself.
                pivot = rootObject.position;
                euler = rootObject.eulerAngles;
            }
            else
            {
                worldPosition = transform.position;
                pivot = transform.position;
                euler = transform.rotation.eulerAngles;
            }
        }

        private void InitializePointClouds()
        {
            if (PointClouds.Count > 0)
            {
                InitializeNodeGroups(PointClouds);
            }
        }

        private void InitializePathNodes()
        {
            if (Paths.Count > 0)
            {
                InitializeNodeGroups(Paths);
            }
        }

        private void InitializeNodeGroups(List<NodeGroup> nodes)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].IsValid)
                {
                    // No hash code is passed, so each group's bucket comes from the cell under its
                    // rotated position. Only the top-level group is registered; its children live
                    // inside it.
                    IMetaNode node = MetaNodeManager.GetRuntimeNode(nodes[i], this, worldPosition, pivot, euler);
                    this.nodes.Add(node);
                    MetaNodeManager.AddNode(node);
                }
            }
        }

        private void RemoveNodes()
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                MetaNodeManager.RemoveNode(nodes[i]);
            }
            nodes.Clear();
        }

        public bool HasCustomSpawnSettings()
        {
            return customEntities != null && customEntities.Length > 0;
        }

        public EntityConfigData GetEntityConfigData(Entities entities)
        {
            // customEntities is indexed directly, so callers should check HasCustomSpawnSettings
            // first.
            return entities.GetGlobalEntityByID(customEntities[Helper.RandomRange(0, customEntities.Length)].ID);
        }
    }
}
