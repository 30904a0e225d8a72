/*
 * Categories of notification with explicit values, where NONE sits at 999, apart from the real
 * kinds.
 */
namespace TerraScape.Gameplay
{
    public enum NotificationType
    {
        UnlockDeck = 0,
        UpgradeKeep = 1,
        UnlockBuilding = 2,
        General = 3,
        Achievement = 4,
        NONE = 999,
    }
} // namespace TerraScape.Gameplay
