/*
 * Allows the objective once the global UpgradedKeep stat reaches requiredAmount. Left at zero, any
 * non-negative stat passes.
 */
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class UpgradeKeepCondition : ObjectiveCondition
    {
        [SerializeField]
        private int requiredAmount;

        public override bool CanCreate()
        {
            return GlobalStatsTracker.GetValue(GlobalStatType.UpgradedKeep) >= requiredAmount;
        }
    }
}
