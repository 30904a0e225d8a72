using UnityEngine.UI;

namespace TerraScape.UI
{

    /// <summary>
    /// This class extends the default unity Dropdown component by supporting additional transitions via event for each selection state.
    /// Also supports custom explicit navigation via the settings.
    /// </summary>
    public class ExtendedDropdown : SelectableDropdown
    {
        private bool doAdditionalTransitions = false;
        private IUiTransitions uiTransitions = null;
        
        protected override void Awake()
        {
            base.Awake();

            uiTransitions = GetComponent<IUiTransitions>();
            
            // No transitions interface found, do default selectable stuff only
            if (uiTransitions != null)
            {
                doAdditionalTransitions = true;
            }
        }

        /// <summary>
        /// Called when state transition is executed
        /// </summary>
        /// <param name="state"></param>
        /// <param name="instant"></param>
        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            base.DoStateTransition(state, instant);

            if (doAdditionalTransitions)
            {
                SelectionStateExtension currentSelectionState = state switch
                {
                    SelectionState.Normal => SelectionStateExtension.Normal,
                    SelectionState.Highlighted => SelectionStateExtension.Highlighted,
                    SelectionState.Pressed => SelectionStateExtension.Pressed,
                    SelectionState.Selected => SelectionStateExtension.Selected,
                    SelectionState.Disabled => SelectionStateExtension.Disabled,
                    _ => SelectionStateExtension.Normal
                };

                uiTransitions.DoAdditionalTransition(this, currentSelectionState, instant);
            }
        }
    }

}
