/*
 * Counts how many of a listed set of objectives have a saved Completed state, and reaches its goal
 * when that count is at least requiredAmount. Initialize looks up each ID's ObjectiveData once and
 * keeps the references, so later checks read those stored objects. CanCreate defers to an active
 * terra parameter, then to an active challenge-map parameter, and either one requires a running
 * game. The display helpers look up each child's prefab by ID in the objective config to build
 * lists and description text.
 */
using System;
using System.Collections.Generic;
using Mirror;
using TerraScape.Configs;
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class CompletedObjectivesCounter : ObjectiveCounter, IGroupDescription
    {
        [SerializeField] List<string> objectiveIDs = new List<string>();
        
        [SerializeField] private TerraCounterParamter optionalTerraCounterParameter;
        
        [SerializeField] private ChallengeMapCounterParameter optionalChallengeMapCounterParameter;

        private ObjectiveData[] objectiveDatas;

        public string GetGroup => "Dependency/";

        public override bool CanCreate()
        {
            // If both parameters are active, only the terra one decides; the challenge-map check
            // runs only when the terra one is inactive.
            if (this.optionalTerraCounterParameter.Active)
            {
                if (Game.currentGame == null) return false;
                return this.optionalTerraCounterParameter.CanCreate();
            }
            if (this.optionalChallengeMapCounterParameter.Active)
            {
                if (Game.currentGame == null) return false;
                return this.optionalChallengeMapCounterParameter.CanCreate();
            }
            return base.CanCreate();
        }

        public override ObjectiveCounter Initialize()
        {
            // Array slots line up with objectiveIDs; an ID with no saved data is stored as null
            // and counts as not completed.
            this.objectiveDatas = new ObjectiveData[this.objectiveIDs.Count];
            for (int i = 0; i < this.objectiveIDs.Count; i++)
            {
                this.objectiveDatas[i] = MetaProgression.GetObjectiveData(this.objectiveIDs[i]);
            }
            return base.Initialize();
        }

        protected override int GetCurrentValue()
        {
            int completedObjectives = 0;
            for (int i = 0; i < this.objectiveDatas.Length; i++)
            {
                if (this.objectiveDatas[i] != null && this.objectiveDatas[i].state == GameEventState.Completed)
                {
                    completedObjectives++;
                }
            }
            return completedObjectives;
        }
        public override bool ReachedCounter()
        {
            // Updates Progress as a side effect. Example: 3 IDs, 2 completed and requiredAmount 2
            // give Progress 2 and true.
            this.Progress = GetCurrentValue();
            return this.Progress >= this.requiredAmount;
        }
        
        public List<DisplayedObjective> GetChildrenObjectives()
        {
            List<DisplayedObjective> childrenObjectives = new List<DisplayedObjective>();
            for (int i = 0; i < this.objectiveIDs.Count; i++)
            {
                GameObject prefab = Configurations._configs.objectives.GetSettingByID(this.objectiveIDs[i]).GetPrefab;
                childrenObjectives.Add(prefab.GetComponent<DisplayedObjective>());
            }
            return childrenObjectives;
        }
        /// <summary>
        /// Builds one "description progress" line per child, each ending in a newline; an empty ID
        /// list returns an empty string.
        /// </summary>
        public string GetConcatenatedChildDescriptions()
        {
            string description = string.Empty;
            for (int i = 0; i < this.objectiveIDs.Count; i++)
            {
                GameObject prefab = Configurations._configs.objectives.GetSettingByID(this.objectiveIDs[i]).GetPrefab;
                DisplayedObjective childObjective = prefab.GetComponent<DisplayedObjective>();
                description += childObjective.GetDesciption + " " + childObjective.GetProgressDisplay + "\n";
            }
            return description;
        }
        /// <summary>
        /// Same text as the concatenated version, without the newline, one array slot per ID in
        /// list order.
        /// </summary>
        public string[] GetChildDescriptions()
        {
            string[] descriptions = new string[objectiveIDs.Count];
            for (int i = 0; i < this.objectiveIDs.Count; i++)
            {
                GameObject prefab = Configurations._configs.objectives.GetSettingByID(this.objectiveIDs[i]).GetPrefab;
                DisplayedObjective childObjective = prefab.GetComponent<DisplayedObjective>();
                descriptions[i] = childObjective.GetDesciption + " " + childObjective.GetProgressDisplay;
            }
            return descriptions;
        }
    }
}
