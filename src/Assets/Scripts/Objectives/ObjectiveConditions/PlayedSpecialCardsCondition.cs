/*
 * Allows the objective once the global PlayedSpecialCard stat reaches requiredAmount. The default
 * of one means at least one is needed.
 */
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class PlayedSpecialCardsCondition : ObjectiveCondition
    {
        [SerializeField]
        private int requiredAmount = 1;

        public override bool CanCreate()
        {
            return GlobalStatsTracker.GetValue(GlobalStatType.PlayedSpecialCard) >= requiredAmount;
        }
    }
}
