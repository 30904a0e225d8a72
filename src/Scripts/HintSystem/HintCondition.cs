/*
 * Base for components that either trigger a hint (Appears) or complete it (Disappears). Subclasses
 * that set waitCondition before calling Initialize get ConditionCheck polled on every Update tick;
 * the first true result calls OnTrigger and stops the polling. Others call OnTrigger from their
 * own events. A condition can depend on another through requiredCompletedCondition, which blocks
 * CanComplete until that one has triggered.
 */
using TerraScape.GameEvents;
using TerraScape.TickSystem;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public abstract class HintCondition : MonoBehaviour, IGameEventTrigger
    {
        [SerializeField] protected HintTrigger hintTrigger;
        [SerializeField] protected HintCondition requiredCompletedCondition;

        protected bool waitCondition;

        protected GameEvent gameEvent;

        private TickType tickType = TickType.Update;

        public HintTrigger GetHintTrigger { get { return hintTrigger; } }

        public bool IsTriggered { get; protected set; }

        public virtual bool CanTrigger()
        {
            // Disappears conditions never hold back triggering; an Appears condition does until it
            // has fired.
            return hintTrigger != HintTrigger.Appears || IsTriggered;
        }

        public virtual bool CanComplete()
        {
            if (requiredCompletedCondition != null && !requiredCompletedCondition.IsTriggered)
            {
                return false;
            }

            // A completing condition passes only while its event is active, so it cannot complete
            // a hint that is not active.
            if (hintTrigger == HintTrigger.Disappears && gameEvent.IsActive)
            {
                return true;
            }

            if (hintTrigger == HintTrigger.Appears)
            {
                return true;
            }

            return false;
        }

        public virtual void OnTrigger()
        {
            // Set before calling the event, so checks made during that call, including dependents'
            // CanComplete, already see it as triggered.
            IsTriggered = true;

            if (hintTrigger == HintTrigger.Appears)
            {
                gameEvent.TryTrigger();
            }
            else
            {
                gameEvent.TryComplete();
            }
        }

        public virtual void Initialize(GameEvent gameEvent)
        {
            this.gameEvent = gameEvent;

            if (waitCondition)
            {
                TimeTickSystem.Instance.Add(tickType, WaitForCondition);
            }
        }

        public virtual bool ConditionCheck()
        {
            return false;
        }

        /// <summary>
        /// Unregisters after firing, so polling calls OnTrigger at most once.
        /// </summary>
        protected void WaitForCondition()
        {
            if (ConditionCheck())
            {
                OnTrigger();
                TimeTickSystem.Instance.Remove(tickType, WaitForCondition);
            }
        }

        private void OnDestroy()
        {
            // Guarded because the tick system may already be gone when objects are torn down.
            if (TimeTickSystem.Instance)
            {
                TimeTickSystem.Instance.Remove(tickType, WaitForCondition);
            }
        }
    }
}
