/*
 * Declares a cluster type that adds no members to OptimizationCluster; its two constructors pass
 * their arguments unchanged to the matching base constructors, and the second also forwards
 * maxElements.
 */
using TerraScape.Optimizations;
using UnityEngine;

namespace TerraScape {

	public class OptimizationHexCellCluster : OptimizationCluster {
		public OptimizationHexCellCluster(GameOptimizer gameOptimizer, OptimizationGroupType optimizationGroupType, CombineMethodType combineMethod, Transform parent) : base(gameOptimizer, optimizationGroupType, combineMethod, parent) { }
		public OptimizationHexCellCluster(GameOptimizer gameOptimizer, OptimizationGroupType optimizationGroupType, CombineMethodType combineMethod, Transform parent, int maxElements) : base(gameOptimizer, optimizationGroupType, combineMethod, parent, maxElements) { }
	}
}
