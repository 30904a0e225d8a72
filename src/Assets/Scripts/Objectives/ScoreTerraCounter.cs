/*
 * Counts score progress for objectives tied to a terra map, and is created only while a game runs
 * and the terra parameter allows it. The value is a normal or special card count supplied by the
 * deck parameter when it is active, otherwise the local player's current points. GetLocaTags adds
 * a styled tag for the counted deck or special card.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;
using TerraScape.Utilities;
using TerraScape.Loca;

namespace TerraScape.Objectives
{
    public class ScoreTerraCounter : ObjectiveCounter, IGroupDescription
    {
        [SerializeField] TerraCounterParamter terraMapParameter;
        [SerializeField] DeckCounterParameter optionalDeckCounterParameter;

        public string GetGroup => "Score/";

        public override bool CanCreate()
        {
            if (Game.currentGame == null)
            {
                return false;
            }
            return terraMapParameter.CanCreate();
        }

        protected override int GetCurrentValue()
        {
            // Guards the Game.currentGame reads below; without a game the value is 0.
            if (Game.currentGame == null)
            {
                return 0;
            }

            if(optionalDeckCounterParameter.Active)
            {
                if (optionalDeckCounterParameter.GetOption == DeckCounterParameter.DeckCounterType.Normal)
                {
                    return optionalDeckCounterParameter.GetNormalCardCount();
                }
                // Every option other than Normal, including Special, reads the special card count.
                return optionalDeckCounterParameter.GetSpecialCardCount();
            }
            return Game.currentGame.localPlayer.GetCurrentPoints();
        }

        public override List<LocaTag> GetLocaTags()
        {
            var baseLoca = base.GetLocaTags();
            // No tag is added when the deck parameter is inactive or its option is neither Normal
            // nor Special.
            if (optionalDeckCounterParameter.Active)
            {
                if (optionalDeckCounterParameter.GetOption == DeckCounterParameter.DeckCounterType.Normal)
                {
                    string deckLoca = Configurations._configs.decks.GetDeckByType(optionalDeckCounterParameter.GetDeckType).DeckLoca;
                    baseLoca.Add(LocaTags.CreateLocaTagStyle(deckLoca, LocaTagType.DeckStyle));
                }
                else if (optionalDeckCounterParameter.GetOption == DeckCounterParameter.DeckCounterType.Special)
                {
                    string extraCard = Configurations._configs.extraCards.GetExtraByType(optionalDeckCounterParameter.GetExtraCardType).CardLoca;
                    baseLoca.Add(LocaTags.CreateLocaTagStyle(extraCard, LocaTagType.SpecialCardStyle));
                }
            }
            return baseLoca;
        }
    }
}
