/*
 * Abstract base type with no members for notification data.
 */
namespace TerraScape.UI
{
    public abstract class NotificationData
    {
    }
}
