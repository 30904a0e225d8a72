/*
 * Reports a deck-related count from DeckCounterParameter while a game runs, and falls back to
 * LastValue when no game is running. Initialize can seed Progress from that count before base
 * initialization, and the loca tags name the configured deck.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class DeckCounter : ObjectiveCounter, IGroupDescription
    {
        [SerializeField] private bool addExistingProgress;
        [SerializeField] DeckCounterParameter config = new DeckCounterParameter {Active = true};

        public string GetGroup => "Deck/";

        public override ObjectiveCounter Initialize()
        {
            if (addExistingProgress) //this allows counter to respect your existing progress so you to be awarded trophies at creation if you already completed what is required.
            {
                Progress = GetCurrentValue();
            } 
            base.Initialize();
            // For an UnlockedDeck config, LastValue is reset to 0 after base.Initialize, replacing
            // whatever value it held at that point.
            if (config.UnlockedDeck)
            {
                this.LastValue = 0;
            }
            // Returns this instead of the value from base.Initialize.
            return this;
        }

        protected override int GetCurrentValue()
        {
            if (Game.currentGame == null)
            {
                return LastValue;
            }
            return config.GetCount();
        }
        
        public override List<LocaTag> GetLocaTags()
        {
            List<LocaTag> list = base.GetLocaTags();
            string deckLoca = Configurations._configs.decks.GetDeckByType(config.GetDeckType).DeckLoca;
            list.Add(LocaTags.CreateLocaTagStyle(deckLoca, LocaTagType.Deck));
            return list;
        }
    }
}
