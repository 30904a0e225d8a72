using System;

namespace TerraScape.Configs
{
    [Serializable]
    public class DeckLevel
    {
        public DeckType deckType;
        public int level;

        public DeckLevel()
        {
        }

        public DeckLevel(DeckType deckType, int level)
        {
            this.deckType = deckType;
            this.level = level;
        }
    }
}
