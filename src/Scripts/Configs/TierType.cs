namespace TerraScape.Configs
{
    public enum TierType
    {
        /// <summary>
        /// None is 0, the value an unset field of this type holds.
        /// </summary>
        None,
        One,
        Gold,
        GoldFlask,
        OuterLimit
    }
}
