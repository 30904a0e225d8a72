namespace TerraScape.Configs
{
    public enum SeasonalEventType
    {
        None,
        Christmas
    }
}
