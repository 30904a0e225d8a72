/*
 * Polls every tick for log entries the local player gains after polling is allowed. The entry
 * count on the first check that passes CanComplete becomes a baseline. With NONE, any later growth
 * fires the hint; otherwise only a new entry of the chosen type does.
 */
using System.Collections.Generic;
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public class OnAddNewLogEntryHintCondition : HintCondition
    {
        [SerializeField, Tooltip("None means any new notification.")] private NotificationType notificationType = NotificationType.NONE;

        /// <summary>
        /// Baseline entry count, taken once; entries at index count and above are treated as new.
        /// </summary>
        int count;
        bool setCount;

        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;

            base.Initialize(gameEvent);
        }

        public override bool ConditionCheck()
        {
            // Checked before the baseline is taken, so entries added while completion is blocked
            // end up inside the baseline and never count.
            if (!CanComplete())
            {
                return false;
            }

            if (!setCount)
            {
                setCount = true;
                count = Game.currentGame.localPlayer.GetNotificationEntryData().Count;
            }

            if (notificationType == NotificationType.NONE && Game.currentGame.localPlayer.GetNotificationEntryData().Count > count)
            {
                return true;
            }

            return HasNewSpecificEntry();
        }

        private bool HasNewSpecificEntry()
        {
            if (notificationType == NotificationType.NONE)
            {
                return false;
            }

            List<NotificationEntryData> entries = Game.currentGame.localPlayer.GetNotificationEntryData();

            // Only entries past the baseline are scanned: with a baseline of 3 and 5 entries,
            // indices 3 and 4 are checked.
            for (int i = count; i < entries.Count; i++)
            {
                if (entries[i].notificationType == notificationType)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
