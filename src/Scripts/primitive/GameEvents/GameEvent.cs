using System;
using UnityEngine;

namespace TerraScape.GameEvents
{
    /// <summary>
    /// The base of every objective and hint: an event that is initialized, triggered by its triggers and then completed or failed.
    /// </summary>
    public abstract class GameEvent : MonoBehaviour
    {
        [Header("Game Event")]
        [SerializeField] protected string id = string.Empty;
        [SerializeField] protected GameEventState gameEventState = GameEventState.NotInitialized;

        public Action<GameEvent> onCanTrigger;
        public Action onTrigger;
        public Action onComplete;
        public Action onInitializationComplete;

        protected IGameEventTrigger[] triggers = new IGameEventTrigger[0];

        public string ID => id;

        public GameEventState GameEventState
        {
            get => gameEventState;
            set => gameEventState = value;
        }

        public bool IsActive => gameEventState == GameEventState.Started;
        public bool IsCompleted => gameEventState == GameEventState.Completed || gameEventState == GameEventState.CompletedHidden;
        public bool IsFailed => gameEventState == GameEventState.Failed || gameEventState == GameEventState.FailAndLose;

        public virtual void Initialize()
        {
            gameEventState = GameEventState.Idle;
            triggers = GetComponents<IGameEventTrigger>();
            for (int i = 0; i < triggers.Length; i++)
            {
                triggers[i].Initialize(this);
            }
        }

        public virtual bool CanCreateEvent()
        {
            return true;
        }

        /// <summary>
        /// Announces the event through onCanTrigger when it is idle and all of its triggers allow it.
        /// </summary>
        public virtual bool TryTrigger()
        {
            if (gameEventState != GameEventState.Idle)
            {
                return false;
            }

            for (int i = 0; i < triggers.Length; i++)
            {
                if (!triggers[i].CanTrigger())
                {
                    return false;
                }
            }

            onCanTrigger?.Invoke(this);
            return true;
        }

        public virtual void OnTrigger()
        {
            gameEventState = GameEventState.Started;
            onTrigger?.Invoke();
        }

        /// <summary>
        /// Completes the event when it has not ended yet and all of its triggers allow it.
        /// </summary>
        public virtual bool TryComplete()
        {
            if (IsCompleted || IsFailed)
            {
                return false;
            }

            for (int i = 0; i < triggers.Length; i++)
            {
                if (!triggers[i].CanComplete())
                {
                    return false;
                }
            }

            OnComplete();
            return true;
        }

        public virtual void OnComplete()
        {
            gameEventState = GameEventState.Completed;
            onComplete?.Invoke();
        }
    }
}
