namespace TerraScape.Configs
{
    public enum LocaStyleType
    {
        Bold,
        ITALIC,
        COLON,
        Color,
        UNDERLINE,
        STRIKETHROUGH,
        UPPERCASE,
        LOWERCASE,
        Emphasized,
        Highlighted,
        Red
    }
}
