/*
 * A property-block group for transitions. When active, it waits for the game's
 * initialization-complete event and then calls InitializeAndOptimizeCluster directly. Unlike the
 * border-cliff group, it scans no cells and adds no objects itself.
 */
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Optimizations
{
    [System.Serializable]
    public class OptimizationGroupTransitions : OptimizationGroupPropertyBlocks
    {
        public OptimizationGroupTransitions() { }
        public OptimizationGroupTransitions(OptimizationGroupType optimizationGroupType)
        {
            this.optimizationGroupType = optimizationGroupType;
        }
        public override void Initialize(GameOptimizer gameOptimizer)
        {
            if (!isActive)
                return;
            base.Initialize(gameOptimizer);
            Game.currentGame.onGameInitializationComplete += GatherData;
        }
        public override void GatherData()
        {
            InitializeAndOptimizeCluster();
        }
    }
}
