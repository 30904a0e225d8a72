/*
 * Base for one category of optimization. It keeps a list of OptimizedObjectCluster entries,
 * forwards activation to each of them, and stores the GameOptimizer passed to Initialize.
 * Subclasses fill the list, usually in GatherData, and override Optimize; the base Optimize,
 * OptimizeCluster and GatherData do nothing. Subclasses read the serialized flags isActive,
 * isStatic and optimizeOnStart to decide whether to hook in at all and whether to optimize right
 * after gathering.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Optimizations
{
    [System.Serializable]
    public class OptimizationGroup
    {
        [SerializeField] protected bool isActive = false;
        public bool IsInitialized { get; protected set; }

        /// <summary>
        /// This field is not serialized, so it starts empty at runtime and only subclass code fills
        /// it.
        /// </summary>
        protected List<OptimizedObjectCluster> optimizedObjects = new List<OptimizedObjectCluster>();

        [SerializeField] protected OptimizationGroupType optimizationGroupType;
        public OptimizationGroupType GetOptimizationGroupType => optimizationGroupType;
        [SerializeField] protected bool isStatic;
        public bool IsActive { get => isActive; set => isActive = value; }
        public int GetOptimizedObjectsCount => optimizedObjects.Count;
        [SerializeField] protected bool optimizeOnStart = true;

        protected GameOptimizer gameOptimizer;

        public OptimizationGroup() { }
        public OptimizationGroup(OptimizationGroupType optimizationGroupType)
        {
            this.optimizationGroupType = optimizationGroupType;
        }
        public virtual void SetActiveState(bool state)
        {
            for (int i = 0; i < optimizedObjects.Count; i++)
            {
                optimizedObjects[i].SetActiveState(state);
            }
        }
        public virtual void Optimize()
        {
        }
        public virtual void OptimizeCluster(int index)
        {
        }
        public virtual void Initialize(GameOptimizer gameOptimizer)
        {
            this.gameOptimizer = gameOptimizer;
        }
        public virtual void GatherData()
        {

        }
        /// <summary>
        /// List.Remove drops only the first matching entry, and a cluster that is not in the list
        /// is silently ignored.
        /// </summary>
        public virtual void RemoveOptimizedObject(OptimizedObjectCluster optimizedObjectCluster)
        {
            optimizedObjects.Remove(optimizedObjectCluster);
        }
    }
}
