/*
 * Shows the keep-upgrade notification by setting the keep deck's tooltip and the configured
 * upgrade text. It also records a has-been-upgraded entry in the game menu's notification list,
 * with the level reached and the keep's name.
 */
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class UpgradeKeepNotification : Notification
    {
        [Header("UPGRADE KEEP NOTIFICATION")]
        [SerializeField] private TMPLocalization upgradeText;
        [SerializeField] private RectTransform infoLayoutContainer;
        [SerializeField] private TooltipTrigger keepTooltipTrigger;
        [SerializeField] private string keepUpgradeLocaId = "";
        [SerializeField] private string notificationLocaId = "";

        public string KeepUpgradeLocaID => keepUpgradeLocaId;
        public int KeepUpgradeNotificationLevel { get; set; }
        public string NotificationLocaId => notificationLocaId;

        [Header("Has Been Upgraded Notification")]
        [SerializeField] private string hasBeenUpgradeLocaID = "";


        /// <summary>
        /// Shows the notification with no hide callback.
        /// </summary>
        public void TriggerUpgradeKeepNotifications(KeepUpgradeStep keepUpgradeStep)
        {
            ShowUpgradeKeepNotification(keepUpgradeStep, null);
        }

        public void ShowUpgradeKeepNotification(UpgradeKeepNotificationData data, System.Action onHideCallback = null)
        {
            ShowUpgradeKeepNotification(data.keepUpgradeStep, onHideCallback);
        }

        /// <summary>
        /// The text comes only from keepUpgradeLocaId, and the tooltip comes from the keep deck's
        /// tooltip loca.
        /// </summary>
        public void ShowUpgradeKeepNotification(KeepUpgradeStep keepUpgradeStep, System.Action onHideCallback = null)
        {
            ActivateContent(true, null, true);

            Building building = Configurations._configs.buildings.GetBuildingByType(BuildingType.Keep);
            Deck deck = Configurations._configs.decks.GetDeckByType(DeckType.Keep);

            keepTooltipTrigger.OverrideLocaId(deck.TooltipLoca);
            upgradeText.SetLoca(keepUpgradeLocaId);

            // Rebuilt after the text is set, so the layout reflects the new content before the
            // notification shows.
            Helper.ForceRebuildLayout(infoLayoutContainer);

            ShowNotification(onHideCallback);
        }

        /// <summary>
        /// Adds an entry using hasBeenUpgradeLocaID with two emphasized tags in the keep deck
        /// colour: the level as a plain text value (3 becomes "3") and the keep building's name as
        /// a lore tag.
        /// </summary>
        public void KeepHasBeenUpgradedNotificationEntry(int level)
        {
            Deck deck = Configurations._configs.decks.GetDeckByType(DeckType.Keep);
            Building building = Configurations._configs.buildings.GetBuildingByType(BuildingType.Keep);

            LocaTagStyle[] locaTagStyles = new LocaTagStyle[]
            {
                new LocaTagStyle(level.ToString(), LocaTagType.TextValue, deck.Color, true),
                new LocaTagStyle(building.BuildingLoca, LocaTagType.Lore, deck.Color, true),
            };

            Game.currentGame.gameMenu.AddNotificationEntry(NotificationType.UpgradeKeep, hasBeenUpgradeLocaID, locaTagStyles);
        }


    }
}
