/*
 * Map-goal objective that registers itself as a requirement with GlobalObjectiveManager. On
 * completion it becomes CompletedHidden, unless it is of the Win type; a Win requirement opens the
 * map rating once no active winning requirement remains.
 */
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.GameEvents;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class MapGoalRequirementObjective : MapGoalObjective
    {
        [SerializeField]
        private MapGoalRequirementType mapGoalRequirementType;
        public MapGoalRequirementType MapGoalRequirementType { get => mapGoalRequirementType; }
        public override void Initialize()
        {
            // InitializeMapGoal in the base class later sets this flag again from saved data, so
            // this value holds only until then.
            CreateDisplayObjective = true;
            base.Initialize();
            GlobalObjectiveManager.AddMapGoalRequirement(this);
        }
        
        public override void OnComplete()
        {
            base.OnComplete();
            // Non-Win requirements overwrite the state left by base.OnComplete with
            // CompletedHidden and stop there.
            if (this.MapGoalRequirementType != MapGoalRequirementType.Win)
            {
                GameEventState = GameEventState.CompletedHidden;
                return;
            }

            if (this.MapGoalRequirementType == MapGoalRequirementType.Win && !GlobalObjectiveManager.HasActiveWinningRequirement())
            {
                GlobalObjectiveManager.TryOpenMapRating();
            }
        }
    }
}
