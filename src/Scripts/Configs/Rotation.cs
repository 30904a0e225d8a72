namespace TerraScape.Configs
{
    public enum Rotation
    {
        Degree0,
        Degree30,
        Degree60,
        Degree90,
        Degree120,
        Degree150,
        Degree180,
        Degree210,
        Degree240,
        Degree270,
        Degree300,
        Degree330
    }
}
