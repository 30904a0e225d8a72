/*
 * Specializes a game event so that triggering and completion run through the global hint manager.
 * Initialize adds two handlers: when the event may trigger, it is queued. On completion, the
 * handler removes itself, records tutorial hints in saved hint data and lets the manager trigger
 * the next queued hint. Creation is refused for hints already recorded as completed, or when any
 * ICanCreateGameEvent component on the object declines.
 */
using TerraScape.GameEvents;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public class Hint : GameEvent
    {
        [Header("Hint")]
        [SerializeField] protected HintType hintType = HintType.Tutorial;

        [SerializeField] protected HintDirection hintDirection;

        [SerializeField] protected bool hideGameMenuWhileActive;

        public HintType GetHintType { get { return hintType; } }
        public HintDirection GetHintDirection { get { return hintDirection; } }

        public bool HideGameMenuWhileActive { get { return hideGameMenuWhileActive; } }

        public override void Initialize()
        {
            base.Initialize();
            onCanTrigger += OnCanTrigger;
            onComplete += OnCompleteHint;
        }

        public void OnCanTrigger(GameEvent gameEvent)
        {
            GlobalHintManager.AddToHintQueueAndTryTrigger(gameEvent);
        }

        protected virtual void OnCompleteHint()
        {
            // Unsubscribed first, so a later completion does not record or dequeue this hint
            // again.
            onComplete -= OnCompleteHint;

            if (hintType == HintType.Tutorial) //hide procedural hits in hintData
            {
                GlobalHintManager.AddHintData(this);
            }

            GlobalHintManager.RemoveHintFromQueueAndTriggerNext(this);
        }

        public override bool CanCreateEvent()
        {
            if (GlobalHintManager.HasHintBeenCompletedById(ID))
            {
                return false;
            }

            // Components on the same object as this Hint; the manager calls this on the prefab,
            // before instantiation.
            ICanCreateGameEvent[] triggers = GetComponents<ICanCreateGameEvent>();

            foreach (ICanCreateGameEvent trigger in triggers)
            {
                if (!trigger.CanCreate())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
