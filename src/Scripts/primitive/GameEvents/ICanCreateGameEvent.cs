namespace TerraScape.GameEvents
{
    /// <summary>
    /// A component on a game event's prefab that decides whether the event may be created at all.
    /// </summary>
    public interface ICanCreateGameEvent
    {
        bool CanCreate();
    }
}
