namespace TerraScape.Configs
{
    public enum MultiplayerTargetScoreType
    {
        Low,
        Medium,
        High
    }
}
