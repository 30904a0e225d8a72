/*
 * How a panel handles the back action and how it picks the element selected first.
 */
using UnityEngine;

namespace TerraScape.UI
{
    public enum BackActionType
    {
        None,
        ButtonEvents,
        SetContentInactive,
        UnityEvent
    }

    public enum PanelSelectionType
    {
        None,
        Manual,
        SearchAndSelectFirst,
        TabBarContent,
        SelectFirstActiveAndInteractable
    }
} // namespace TerraScape.UI
