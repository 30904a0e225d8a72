/*
 * Allows the objective only after meta-progression marks objectiveID as completed, so it reuses
 * another objective's completion rather than tracking anything itself.
 */
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class MergeBuildingFirstTimeCondition : ObjectiveCondition
    {
        [SerializeField, Tooltip("First time merged are covered by glossary or achievements use that to check if it already happened.")]
        private string objectiveID = string.Empty;

        public override bool CanCreate()
        {
            return MetaProgression.IsObjectiveCompleted(objectiveID);
        }
    }
}
