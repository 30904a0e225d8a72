namespace TerraScape.Audio
{
    public enum AudioChannel
    {
        SFX,
        UI,
        Ambient,
        MissionReward,
    }
}
