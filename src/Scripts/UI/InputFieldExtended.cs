namespace TMPro
{
    /// <summary>
    /// The text input field of the game's UI.
    /// </summary>
    public class InputFieldExtended : TMP_InputField
    {
    }
}
