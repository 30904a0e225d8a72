namespace TerraScape.Configs
{
    public enum HexEdgeType
    {
        None,
        Flat,
        Slope,
        Cliff,
        River,
        Road,
        TerraScape
    }
}
