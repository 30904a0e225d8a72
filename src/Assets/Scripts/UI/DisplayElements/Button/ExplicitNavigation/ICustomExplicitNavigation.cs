/*
 * Supplies candidate selectables in each of the four directions, so a UI element can define its
 * own explicit navigation targets.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public interface ICustomExplicitNavigation
    {
        UnityEngine.UI.Selectable[] GetSelectablesOnRight();
        UnityEngine.UI.Selectable[] GetSelectablesOnLeft();
        UnityEngine.UI.Selectable[] GetSelectablesOnUp();
        UnityEngine.UI.Selectable[] GetSelectablesOnDown();
    }
} // namespace TerraScape.UI
