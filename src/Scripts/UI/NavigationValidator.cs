namespace TerraScape.UI
{
    /// <summary>
    /// Rules by which NavigationCreator leaves selectables out of a generated navigation.
    /// </summary>
    public enum NavigationValidator
    {
        /// <summary>Only selectables that are active and interactable.</summary>
        Default,
        /// <summary>Leave out selectables whose navigation is set to None.</summary>
        IgnoreNoneNavigation,
    }
}
