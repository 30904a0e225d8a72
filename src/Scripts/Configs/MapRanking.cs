namespace TerraScape.Configs
{
    public enum MapRanking
    {
        None,
        Bronze,
        Silver,
        Gold,
        Diamond
    }
}
