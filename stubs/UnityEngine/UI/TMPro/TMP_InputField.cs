// Stand-in for TMPro's TMP_InputField (TextMeshPro): an input field whose label is a TMP_Text.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : InputFieldBase<TMP_Text>
    {
        private protected override void ShowText(TMP_Text label, string value)
        {
            label.text = value;
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            EndEdit();
        }
    }
}
