/*
 * Holds the deck, the deck level and the newly unlocked buildings for a building-unlock
 * notification, and builds the loca tag styles that name one of those buildings together with its
 * deck.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.UI
{
    public class UnlockBuildingNotificationData : NotificationData
    {
        public DeckType deckType;
        public int deckLevel;
        public List<BuildingType> newlyUnlockedBuildings;

        public UnlockBuildingNotificationData(DeckType deckType, int deckLevel, List<BuildingType> newlyUnlockedBuildings)
        {
            this.deckType = deckType;
            this.deckLevel = deckLevel;
            this.newlyUnlockedBuildings = newlyUnlockedBuildings;
        }

        /// <summary>
        /// Returns two tags, the building at the given index first and the deck second, both tinted
        /// with the deck colour and emphasized; index must lie within newlyUnlockedBuildings, since
        /// the list is indexed directly.
        /// </summary>
        public LocaTagStyle[] GetLocaTags(int index)
        {
            Deck deck = Configurations._configs.decks.GetDeckByType(deckType);
            string buildingLocaId = Configurations._configs.buildings.GetBuildingByType(newlyUnlockedBuildings[index]).BuildingLoca;
            // Both tags share this single list instance.
            List<LocaStyleType> emphasizedLocaStyles = new List<LocaStyleType>() { LocaStyleType.Emphasized };

            LocaTagStyle[] locaTags = new LocaTagStyle[]
            {
                new LocaTagStyle()
                {
                    locaID = buildingLocaId,
                    locaTagType = LocaTagType.ComponentLocaTag,
                    color = deck.Color,
                    locaStyles = emphasizedLocaStyles,
                },
                new LocaTagStyle()
                {
                    locaID = deck.DeckLoca,
                    locaTagType = LocaTagType.DeckLocaTag,
                    color = deck.Color,
                    locaStyles = emphasizedLocaStyles,
                }
            };

            return locaTags;
        }
    }
}
