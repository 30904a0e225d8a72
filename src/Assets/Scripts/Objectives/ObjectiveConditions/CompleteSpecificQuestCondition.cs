/*
 * Passes only once the quest with questID is recorded as completed in the global objective
 * manager, so this objective waits for that quest.
 */
using MyBox;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class CompleteSpecificQuestCondition : ObjectiveCondition, IGroupDescription
    {
        [SerializeField]
        private string questID = string.Empty;

        public string GetGroup => "Dependency/";

        public override bool CanCreate()
        {
            if (GlobalObjectiveManager.IsObjectiveCompleted(questID, ObjectiveType.Quest))
                return true;

            return false;
        }
    }
}
