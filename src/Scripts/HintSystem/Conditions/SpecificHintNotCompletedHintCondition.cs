/*
 * Decides at initialization whether its own hint should run, based on another hint named by
 * hintID. If saved hint data records that hint, its own hint is destroyed once the manager has
 * initialized all hints. Otherwise, if the other hint is missing or not yet completed, this fires
 * once its own event finishes initializing.
 */
using TerraScape.GameEvents;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public class SpecificHintNotCompletedHintCondition : HintCondition
    {
        [SerializeField] private string hintID = string.Empty;

        private GameEvent hint;

        public override void Initialize(GameEvent gameEvent)
        {
            base.Initialize(gameEvent);

            hint = GlobalHintManager.GetHintByID(hintID);

            if (GlobalHintManager.HasHintBeenCompletedById(hintID))
            {
                // Deferred to the manager's onAfterInitialization, raised after every hint's
                // Initialize has run, so the hint list is not changed while it is being iterated.
                GlobalHintManager.Instance.onAfterInitialization += DestroyHint;
            }
            else if(hint == null || (hint != null && !hint.IsCompleted))
            {
                this.gameEvent.onInitializationComplete += OnTrigger;
            }
        }

        private void DestroyHint()
        {
            GlobalHintManager.Instance.onAfterInitialization -= DestroyHint;
            GlobalHintManager.DestroyHint(gameEvent);
        }

        private void OnDestroy()
        {
            // Unsubscribes in case this object is destroyed before the manager's callback ran.
            GlobalHintManager.Instance.onAfterInitialization -= DestroyHint;
        }
    }
}
