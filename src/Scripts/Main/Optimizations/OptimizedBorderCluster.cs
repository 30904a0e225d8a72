/*
 * A mesh-combine cluster whose constructor sets only the optimizer, the group type and the name,
 * and passes no root GameObject.
 */
using TerraScape.Map;
using UnityEngine;
namespace TerraScape.Optimizations
{
    [System.Serializable]
    public class OptimizedBorderCluster : OptimizedMeshCombineCluster
    {
        public OptimizedBorderCluster() { }
        public OptimizedBorderCluster(GameOptimizer gameOptimizer, OptimizationGroupType optimizationGroupType, string name)
        {
            this.gameOptimizer = gameOptimizer;
            this.OptimizationGroupType = optimizationGroupType;
            this.name = name;
        }
    }
}
