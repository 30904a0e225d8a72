namespace TerraScape.Configs
{
    public enum LandscapeType
    {
        FLAT,
        Temperate,
        Forest,
        Countryside
    }
}
