namespace TerraScape.Configs
{
    public enum MapMarkerColorType
    {
        Board,
        Yellow,
        Red,
        Blue,
        Purple,
        Green
    }
}
