using TMPro;

namespace TerraScape.UI
{
    /// <summary>
    /// The dropdown that the game's UI derives its dropdowns from (selection-state transitions, localized options).
    /// </summary>
    public class SelectableDropdown : TMP_Dropdown
    {
    }
}
