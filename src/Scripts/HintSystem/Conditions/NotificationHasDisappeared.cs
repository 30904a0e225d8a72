/*
 * Fires when a notification of the chosen type has been seen active and is afterwards no longer
 * active, checked every tick. The first sighting is latched in a field, so appearing and
 * disappearing can happen on different ticks.
 */
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public class NotificationHasDisappeared : HintCondition
    {
        /// <summary>
        /// Cast to int for the menu query, so the order matters: Any is 0, DeckBuilding 1 and Keep
        /// 2, and reordering changes which notification is asked about.
        /// </summary>
        public enum NotificationType
        {
            Any,
            DeckBuilding,
            Keep
        }

        [SerializeField] private NotificationType notificationType;

        /// <summary>
        /// Latch that is set once and never cleared by this class.
        /// </summary>
        private bool notificationIsActive;

        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;

            base.Initialize(gameEvent);
        }

        public override bool ConditionCheck()
        {
            if (Game.currentGame != null && NotificationWasShownAndDisappeared() && CanComplete())
            {
                return true;
            }

            return false;
        }

        private bool NotificationWasShownAndDisappeared()
        {
            // Both checks run on the same tick, so a notification that is first seen active can
            // only count as gone on a later tick.
            if (!notificationIsActive && Game.currentGame.gameMenu.IsNotificationActive((int)notificationType))
            {
                notificationIsActive = true;
            }

            if (notificationIsActive && !Game.currentGame.gameMenu.IsNotificationActive((int)notificationType))
            {
                return true;
            }

            return false;
        }
    }
}
