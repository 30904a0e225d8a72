namespace TerraScape.Configs
{
    public enum LegendaryBuildingType
    {
        None,
        Royal
    }
}
