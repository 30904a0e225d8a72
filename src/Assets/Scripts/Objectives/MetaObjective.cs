/*
 * Objective that checks for completion on each Seconds tick of TimeTickSystem and keeps its state
 * and progress in saved ObjectiveData. Initialization waits for game initialization to complete
 * unless no game is running or the objective is dynamic. LoadState restores the saved state and
 * counter progress. An objective already saved as Completed is refused creation, and a loaded
 * completed one never subscribes to ticks.
 */
using System;
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.TickSystem;

namespace TerraScape.Objectives
{
    public abstract class MetaObjective : DisplayedObjective
    {
        private TickType tickType = TickType.Seconds;

        public override void Initialize()
        {
            // Dynamic objectives skip the wait and initialize at once.
            if (Game.currentGame == null || IsDynamic)
            {
                LateInitialize();
                return;
            }
            Game.currentGame.onGameInitializationComplete += LateInitialize;
        }

        protected virtual void LateInitialize()
        {
            base.Initialize();
            if (GameEventState != GameEventState.Completed)
            {
                TimeTickSystem.Instance.Add(tickType, UpdateComponents);
            }
        }

        private void UpdateComponents()
        {
            // The tick unsubscribes itself once the objective has finished, whether completed or
            // failed.
            if (IsCompleted || IsFailed)
            {
                TimeTickSystem.Instance.Remove(tickType, UpdateComponents);
                return;
            }
            if (TryComplete())
            {
                OnComplete();
            }
        }

        public override void OnComplete()
        {
            base.OnComplete();
            TimeTickSystem.Instance.Remove(tickType, UpdateComponents);
        }

        protected override void LoadState()
        {
            objectiveData = GlobalObjectiveManager.GetObjectiveData(ID, objectiveType);
            if (objectiveData.state != GameEventState.NotInitialized)
            {
                GameEventState = objectiveData.state;
                // Marking the objective as loaded makes the base skip creation hooks when saved
                // state exists.
                HasBeenLoaded = true;
            }
            if (objectiveCounter != null)
            {
                objectiveData.ObjectiveType = Type;
                objectiveCounter.Progress = objectiveData.progress;
            }
        }

        protected virtual void OnCreateIsCompleted()
        {
            
        }
        
        public override bool CanCreateEvent()
        {
            ObjectiveData objectiveDataOfID = GlobalObjectiveManager.GetObjectiveData(ID, objectiveType);
            if (objectiveDataOfID.state == GameEventState.Completed)
            {
                // The hook runs before refusal, giving subclasses a chance to react to an already
                // completed objective.
                OnCreateIsCompleted();
                return false;
            }
            return base.CanCreateEvent();
        }
    }
}
