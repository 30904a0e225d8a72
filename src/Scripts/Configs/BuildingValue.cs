namespace TerraScape.Configs
{
    public enum BuildingValue
    {
        Bronze,
        Silver,
        Gold,
        Diamond
    }
}
