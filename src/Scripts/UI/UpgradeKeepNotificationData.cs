/*
 * Carries the keep upgrade step for a keep-upgrade notification and builds one loca tag style
 * naming the keep building in the keep deck colour.
 */
using UnityEngine;
using TerraScape.Configs;
using TerraScape.Loca;

namespace TerraScape.UI
{
    public class UpgradeKeepNotificationData : NotificationData
    {
        public KeepUpgradeStep keepUpgradeStep;

        public UpgradeKeepNotificationData(KeepUpgradeStep keepUpgradeStep)
        {
            this.keepUpgradeStep = keepUpgradeStep;
        }

        /// <summary>
        /// Looks up the keep building and the keep deck in the configurations on every call to
        /// build the single component tag.
        /// </summary>
        public LocaTagStyle[] GetLocaTags()
        {
            string buildingLocaId = Configurations._configs.buildings.GetBuildingByType(BuildingType.Keep).BuildingLoca;
            Deck deck = Configurations._configs.decks.GetDeckByType(DeckType.Keep);

            LocaTagStyle[] locaTags = new LocaTagStyle[]
            {
                new LocaTagStyle(buildingLocaId, LocaTagType.ComponentLocaTag, deck.Color, true)
            };

            return locaTags;
        }
    }
}
