namespace TerraScape.Configs
{
    public enum DeckType
    {
        None,
        Keep,
        Forest,
        SmallDecks,
        Medieval
    }
}
