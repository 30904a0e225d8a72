// Stand-in for UnityEngine.UI's InputField (Unity UI): an input field whose label is a legacy Text.
namespace UnityEngine.UI
{
    public class InputField : InputFieldBase<Text>
    {
        private protected override void ShowText(Text label, string value)
        {
            label.text = value;
        }

        public void DeactivateInputField()
        {
            EndEdit();
        }
    }
}
