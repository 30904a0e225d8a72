/*
 * Base class for objective components. Initialize connects the ObjectiveCounter and
 * ObjectiveReward components on the same GameObject to this event. It then restores saved state
 * and registers the objective with GlobalObjectiveManager. Counter changes flow through
 * OnProgressChanged, which pushes objectiveData to the manager and then raises onProgressChanged
 * with progress and required amount. Completion runs every ObjectiveCompletion component, and
 * every ICanCreateGameEvent component can veto creation.
 */
using System;
using MyBox;
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    [Serializable]
    public abstract class BaseObjective : GameEvent
    {
        [SerializeField, ReadOnly] protected ObjectiveType objectiveType;
        [SerializeField, HideInInspector] private bool manualMode;
        protected ObjectiveData objectiveData;
        protected ObjectiveCounter objectiveCounter;
        protected ObjectiveReward[] objectiveRewards;

        public Action<int, int> onProgressChanged;
        public Action onStateChanged;

        public ObjectiveType Type
        {
            get => objectiveType;
            set => objectiveType = value;
        }

        /// <summary>
        /// Without an ObjectiveCounter, both progress and required amount read as 0, so listeners
        /// receive (0, 0).
        /// </summary>
        public int GetProgress => objectiveCounter != null ? objectiveCounter.Progress : 0;

        public int GetRequiredAmount => objectiveCounter != null ? objectiveCounter.RequiredAmount : 0;
        public ObjectiveCompletion[] GetCompletions => GetComponents<ObjectiveCompletion>();
        /// <summary>
        /// Falls back to a fresh component lookup when Initialize has not yet cached the rewards.
        /// </summary>
        public ObjectiveReward[] GetRewards => objectiveRewards != null ? objectiveRewards : GetComponents<ObjectiveReward>();
        public bool IsDynamic { get; set; }
        public bool ManualMode { get => manualMode; set => manualMode = value; }
        public bool HasBeenLoaded { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            manualMode = true;
            GameEventState = GameEventState.Started;
            // The counter is fetched before LoadState so that an override can write saved progress
            // into it.
            objectiveCounter = GetComponent<ObjectiveCounter>();
            if (objectiveCounter != null)
            {
                objectiveCounter.Initialize();
                objectiveCounter.onProgressChanged += OnProgressChanged;
            }
            objectiveRewards = GetComponents<ObjectiveReward>();
            objectiveRewards?.ForEach(x => x.Initialize(this));
            // LoadState runs after the counter and rewards are set up and before OnCreationEvents.
            // A loaded objective sets HasBeenLoaded there and so skips the creation hooks.
            LoadState();
            GlobalObjectiveManager.RegisterObjective(this);
            OnCreationEvents();
        }

        protected virtual void OnProgressChanged()
        {
            GlobalObjectiveManager.SetObjectiveData(this, objectiveData, objectiveType);
            onProgressChanged?.Invoke(GetProgress, GetRequiredAmount);
        }

        public override bool TryComplete()
        {
            return objectiveCounter.ReachedCounter();
        }
        
        protected virtual void LoadState() { }

        private void OnCreationEvents()
        {
            // Creation hooks run only for objectives with no saved state, so a reload does not
            // repeat them.
            if (HasBeenLoaded)
            {
                return;
            }
            ObjectiveCreation[] objectiveCreations = GetComponents<ObjectiveCreation>();
            for (int i = 0; i < objectiveCreations.Length; i++)
            {
                objectiveCreations[i].OnCreate(this);
            }
        }
        
        public override void OnComplete()
        {
            base.OnComplete();
            // Progress is pushed once more so the completed state reaches the manager and
            // listeners before the completion components run.
            OnProgressChanged();
            ObjectiveCompletion[] objectiveCompletions = GetCompletions;
            for (int i = 0; i < objectiveCompletions.Length; i++)
            {
                objectiveCompletions[i].OnComplete();
            }
        }
        
        public override bool CanCreateEvent()
        {
            // Creation is allowed only if every ICanCreateGameEvent component agrees; with none
            // attached, it is allowed.
            ICanCreateGameEvent[] canCrateGameEvents = GetComponents<ICanCreateGameEvent>();
            for (int i = 0; i < canCrateGameEvents.Length; i++)
            {
                if (!canCrateGameEvents[i].CanCreate())
                {
                    return false;
                }
            }
            return true;
        }
    }
}
