/*
 * Optimization group types, where BorderCliff and Transitions are fixed at 3 and 4, and the
 * display states a group can be set to.
 */
namespace TerraScape.Optimizations
{
    public enum OptimizationGroupType
    {
        None,
        Props,
        BorderCliff = 3,
        Transitions = 4,
    }

    public enum GroupDisplayState
    {
        None,
        Original,
        Combined,
        Off,
    }
} // namespace TerraScape.Optimizations
