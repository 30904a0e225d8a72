using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class Decks
    {
        public List<Deck> decks = new List<Deck>();
        public DeckType StartDeck;
        public bool DetermineDeckSelectionCountByKeepUpgrade = true;
        public int DeckSelectionCount = 3;
        public Sprite DefaultImage;

        [NonSerialized] private Dictionary<DeckType, Deck> decksByType;

        public void InitData()
        {
            decksByType = new Dictionary<DeckType, Deck>();
            foreach (Deck deck in decks)
            {
                decksByType[deck.DeckType] = deck;
            }
        }

        public Deck GetDeckByType(DeckType deckType)
        {
            if (decksByType == null)
            {
                InitData();
            }
            return decksByType.TryGetValue(deckType, out Deck deck) ? deck : null;
        }

        public List<Deck> GetAllDecks()
        {
            return decks;
        }

        public List<Deck> GetAllDecksExceptKeep()
        {
            return decks.FindAll(x => x.DeckType != DeckType.Keep);
        }
    }
}
