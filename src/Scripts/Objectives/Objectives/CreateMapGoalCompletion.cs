/*
 * On completion, asks GlobalObjectiveManager to create a dynamic objective from a stored map goal
 * ID.
 */
using MyBox;
using UnityEngine;

namespace TerraScape.Objectives
{
	public class CreateMapGoalCompletion : ObjectiveCompletion, IGroupDescription
	{
		public string GetGroup => "Completion/";

        [SerializeField]
		MapGoalObjective mapGoalObjective;

        [SerializeField, ReadOnly]
        string mapGoalID = string.Empty;

		public override void OnAfterDeserialize()
		{
			
        }

		/// <summary>
		/// Copies the referenced objective's ID before serialization. Without a reference, the last
		/// stored ID is kept.
		/// </summary>
		public override void OnBeforeSerialize()
		{
			if (mapGoalObjective != null)
				this.mapGoalID = mapGoalObjective.ID;
		}

		public override void OnComplete()
		{
			GlobalObjectiveManager.CreateDynamicObjective(this.mapGoalID);
		}


    }
}
