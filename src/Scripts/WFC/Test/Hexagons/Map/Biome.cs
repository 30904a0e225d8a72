namespace TerraScape.WFC.Test.Hexagons.Map
{
    public enum Biome
    {
        Water,
        Sand,
        Grasslands,
        Forest,
        SnowForest,
        Hills,
        Dried
    }
}
