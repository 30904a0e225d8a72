using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public interface ICustomExplicitNavigation
    {
        Selectable[] GetSelectablesOnRight();
        Selectable[] GetSelectablesOnLeft();
        Selectable[] GetSelectablesOnUp();
        Selectable[] GetSelectablesOnDown();
    }
} // namespace TerraScape.UI
