/*
 * Unlock-type meta objective that always displays and mirrors the progress of the MapGoal record
 * with the same ID. LoadState reads its own Unlock record and copies progress from the MapGoal
 * record if one exists. Otherwise it sets progress to 0 and stores its record under the MapGoal
 * type. Completion plays the unlock audio clip.
 */
using System;
using TerraScape.Audio;
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{

    public class UnlockMapGoalObjective : MetaObjective
    {
        public override void Initialize()
        {
            this.CreateDisplayObjective = true;
            this.objectiveType = ObjectiveType.Unlock;
            // The icon type is taken from the objectiveIconType field.
            GetIconType = objectiveIconType;
            base.Initialize();
        }

        protected override void LoadState()
        {
            objectiveData = GlobalObjectiveManager.GetObjectiveData(ID, objectiveType);
            // Progress is read from the MapGoal record for the same ID, not from this objective's
            // own Unlock record.
            ObjectiveData sourceObjectiveData = GlobalObjectiveManager.GetObjectiveData(this.ID, ObjectiveType.MapGoal);
            objectiveData.ObjectiveType = this.Type;
            if (sourceObjectiveData != null)
            {
                // The counter, if present, gets the same progress as the record.
                objectiveData.progress = sourceObjectiveData.progress;
                if (objectiveCounter != null)
                {
                    objectiveCounter.Progress = sourceObjectiveData.progress;
                }
            }
            else
            {
                objectiveData.progress = 0;
                // With no MapGoal record, this objective's record is stored under the MapGoal type
                // with progress 0.
                GlobalObjectiveManager.SetObjectiveData(this, objectiveData, ObjectiveType.MapGoal);
            }
        }

        public override void OnComplete()
        {
            base.OnComplete();
            PlayCompletedAudio();
        }

        private void PlayCompletedAudio()
        {
            // A null clip plays nothing.
            var clip = Configs.Configurations._configs.objectives.GetUnlockMapGoalCompletedAudioClip();
            if (clip != null)
            {
                AudioSystem.Spawn2DSourceOneShot(clip, Configs.Configurations._configs.objectives.GetCompletedVolume(), AudioChannel.MissionReward);
            }
        }
    }
}
