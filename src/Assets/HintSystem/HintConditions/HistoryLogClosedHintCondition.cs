/*
 * Completes when the notification history panel reports itself closed. The panel reference is
 * cached once, at Initialize.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.UI;

namespace TerraScape.HintSystem
{
    public class HistoryLogClosedHintCondition : HintCondition
    {
        #region Fields

        private NotificationHistoryPanel notificationHistoryPanel;

        #endregion

        public override void Initialize(GameEvent gameEvent)
        {
            // Fetched before base.Initialize. A current game with its game menu must already exist
            // when Initialize runs.
            notificationHistoryPanel = Game.currentGame.gameMenu.GetNotificationHistoryPanel();
            waitCondition = true;
            base.Initialize(gameEvent);
        }
        public override bool ConditionCheck()
        {
            // CanComplete() is checked before the cached panel is read.
            if(!CanComplete())
                return false;

            if(notificationHistoryPanel.IsClosed)
                return true;
         
            return false;
        }

    }
}
