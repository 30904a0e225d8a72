namespace TerraScape.GameEvents
{
    /// <summary>
    /// A component beside a game event that decides when the event may trigger and when it may complete.
    /// </summary>
    public interface IGameEventTrigger
    {
        void Initialize(GameEvent gameEvent);

        bool CanTrigger();

        bool CanComplete();
    }
}
