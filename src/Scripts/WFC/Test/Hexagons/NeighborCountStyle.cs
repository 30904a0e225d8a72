namespace TerraScape.WFC.Test.Hexagons
{
    public enum NeighborCountStyle
    {
        All
    }
}
