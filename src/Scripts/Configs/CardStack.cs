using System;

namespace TerraScape.Configs
{
    [Serializable]
    public class CardStack
    {
        public ExtraCardType cardType;
        public int count;
        public bool infinite;

        public CardStack()
        {
        }

        public CardStack(ExtraCardType cardType, int count)
        {
            this.cardType = cardType;
            this.count = count;
        }

        public CardStack(ExtraCardType cardType, bool infinite)
        {
            this.cardType = cardType;
            this.count = 1;
            this.infinite = infinite;
        }
    }
}
