/*
 * Collects border-cliff objects from every hex cell and hands them to the property-block base for
 * clustering and optimization. Initialize does nothing unless the group is active. Otherwise it
 * subscribes GatherData to the game's initialization-complete event, so the hex grid and its
 * cells' borderCliffs lists must already be filled when that event fires.
 */
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Optimizations
{
    [System.Serializable]
    public class OptimizationGroupBorderCliff : OptimizationGroupPropertyBlocks
    {
        public OptimizationGroupBorderCliff() { }
        public OptimizationGroupBorderCliff(OptimizationGroupType optimizationGroupType)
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
            HexCell[] cells = Game.currentGame.hexGrid.cells;
            for (int i = 0; i < cells.Length; i++)
            {
                for (int j = 0; j < cells[i].borderCliffs.Count; j++)
                {
                    // Only objects that carry a BatchEntityHelper tagged as BorderCliff are added;
                    // other entries in the same list are skipped.
                    var batchEntityHelper = cells[i].borderCliffs[j].GetComponent<BatchEntityHelper>();
                    if (batchEntityHelper != null && batchEntityHelper.IsType(OptimizationGroupType.BorderCliff))
                    {
                        AddMeshCombineObjectsToCluster(batchEntityHelper);
                    }
                }
            }
            // Runs once, after the cliffs of every cell have been added.
            InitializeAndOptimizeCluster();
        }
    }
}
