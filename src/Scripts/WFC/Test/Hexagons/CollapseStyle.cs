namespace TerraScape.WFC.Test.Hexagons
{
    public enum CollapseStyle
    {
        ByNeighborCount
    }
}
