namespace TerraScape.Configs
{
    public enum MergedBuildingType
    {
        None,
        Village,
        Sawmill,
        Fortress
    }
}
