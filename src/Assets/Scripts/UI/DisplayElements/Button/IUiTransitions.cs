using UnityEngine.UI;

namespace TerraScape.UI
{
    public interface IUiTransitions
    {
        void DoAdditionalTransition(
            Selectable selectable,
            SelectionStateExtension state,
            bool instant
        );
    }
} // namespace TerraScape.UI
