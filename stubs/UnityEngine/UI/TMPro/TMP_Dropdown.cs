// Stand-in for TMPro's TMP_Dropdown (TextMeshPro): a dropdown whose caption is a TMP_Text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : DropdownBase<TMP_Text>
    {
        private protected override TMP_Text AddItemText(GameObject label)
        {
            return label.AddComponent<TextMeshProUGUI>();
        }

        private protected override void ShowText(TMP_Text label, string value)
        {
            label.text = value;
        }
    }
}
