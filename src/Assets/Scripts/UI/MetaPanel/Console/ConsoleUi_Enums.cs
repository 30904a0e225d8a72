/*
 * Console display modes and the direction for stepping through the command history.
 */
namespace TerraScape.UI
{
    public enum ConsoleView
    {
        inactive,
        singleLine,
        full,
    }

    public enum ConsoleHistoryNavigation
    {
        next,
        prev,
    }
} // namespace TerraScape.UI
