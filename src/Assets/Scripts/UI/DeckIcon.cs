/*
 * Displays one deck from the global deck configuration, looked up by DeckType: its sprite,
 * localized name and tooltip. In hidden mode it shows a placeholder sprite, blanks the name and
 * turns off the tooltip. Hide and a failed lookup collapse only the content child.
 */
using TerraScape.Configs;
using TerraScape.Loca;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class DeckIcon : MonoBehaviour
    {
        [SerializeField] private RectTransform content;
        [SerializeField] private Image image;
        [SerializeField] private TMPLocalization nameLoca;
        [SerializeField] private TooltipTrigger tooltipTrigger;
        [SerializeField] private Sprite hiddenImage;

        private DeckType deckType;
        public DeckType DeckType => deckType;

        public void Hide()
        {
            content.gameObject.SetActive(false);
        }

        public void SetDeck(DeckType deckType, bool hidden = false)
        {
            // Stored before the lookup, so DeckType reports the requested type even when no deck
            // exists for it.
            this.deckType = deckType;
            Deck deck = Configurations._configs.decks.GetDeckByType(deckType);
            if (deck != null)
            {
                // Reactivates the root; the null branch and Hide only toggle content, leaving the
                // root as it was.
                gameObject.SetActive(true);
                if (image != null)
                {
                    image.sprite = hidden ? hiddenImage : deck.Image;
                }

                if (nameLoca != null)
                {
                    nameLoca.SetLoca(hidden ? "" : deck.DeckLoca);
                }

                if (tooltipTrigger != null)
                {
                    tooltipTrigger.enabled = !hidden;
                    tooltipTrigger.OverrideLocaId(hidden ? "" : deck.TooltipLoca);
                }

                content.gameObject.SetActive(true);
            }
            else
            {
                content.gameObject.SetActive(false);
            }
        }
    }
}
