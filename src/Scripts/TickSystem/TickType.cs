namespace TerraScape.TickSystem
{
    public enum TickType
    {
        Update,
        ApplicationUpdate,
        RayTracingUpdate,
        Type1,
        under_one_sec,
        Seconds,
    }
}
