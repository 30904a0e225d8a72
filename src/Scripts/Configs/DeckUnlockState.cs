namespace TerraScape.Configs
{
    public enum DeckUnlockState
    {
        NotAvailable,
        Locked,
        TemporarilyLocked,
        Unlockable,
        Unlocked,
        SelectedAndConfirmed
    }
}
