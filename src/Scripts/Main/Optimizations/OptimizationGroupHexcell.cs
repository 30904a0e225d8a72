/*
 * Builds one mesh-combine cluster per hex cell, optionally filtered by feature type, and optimizes
 * those clusters. When the group is active, Initialize subscribes CreateStartBatch to the game's
 * initialization-complete event. CreateStartBatch queues a coroutine batch that ends by calling
 * GatherData. GatherData wraps each matching cell's GameObject in an OptimizedMeshCombineCluster,
 * runs Optimize if optimizeOnStart is set, and then sets IsInitialized.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Optimizations
{
    [System.Serializable]
    public class OptimizationGroupHexcell : OptimizationGroup
    {
        [SerializeField] HexCellFeature hexCellFeature;
        [SerializeField, Tooltip("Set to true if objects do not share the same material.")] CombineMethodType combineMethod;
        /// <summary>
        /// When true, each cluster gets the GameOptimizer's transform as its ClusterParent; when
        /// false, null is passed instead.
        /// </summary>
        [SerializeField] private bool parentClusters = false;

        public OptimizationGroupHexcell() { }
        public OptimizationGroupHexcell(OptimizationGroupType optimizationGroupType)
        {
            this.optimizationGroupType = optimizationGroupType;
        }
        public override void Initialize(GameOptimizer gameOptimizer)
        {
           if(!isActive)
            {
                return;
            }
            base.Initialize(gameOptimizer);
            Game.currentGame.onGameInitializationComplete += CreateStartBatch;
        }
        public void CreateStartBatch()
        {
            List<BatchTask> batches = new List<BatchTask>();
            // The queued order is a wait task followed by GatherData, and the batch runs as a
            // coroutine instead of inline inside the event.
            batches.Add(new WaitForFixedUpdateBatchTask());
            batches.Add(new BatchBasicTask(GatherData, BatchOperation.BatchTaskType.WaitForFixedUpdate));
            Batcher.AddBatchOperation(new BatchOperation(batches, null, BatchOperation.BatchOperationExecutionType.Coroutine));
        }
        public override void GatherData()
        {
            HexCell[] cells = Game.currentGame.hexGrid.cells;
            for (int i = 0; i < cells.Length; i++)
            {
                // HexCellFeature.None works as a wildcard that gives every cell a cluster. Any
                // other value keeps only the cells whose current feature equals it.
                if(hexCellFeature == HexCellFeature.None || cells[i].CurrentFeatureType == hexCellFeature)
                {
                    CreateCluster(cells[i]);
                }
            }
            if(optimizeOnStart)
            Optimize();
            // This is set even when optimizeOnStart is false, so it means that gathering is done,
            // not that optimization is done.
            IsInitialized = true;
        }
        public override void Optimize()
        {
            for (int i = 0; i < optimizedObjects.Count; i++)
            {
                optimizedObjects[i].Optimize();
            }
        }
        /// <summary>
        /// The cast needs every entry to be an OptimizedMeshCombineCluster, and that holds for the
        /// clusters this class adds in CreateCluster.
        /// </summary>
        public void SetMeshRenderer(bool state)
        {
            for (int i = 0; i < optimizedObjects.Count; i++)
            {
                ((OptimizedMeshCombineCluster)optimizedObjects[i]).SetMeshRenderer(state);
            }
        }
        void CreateCluster(HexCell hexCell)
        {
            // The object initializer assigns these properties only after the constructor body has
            // run, so the constructor itself still sees their defaults.
            var cluster = new OptimizedMeshCombineCluster(gameOptimizer, hexCell.gameObject, optimizationGroupType, true)
            {
                CombineMethod = combineMethod,
                IsStatic = this.isStatic,
                ClusterParent = parentClusters ? gameOptimizer.transform : null
            };   
            optimizedObjects.Add(cluster);
        }
    }
}
