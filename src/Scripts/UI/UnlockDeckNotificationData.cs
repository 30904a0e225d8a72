/*
 * Carries the newly unlocked deck for a deck-unlock notification and builds a single loca tag
 * style naming that deck, tinted with the deck colour and emphasized.
 */
using System.Collections.Generic;
using UnityEngine;
using TerraScape.Configs;
using TerraScape.Loca;

namespace TerraScape.UI
{
    public class UnlockDeckNotificationData :  NotificationData
    {
        public DeckType newlyUnlockedDeck;

        public UnlockDeckNotificationData(DeckType newlyUnlockedDeck)
        {
            this.newlyUnlockedDeck = newlyUnlockedDeck;
        }

        /// <summary>
        /// Looks the deck up in the configurations on every call, so the tag follows the current
        /// deck config rather than a stored copy.
        /// </summary>
        public LocaTagStyle[] GetLocaTags()
        {
            Deck deck = Configurations._configs.decks.GetDeckByType(newlyUnlockedDeck);
            List<LocaStyleType> emphasizedLocaStyles = new List<LocaStyleType>() { LocaStyleType.Emphasized };

            LocaTagStyle[] locaTags = new LocaTagStyle[]
            {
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
