namespace TerraScape.Configs
{
    public enum GlobalStatType
    {
        ChallengeCount,
        TerraCount,
        UpgradedKeep,
        PlayedSpecialCard,
        TotalGoldScapeModeRanking,
        TotalGoldChallengeMapRanking
    }
}
