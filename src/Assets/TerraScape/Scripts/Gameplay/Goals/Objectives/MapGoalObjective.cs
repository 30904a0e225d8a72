/*
 * Drives a map-goal objective that waits until the hex grid map exists, then checks once per tick
 * whether it can complete. When the map is already built, Initialize sets it up at once; otherwise
 * it waits for the game's initialization event. InitializeMapGoal hides the display objective if
 * the saved record is Completed, and registers a seconds tick only while the objective is Idle or
 * Started. UpdateComponents calls TryComplete on each tick and unregisters itself once the
 * objective completes or fails. LoadState restores state and progress from GlobalObjectiveManager,
 * or stores a new record with progress 0.
 */
using System;
using TerraScape.Audio;
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.TickSystem;
using UnityEngine;

namespace TerraScape.Objectives
{
    [Serializable]
    public class MapGoalObjective : DisplayedObjective
    {
        /// <summary>
        /// The same tick type is used for every Add and Remove, so Remove matches the registration
        /// made in InitializeMapGoal.
        /// </summary>
        private TickType tickType = TickType.Seconds;
        public override void Initialize()
        {
            if(Game.currentGame.hexGrid.mapCreationCompleted)
            {
                InitializeMapGoal();
            }
            else
            {
                // If the map is not built yet, InitializeMapGoal runs when
                // onGameInitializationComplete fires.
                Game.currentGame.onGameInitializationComplete += InitializeMapGoal;
            }
        }

        private void InitializeMapGoal()
        {
            // Saved data in the Completed state suppresses the display objective; missing data or
            // any other state shows it. The flag is set before base.Initialize() runs.
            ObjectiveData data = GlobalObjectiveManager.GetObjectiveData(ID, objectiveType);
            if(data != null && data.state == GameEventState.Completed)
            {
                CreateDisplayObjective = false;
            }
            else
            {
                CreateDisplayObjective = true;
            }

            base.Initialize();

            // Objectives that are already completed or failed never register a tick.
            if (GameEventState == GameEventState.Idle || GameEventState == GameEventState.Started)
            {
                TimeTickSystem.Instance.Add(tickType, UpdateComponents);
            }
        }

        private void UpdateComponents()
        {
            // The callback removes itself on the first tick after the objective has been completed
            // or failed elsewhere.
            if (IsCompleted || IsFailed)
            {
                TimeTickSystem.Instance.Remove(tickType, UpdateComponents);
                return;
            }

            // When TryComplete returns true, OnComplete runs and the callback is removed, so later
            // ticks do not repeat completion.
            bool isCompleted = TryComplete();
            if (isCompleted)
            {
                OnComplete();
                TimeTickSystem.Instance.Remove(tickType, UpdateComponents);
                return;
            }
        }

        protected override void LoadState()
        {
            objectiveData = GlobalObjectiveManager.GetObjectiveData(ID, objectiveType);

            // Saved state replaces the current one, and the counter gets saved progress only if it
            // exists; HasBeenLoaded is set only on this path.
            if (objectiveData != null)
            {
                this.GameEventState = objectiveData.state;

                if(objectiveCounter != null)
                {
                    objectiveCounter.Progress = objectiveData.progress;
                }
                this.HasBeenLoaded = true;
                return;
            }

            // With no saved record, a new one is created with the current state and progress 0 and
            // stored under this objective's type.
            objectiveData = new ObjectiveData(
                ID,
                state: this.GameEventState,
                progress: 0
            );

            GlobalObjectiveManager.SetObjectiveData(this, objectiveData, objectiveType);
        }

        public override bool CanCreateEvent()
        {
            // Both the base check and the manager's per-ID map objective check must pass.
            if(base.CanCreateEvent() && GlobalObjectiveManager.CanCreateMapObjective(ID, objectiveType))
            {
                return true;
            }
            return false;
        }

        public override void OnComplete()
        {
            base.OnComplete();
            PlayCompletedAudio();
        }

        private void PlayCompletedAudio()
        {
            // A null clip plays nothing; volume comes from the objectives config on the
            // MissionReward channel.
            var clip = Configs.Configurations._configs.objectives.GeMapGoatCompletedAudioClip();
            if (clip != null)
            {
                AudioSystem.Spawn2DSourceOneShot(clip, Configs.Configurations._configs.objectives.GetCompletedVolume(), AudioChannel.MissionReward);
            }
        }
        private void OnDestroy()
        {
            // Unregisters the tick callback in case the object goes away while it is still
            // polling.
            TimeTickSystem.Instance.Remove(tickType, UpdateComponents);
        }
    }
}
