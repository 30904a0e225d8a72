namespace TerraScape.Configs
{
    public enum PointsQuality
    {
        Neutral,
        Bronze,
        Silver,
        Gold,
        Diamond
    }
}
