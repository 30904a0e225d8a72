// Stand-in for UnityEngine.UI's Dropdown (Unity UI): a dropdown whose caption is a legacy Text.
namespace UnityEngine.UI
{
    public class Dropdown : DropdownBase<Text>
    {
        private protected override Text AddItemText(GameObject label)
        {
            return label.AddComponent<Text>();
        }

        private protected override void ShowText(Text label, string value)
        {
            label.text = value;
        }
    }
}
