/*
 * Counts cards for a deck objective by delegating to the deck parameter. The Normal option asks
 * the parameter for the normal card count, and every other option asks for the special card count.
 * Creation needs a running game, and outside a game the value is zero.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class PlaceBuildingTypeCounter : ObjectiveCounter, IGroupDescription
    {
        [SerializeField]
        private DeckCounterParameter deckCounterParameter;

        [SerializeField]
        private TerraCounterParamter optionalTerraMapParameter = null;

		public string GetGroup => "Deck/Old/";
        

        public override bool CanCreate()
        {
            if (Game.currentGame == null)
            {
                return false;
            }

            // An active terra parameter alone decides; the base rule is used only when that
            // parameter is absent or inactive.
            if(optionalTerraMapParameter != null && optionalTerraMapParameter.Active)
            {
                return optionalTerraMapParameter.CanCreate();
            }

            return base.CanCreate();
        }

        protected override int GetCurrentValue()
        {
            if (Game.currentGame == null)
            {
                return 0;
            }

            if (deckCounterParameter.GetOption == DeckCounterParameter.DeckCounterType.Normal)
            {
                return deckCounterParameter.GetNormalCardCount();
            }

            return deckCounterParameter.GetSpecialCardCount();
        }

        public override List<LocaTag> GetLocaTags()
        {
            var locaTags = base.GetLocaTags();

            // Normal tags the configured deck's name and Special tags the configured extra card's
            // name; any other option adds no tag.
            if (deckCounterParameter.GetOption == DeckCounterParameter.DeckCounterType.Normal)
            {
                string deckLoca = Configurations._configs.decks.GetDeckByType(deckCounterParameter.GetDeckType).DeckLoca;
                locaTags.Add(LocaTags.CreateLocaTagStyle(deckLoca, LocaTagType.Deck));
            }
            else if(deckCounterParameter.GetOption == DeckCounterParameter.DeckCounterType.Special)
            {
                string cardLoca = Configurations._configs.extraCards.GetExtraByType(deckCounterParameter.GetExtraCardType).CardLoca;
                locaTags.Add(LocaTags.CreateLocaTagStyle(cardLoca, LocaTagType.ExtraCard));
            }

            return locaTags;
        }
    }
}
