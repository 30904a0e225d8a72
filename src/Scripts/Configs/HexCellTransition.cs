namespace TerraScape.Configs
{
    public enum HexCellTransition
    {
        None,
        RiverBank,
        SmallWaterfall,
        BigWaterfall,
        Mountain_Direct_Line,
        Destroy
    }
}
