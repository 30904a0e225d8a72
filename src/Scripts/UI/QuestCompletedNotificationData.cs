/*
 * Carries the completed quest objective that QuestCompletedNotification.Show reads its title, icon
 * and rewards from.
 */
using TerraScape.Objectives;
using UnityEngine;

namespace TerraScape.UI
{
    public class QuestCompletedNotificationData : NotificationData
    {
        public QuestObjective questObjective;

        public QuestCompletedNotificationData(QuestObjective questObjective)
        {
            this.questObjective = questObjective;
        }
    }
}
