namespace TerraScape.Configs
{
    public enum BuildingVariant
    {
        Base,
        KeepLevel2,
        KeepLevel3
    }
}
