namespace TerraScape.Configs
{
    public enum MapMarkerType
    {
        None,
        Ping,
        Delete,
        QuestionMark1,
        QuestionMark2,
        QuestionMark3,
        Exclamation1,
        Exclamation2
    }
}
