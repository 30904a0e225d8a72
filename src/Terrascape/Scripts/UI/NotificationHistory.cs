/*
 * Shows queued popup notifications for deck unlocks, building unlocks, keep upgrades and completed
 * quests one at a time, and passes entries on to a notification history panel. Each Queue method
 * builds a data object, ignores it if an equal one is already queued, and appends it. Adding to an
 * empty queue starts the display. TriggerNextNotification shows the head of the queue and hides
 * the history and log panels if configured to. Each popup's completion callback restores those
 * panels, removes the head and shows the next item. While either pause flag is set, display is put
 * off by an async polling loop.
 */
using TerraScape.Loca;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Objectives;
using TerraScape.Settings;
using TerraScape.Utilities;

using System.Collections.Generic;
using System.Threading.Tasks;

using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.UI
{
    /// <summary>
    /// Holds the FIFO queue of pending popups and the inspector references to the popup components
    /// that display them.
    /// </summary>
    public class NotificationHistory : MonoBehaviour
    {
        #region Inspector Variables

        [SerializeField]
        private NotificationHistoryPanel notificationHistoryPanel;
        [SerializeField]
        private LogPanel multiplayerLogPanel;
        /// <summary>
        /// FormerlySerializedAs keeps values saved under the older field name. When true, the
        /// history panel is closed and its interaction disabled while a popup is up, then reopened
        /// at its last position when the popup finishes.
        /// </summary>
        [SerializeField] [FormerlySerializedAs("hidePanelOnNewNotification")]
        private bool hideNotificationHistoryPanelOnNewNotification = true;
        /// <summary>
        /// When true, the log panel singleton is hidden during a popup, but only if it exists, is
        /// initialized and is active at that moment.
        /// </summary>
        [SerializeField]
        private bool hideLogPanelOnNewNotification = true;
        [SerializeField]
        private NotificationFilterCloser notificationFiltersCloser;
        /// <summary>
        /// Delay passed to TaskHelper.DelayTask between pause checks in WaitTilActive.
        /// </summary>
        [SerializeField]
        private float waitTimeWhenPaused = 0.5f;

        [SerializeField] [FormerlySerializedAs("unlockDeckNotification")]
        private UnlockDeckAndBuildingNotification unlockDeckAndBuildigNotification;
        [SerializeField]
        private UpgradeKeepNotification upgradeKeepNotification;
        [SerializeField]
        private QuestCompletedNotification questCompletedNotification;

        #endregion

        #region Properties

        public NotificationHistoryPanel GetNotificationHistoryPanel => notificationHistoryPanel;
        public LogPanel GetMultiplayerLogPanel => multiplayerLogPanel;

        /// <summary>
        /// Checked together with CurrentSettings.isPaused. If either one is true, showing the next
        /// popup is put off.
        /// </summary>
        public bool IsPaused { get; set; }

        #endregion 

        #region Methods

        /// <summary>
        /// Does nothing when no history panel is assigned. The same holds for the other forwarding
        /// methods below.
        /// </summary>
        public void AddNotificationEntry(NotificationType notificationType, string locaID, LocaTag[] locaParams)
        {
            if(notificationHistoryPanel != null)
                notificationHistoryPanel.AddNotificationEntry(notificationType, locaID, locaParams);
        }
        public void AddNotificationEntry(NotificationEntryData notificationEntryData)
        {
            if(notificationHistoryPanel != null)
                notificationHistoryPanel.AddNotificationEntry(notificationEntryData);
        }

        public void HideNotificationFilters()
        {
            if(notificationFiltersCloser != null)
                notificationFiltersCloser.Hide();
        }

        public void ToggleNotificationPanel()
        {
            if(notificationHistoryPanel != null)
                notificationHistoryPanel.TogglePanel();
        }
        /// <summary>
        /// ContainsNotification also covers index 0, the popup currently showing, so a repeat of
        /// the active notification is dropped too.
        /// </summary>
        public void QueueDeckUnlockNotification(DeckType newlyUnlockedDeck)
        {
            UnlockDeckNotificationData newDeckNotificationData = new UnlockDeckNotificationData(newlyUnlockedDeck);

            if(notificationQueue.ContainsNotification(newDeckNotificationData))
                return;

            QueueNotification(newDeckNotificationData);
        }
        public void QueueBuildingUnlockNotification(DeckType deckType, int deckLevel, List<BuildingType> newlyUnlockedBuildings)
        {
            UnlockBuildingNotificationData newBuildingNotificationData = new UnlockBuildingNotificationData(deckType, deckLevel, newlyUnlockedBuildings);

            if(notificationQueue.ContainsNotification(newBuildingNotificationData))
                return;

            QueueNotification(newBuildingNotificationData);
        }
        public void QueueKeepUpgradeNotification(KeepUpgradeStep keepUpgradeStep)
        {
            UpgradeKeepNotificationData newKeepUpgradeNotificationData = new UpgradeKeepNotificationData(keepUpgradeStep);

            if(notificationQueue.ContainsNotification(newKeepUpgradeNotificationData))
                return;

            // The level is written to the popup component when the notification is queued, not
            // when it is shown. With two keep upgrades queued, the component holds the second
            // level while the first is displayed.
            upgradeKeepNotification.KeepUpgradeNotificationLevel = keepUpgradeStep.playerLevel;
            QueueNotification(newKeepUpgradeNotificationData);
        }
        public void QueueQuestCompletedNotification(QuestObjective questObjective)
        {
            QuestCompletedNotificationData newQuestCompletedNotification = new QuestCompletedNotificationData(questObjective);

            if(notificationQueue.ContainsNotification(newQuestCompletedNotification))
                return;
            
            QueueNotification(newQuestCompletedNotification);
        }
        /// <summary>
        /// Count becoming 1 means the queue was empty, so nothing is on screen and display must
        /// start here. For example, adding A gives count 1 and A shows. Adding B then gives count
        /// 2, so B waits until A's completion calls OnNotificationIsDone.
        /// </summary>
        private void QueueNotification(NotificationData notificationData)
        {
            notificationQueue.Add(notificationData);

            if(notificationQueue.Count == 1)
                TriggerNextNotification();
        }
        /// <summary>
        /// Shows the head item without removing it. Removal happens only in OnNotificationIsDone,
        /// so the head stays "current" for the whole popup, including any pause wait.
        /// </summary>
        private void TriggerNextNotification()
        {
            if(notificationQueue.Count > 0)
            {
                if(CurrentSettings.isPaused || IsPaused)
                {
                    // The task is discarded on purpose. WaitTilActive calls
                    // TriggerNextNotification itself once both pause flags clear, and the head
                    // stays queued meanwhile.
                    _ = WaitTilActive().WaitOrCancel().LogExceptions();
                    return;
                }

                // Panels are hidden only after the pause check, so a deferred notification leaves
                // them untouched until it actually shows.
                if(hideNotificationHistoryPanelOnNewNotification && notificationHistoryPanel != null)
                {
                    notificationHistoryPanel.ClosePanel(true);
                    notificationHistoryPanel.DisablePanelInteraction();
                }
                
                if(hideLogPanelOnNewNotification && LogPanel.instance != null && LogPanel.instance.isInitialized && LogPanel.instance.isActive)
                    LogPanel.instance.HideDuringNotification(true);

                NotificationData notificationData = notificationQueue[0];

                // Dispatches on the runtime type of the head item. Each branch returns, because
                // the popup's callback continues the chain.
                if(notificationData is UnlockDeckNotificationData unlockDeckNotification)
                {
                    TriggerUnlockDeckNotification(notificationData);
                    return;
                }
                
                if(notificationData is UnlockBuildingNotificationData unlockBuildigNotification)
                {
                    TriggerUnlockBuildingNotification(notificationData);
                    return;
                }
                
                if(notificationData is UpgradeKeepNotificationData upgradeKeepNotification)
                {
                    TriggerUnlockUpgradeKeepNotification(notificationData);
                    return;
                }
                
                if(notificationData is QuestCompletedNotificationData questCompletedNotification)
                {
                    QuestCompleted(notificationData);
                    return;
                }
            }
        }

        /// <summary>
        /// Called once from each popup's completion callback. It drops the item just shown and
        /// immediately tries the next, which may hit the pause check again.
        /// </summary>
        private void OnNotificationIsDone()
        {
            notificationQueue.RemoveAt(0);
            TriggerNextNotification();
        }

        /// <summary>
        /// Quest completions add no history entry. The callback only restores the panels and
        /// advances the queue.
        /// </summary>
        private void QuestCompleted(NotificationData notificationData)
        {
            QuestCompletedNotificationData questCompletedNotificationData = (QuestCompletedNotificationData)notificationData;

            questCompletedNotification.Show(questCompletedNotificationData, 
            () => 
            {
                if(hideNotificationHistoryPanelOnNewNotification && notificationHistoryPanel != null)
                    notificationHistoryPanel.OpenPanelAtLastPosition();
                
                if(hideLogPanelOnNewNotification && LogPanel.instance != null && LogPanel.instance.isInitialized && LogPanel.instance.isActive)
                    LogPanel.instance.HideDuringNotification(false);

                OnNotificationIsDone();
            });
        }

        private void TriggerUnlockDeckNotification(NotificationData notificationData)
        {
            UnlockDeckNotificationData unlockDeckNotification = (UnlockDeckNotificationData)notificationData;
            
            DeckType deckType = unlockDeckNotification.newlyUnlockedDeck;
            Deck deckConfig = Configurations._configs.decks.GetDeckByType(deckType);

            unlockDeckAndBuildigNotification.ShowDeckUnlockNotification(unlockDeckNotification,
            () => 
            {
                if(hideNotificationHistoryPanelOnNewNotification && notificationHistoryPanel != null)
                    notificationHistoryPanel.OpenPanelAtLastPosition();
                
                if(hideLogPanelOnNewNotification && LogPanel.instance != null && LogPanel.instance.isInitialized && LogPanel.instance.isActive)
                    LogPanel.instance.HideDuringNotification(false);

                // The deck history entry is recorded only after the player dismisses the popup.
                AddNotificationEntry(NotificationType.UnlockDeck, unlockDeckAndBuildigNotification.DeckNotificationLocaId, unlockDeckNotification.GetLocaTags());
                OnNotificationIsDone();
            });
        }
        private void TriggerUnlockBuildingNotification(NotificationData notificationData)
        {
            UnlockBuildingNotificationData unlockBuildingNotification = (UnlockBuildingNotificationData) notificationData;
            
            Deck deckConfig = Configurations._configs.decks.GetDeckByType(unlockBuildingNotification.deckType);

            unlockDeckAndBuildigNotification.ShowBuildingUnlockNotification((UnlockBuildingNotificationData)notificationData,
            () => 
            {
                if(hideNotificationHistoryPanelOnNewNotification && notificationHistoryPanel != null)
                    notificationHistoryPanel.OpenPanelAtLastPosition();
                
                if(hideLogPanelOnNewNotification && LogPanel.instance != null && LogPanel.instance.isInitialized && LogPanel.instance.isActive)
                    LogPanel.instance.HideDuringNotification(false);

                // Adds one history entry per unlocked building, passing its index to GetLocaTags.
                // Three new buildings give three entries. An empty list adds none but still
                // advances the queue.
                for (int i = 0; i < unlockBuildingNotification.newlyUnlockedBuildings.Count; i++)
                    AddNotificationEntry(NotificationType.UnlockBuilding, unlockDeckAndBuildigNotification.BuildingNotificationLocaId, unlockBuildingNotification.GetLocaTags(i));

                OnNotificationIsDone();
            });
        }
        private void TriggerUnlockUpgradeKeepNotification(NotificationData notificationData)
        {
            UpgradeKeepNotificationData unlockUpgradeKeepNotification = (UpgradeKeepNotificationData) notificationData;
            
            Deck deckConfig = Configurations._configs.decks.GetDeckByType(DeckType.Keep);
            // Unlike the deck and building cases, the keep upgrade history entry is added before
            // the popup is shown, not in its callback.
            AddNotificationEntry(NotificationType.UpgradeKeep, upgradeKeepNotification.NotificationLocaId, unlockUpgradeKeepNotification.GetLocaTags());

            upgradeKeepNotification.ShowUpgradeKeepNotification(unlockUpgradeKeepNotification,
            () => 
            {
                if(hideNotificationHistoryPanelOnNewNotification && notificationHistoryPanel != null)
                    notificationHistoryPanel.OpenPanelAtLastPosition();
                
                if(hideLogPanelOnNewNotification && LogPanel.instance != null && LogPanel.instance.isInitialized && LogPanel.instance.isActive)
                    LogPanel.instance.HideDuringNotification(false);

                OnNotificationIsDone();
            });
        }

        /// <summary>
        /// Polls both pause flags instead of waiting on an event. Once both are clear, it re-enters
        /// TriggerNextNotification, which checks them again before showing anything.
        /// </summary>
        private async Task WaitTilActive()
        {
            while(CurrentSettings.isPaused || IsPaused)
            {
                // Each loop pass waits waitTimeWhenPaused through the same WaitOrCancel wrapper
                // used at the call site.
                await TaskHelper.DelayTask(waitTimeWhenPaused).WaitOrCancel();
            }

            TriggerNextNotification();
        }
        #endregion

        #region Notifications

        /// <summary>
        /// Index 0 is the notification on screen, or the one waiting for the pause to end. A new
        /// entry triggers display only when the list was empty before it was added.
        /// </summary>
        private List<NotificationData> notificationQueue = new List<NotificationData>();

        #endregion
    }
}
