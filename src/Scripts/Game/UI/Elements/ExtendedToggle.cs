/*
 * Toggle that, besides its normal Selectable transition, passes each visual state change to an
 * IUiTransitions component on the same GameObject, translated into SelectionStateExtension.
 */
using TerraScape.UI;
using UnityEngine.UI;


namespace TerraScape.UI
{
    public class ExtendedToggle : Toggle
    {
        /// <summary>
        /// Set once in Awake; an IUiTransitions added after Awake is never used.
        /// </summary>
        private bool doAdditionalTransitions;
        private IUiTransitions uiTransitions;

        protected override void Awake()
        {
            base.Awake();
            this.uiTransitions = GetComponent<IUiTransitions>();
            if (uiTransitions != null)
            {
                doAdditionalTransitions = true;
            }
        }

        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            // The built-in color, sprite or animation transition still runs first; the extra
            // transition is layered on top.
            base.DoStateTransition(state, instant);
            if (doAdditionalTransitions && this.uiTransitions != null)
            {
                // Any state not matched below is reported as Normal.
                SelectionStateExtension selectionStateExtended = SelectionStateExtension.Normal;

                switch (state)
                {
                    case SelectionState.Selected:
                        selectionStateExtended = SelectionStateExtension.Selected;
                        break;
                    case SelectionState.Normal:
                        selectionStateExtended = SelectionStateExtension.Normal;
                        break;
                    case SelectionState.Pressed:
                        selectionStateExtended = SelectionStateExtension.Pressed;
                        break;
                    case SelectionState.Highlighted:
                        selectionStateExtended = SelectionStateExtension.Highlighted;
                        break;
                    case SelectionState.Disabled:
                        selectionStateExtended = SelectionStateExtension.Disabled;
                        break;
                    default:
                        break;
                }

                // instant is passed through unchanged from the base call.
                uiTransitions.DoAdditionalTransition(this, selectionStateExtended, instant);
            }
        }
    }
}
