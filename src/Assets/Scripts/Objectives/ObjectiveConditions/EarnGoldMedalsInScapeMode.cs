/*
 * Allows the objective once the global TotalGoldScapeModeRanking stat reaches requiredAmount. Left
 * at zero, any non-negative stat passes.
 */
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class EarnGoldMedalsInScapeMode : ObjectiveCondition
    {
        [SerializeField]
        private int requiredAmount;

        public override bool CanCreate()
        {
            return GlobalStatsTracker.GetValue(GlobalStatType.TotalGoldScapeModeRanking) >= requiredAmount;
        }
    }
}
