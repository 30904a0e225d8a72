/*
 * Shows a deck icon for a map in one of two forms. If the map's highest keep level reaches the
 * level the deck needs, the icon shows the deck's image and plain tooltip. Otherwise it shows the
 * disabled image and a tooltip that combines the deck text with a locked text. The two SetData
 * overloads differ only in how they get the Deck: one looks it up by type in the global
 * configurations, the other is given it directly. Both then share UpdateDeckData.
 */
using TerraScape.Configs;
using TerraScape.Loca;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    using Map = TerraScape.Configs.Map;
    public class UnlockableDeckIcon : MonoBehaviour
    {
        [SerializeField] private string lockedLocaId = "ui_locked";

        [SerializeField] public DeckType deckType;

        [SerializeField] public GameObject unlockableDeckObject;
        [SerializeField] public Image unlockableDeckImage;
        [SerializeField] public GameObject availableDeckObject;
        [SerializeField] public Image availableDeckImage;
        [SerializeField] public TooltipTrigger tooltipTrigger;

        public void SetData(DeckType deckType, Map mapConfig)
        {
            this.deckType = deckType;
            Deck deckConfig = Configurations._configs.decks.GetDeckByType(this.deckType);

            UpdateDeckData(deckConfig, mapConfig);
        }

        public void SetData(Deck deck, Map mapConfig)
        {
            deckType = deck.DeckType;

            UpdateDeckData(deck, mapConfig);
        }

        /// <summary>
        /// A deck counts as unlocked only when the map has unlock data for its type and that
        /// keepUnlockLevel is no higher than the highest keep upgrade step. For example, a required
        /// level of 3 with a keep level of 3 unlocks the deck; with a keep level of 2 it stays
        /// locked. A map with no unlock data for the deck always takes the locked branch.
        /// </summary>
        private void UpdateDeckData(Deck deck, Map mapConfig)
        {
            //check if deck is unlockable by the unlock level
            DeckUnlockData? deckUnlock = mapConfig.GetDeckUnlockDataByType(deck.DeckType);
            int keepLevel = mapConfig.GetHighestKeepUpgradeStep().keepLevel;

            if (deckUnlock.HasValue && deckUnlock.Value.keepUnlockLevel <= keepLevel)
            {
                tooltipTrigger.OverrideLocaId(deck.DeckLoca);
                unlockableDeckImage.sprite = deck.Image;

                // In this branch unlockableDeckObject is shown and availableDeckObject is hidden;
                // the locked branch does the reverse.
                unlockableDeckObject.SetActive(true);
                availableDeckObject.SetActive(false);
            }
            else
            {   
                //add lock info
                string locaRef = string.Format("{0} ({1})", LocaTagType.Prefix.ToStringTag(), LocaTagType.Style.ToStringTag());
                // The tooltip id is a template built from the Prefix and Style tag markers. These
                // parameters map Prefix to the deck's loca id and Style to lockedLocaId, so the
                // deck text comes first and the locked text follows in parentheses.
                LocaTag[] locaTags = new LocaTagStyle[]
                {
                    new LocaTagStyle(){locaID = deck.DeckLoca, locaTagType = LocaTagType.Prefix},
                    new LocaTagStyle(){locaID = lockedLocaId, locaTagType = LocaTagType.Style}
                };

                tooltipTrigger.OverrideLocaId(locaRef);
                tooltipTrigger.OverrideLocaParams(locaTags);

                availableDeckImage.sprite = deck.ImageDisabled;

                unlockableDeckObject.SetActive(false);
                availableDeckObject.SetActive(true);
            }
        }
    }
}
