/*
 * A hook for extra visual transitions when a selectable enters a selection state, with an option
 * to apply them instantly.
 */
using UnityEngine.UI;

namespace TerraScape.UI
{
    public interface IUiTransitions
    {
        void DoAdditionalTransition(
            UnityEngine.UI.Selectable selectable,
            SelectionStateExtension state,
            bool instant
        );
    }
} // namespace TerraScape.UI
