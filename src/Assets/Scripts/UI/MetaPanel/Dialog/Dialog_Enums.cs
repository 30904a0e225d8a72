/*
 * Dialog kinds and the options a user can choose, plus a yes or no parse result whose invalid
 * member is the default, and a command handler delegate that takes string arguments and returns a
 * string.
 */
namespace TerraScape.UI
{
    public enum DialogType
    {
        YesNo = 0,
        Ok = 1,
        Input = 2,
    }

    public enum DialogOption
    {
        Positive = 0,
        Negative = 1,
        Ok = 2,
    }
} // namespace TerraScape.UI

namespace TerraScape
{
    public enum YesNoInput
    {
        invalid,
        yes,
        no,
    }

    public delegate string CommandHandler(string[] args);
} // namespace TerraScape
