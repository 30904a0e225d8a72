namespace TerraScape.GameEvents
{
    public enum GameEventState
    {
        NotInitialized,
        Idle,
        Started,
        Completed,
        CompletedHidden,
        Failed,
        FailAndLose,
        Exclude,
    }
}
