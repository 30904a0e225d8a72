/*
 * Registers a component's mesh-combine objects with GameOptimizer and re-optimizes the cluster
 * they joined when the component goes away. When isDynamic is set, Start hands the component and
 * its group type to GameOptimizer.AddDynamicObject and keeps the cluster it returns. OnDestroy
 * later calls Optimize on that same cluster. IsType and HasValidObjects let callers filter
 * components by group and by whether every listed object is still valid.
 */
using MyBox;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Optimizations
{
    /// <summary>
    /// Helper class for batching mesh combine operations
    /// </summary>
    public class BatchEntityHelper : MonoBehaviour
    {
        public List<MeshCombineObject> MeshCombineObjects { get => meshCombineObjects; set => meshCombineObjects = value; }
        /// <summary>
        /// Null when no Placeable is assigned; otherwise the cell stored on that Placeable.
        /// </summary>
        public HexCell HexCell
        {
            get
            {
                if (placeable != null)
                    return placeable.hexCell;

                return null;
            }
        }
        public Placeable Placeable { get => placeable; set => placeable = value; }
        public HexCellBiome CellBiome { get; set; }
        public HexCellBiome NeighborBiome { get; set; }


        [SerializeField] protected OptimizationGroupType optimizationGroupType;
        [SerializeField] [ReadOnly] private bool isDynamic = true;
        [SerializeField] protected List<MeshCombineObject> meshCombineObjects = new List<MeshCombineObject>();
        [SerializeField] private Placeable placeable;

        /// <summary>
        /// Set only by Initialize, so it stays null for non-dynamic components; the
        /// null-conditional call in OnDestroy relies on this.
        /// </summary>
        private IOptimizationCluster cluster;

        protected virtual void Start()
        {
            if(isDynamic)
                Initialize();
        }

        private void Initialize()
        {
            cluster = GameOptimizer.AddDynamicObject(this, optimizationGroupType);
        }

        protected virtual void OnDestroy()
        {
            if (isDynamic)
                cluster?.Optimize();
        }

        public bool IsType(OptimizationGroupType optimizationGroupType)
        {
            if (this.optimizationGroupType == optimizationGroupType)
                return true;

            return false;
        }

        /// <summary>
        /// An empty list counts as valid; the first invalid entry returns false without checking
        /// the rest.
        /// </summary>
        public bool HasValidObjects()
        {
            for (int i = 0; i < meshCombineObjects.Count; i++)
            {
                if (!meshCombineObjects[i].IsValid())
                    return false;
            }
            return true;
        }
    }
}
