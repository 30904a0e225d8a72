namespace TerraScape.Configs
{
    public enum MapSize
    {
        Small,
        MEDIUM,
        BIG
    }
}
