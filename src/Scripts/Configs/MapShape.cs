namespace TerraScape.Configs
{
    public enum MapShape
    {
        Squircle,
        Square,
        Rectangle,
        FullLand,
        ACTION
    }
}
