namespace TerraScape.Configs
{
    public enum ExtraCardCategory
    {
        None,
        Special,
        Building,
        Legendary
    }
}
