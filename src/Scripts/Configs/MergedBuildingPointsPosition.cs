namespace TerraScape.Configs
{
    public enum MergedBuildingPointsPosition
    {
        Center,
        CenteredOuterCells,
        AveragedRangeCells
    }
}
