/*
 * Lifecycle hooks for a UI panel state: enter, per-frame update and exit.
 */
namespace TerraScape.UI
{
    public interface IUiPanelState
    {
        void OnStateEnter();
        void OnStateUpdate();
        void OnstateExit();
    }
} // namespace TerraScape.UI
