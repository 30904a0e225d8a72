/*
 * Marks itself triggered up front and turns on the sibling TooltipHint's button state. It
 * registers no polling and never calls OnTrigger itself.
 */
using TerraScape.GameEvents;
using UnityEngine;

namespace TerraScape.HintSystem
{
    [RequireComponent(typeof(TooltipHint))]
    public class TooltipContinueHintCondition : HintCondition
    {
        public override void Initialize(GameEvent gameEvent)
        {
            IsTriggered = true;

            base.Initialize(gameEvent);

            GetComponent<TooltipHint>().ButtonState = true;
        }

        private void OnValidate()
        {
            // Editor validation forces the Disappears kind, so CanComplete requires the hint to be
            // active.
            hintTrigger = HintTrigger.Disappears;
        }
    }
}
