/*
 * Input selection modes, and the five visual states a selectable can be in, matching the states of
 * Unity's Selectable.
 */
namespace TerraScape.UI
{
    public enum SelectionMode
    {
        None,
        Gamepad,
    }

    public enum SelectionStateExtension
    {
        Normal,
        Highlighted,
        Pressed,
        Selected,
        Disabled,
    }
} // namespace TerraScape.UI
