using System.Linq;
using TerraScape.Gameplay;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The game scene's notices: the notifications of a keep upgrade, of unlocked decks and buildings and of a completed quest, the button of the notification history, the tutorial panel.</summary>
    public static partial class GameScene
    {
        /// <summary>
        /// The notifications show for their lifetime and then hide (they are listed in the notification history as they go);
        /// the Notifications button opens and closes the history; the Tutorial button opens the tutorial panel, whose close button closes it.
        /// </summary>
        private static void CreateNotices(Transform menu, GameMenu gameMenu)
        {
            UpgradeKeepNotification keep = HiddenPanel<UpgradeKeepNotification>(menu);
            Set(keep, "hideWithAnimation", false);
            Set(keep, "keepUpgradeLocaId", "ui_upgrade_keep");
            Set(keep, "notificationLocaId", "ui_keep_upgrade");
            Set(gameMenu, "upgradeKeepNotification", keep);

            UnlockDeckAndBuildingNotification unlock = HiddenPanel<UnlockDeckAndBuildingNotification>(menu);
            Set(unlock, "hideWithAnimation", false);
            Set(unlock, "deckNotificationLocaId", "ui_notification_newDeck");
            Set(unlock, "buildingNotificationLocaId", "ui_notification_newBuildingName");
            Set(unlock, "buildingUnlockedLocaId", "ui_notification_newBuildingName");
            int buildings = Configurations().decks.GetAllDecks().Max(d => d.DeckBuildings.Count);
            Set(unlock, "buildingsPreviewContainers", Enumerable.Range(0, buildings).Select(i => (Transform)Ui<RectTransform>(Get<RectTransform>(unlock, "content"), "BuildingPreview" + i)).ToArray());
            Set(gameMenu, "unlockDeckAndBuildigNotification", unlock);
            Set(HiddenPanel<QuestCompletedNotification>(menu), "hideWithAnimation", false);

            MenuButton(menu, "Notifications", gameMenu, nameof(GameMenu.ToggleNotificationPanel));
            NotificationHistoryPanel history = menu.GetComponentInChildren<NotificationHistoryPanel>(true);
            System.Collections.Generic.List<NotificationFilterToggle> filters = new System.Collections.Generic.List<NotificationFilterToggle>();
            foreach (NotificationType type in System.Enum.GetValues(typeof(NotificationType)))
            {
                if (type != NotificationType.NONE)
                {
                    Button button = Ui<Button>(history.transform, "Filter" + type);
                    button.gameObject.AddComponent<Image>();
                    NotificationFilterToggle filter = button.gameObject.AddComponent<NotificationFilterToggle>();
                    Set(filter, "notificationType", type);
                    Set(filter, "button", button);
                    Set(filter, "notificationHistoryPanel", history);
                    filters.Add(filter);
                }
            }
            Set(history, "notificationFilterToggles", filters);

            TutorialPanel tutorial = HiddenPanel<TutorialPanel>(menu);
            Set(gameMenu, "tutorialPanel", tutorial);
            MenuButton(menu, "Tutorial", tutorial, nameof(TutorialPanel.TriggerTutorial));
            MenuButton(Get<RectTransform>(tutorial, "content"), "Close Tutorial", tutorial, nameof(TutorialPanel.TriggerTutorial));
        }
    }
}
