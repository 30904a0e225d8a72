namespace TerraScape.Configs
{
    /// <summary>
    /// Values follow declaration order, HALF being 0, so reordering changes the number each name
    /// converts to.
    /// </summary>
    public enum RotationStep
    {
        HALF,
        THIRD,
        QUARTER
    }
}
