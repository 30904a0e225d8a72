using System.Collections.Generic;

namespace TerraScape.Configs
{
    public static class CardStackListExtensions
    {
        public static void AddOrRemoveExtra(this List<CardStack> stacks, ExtraCardType cardType, int count)
        {
            int index = stacks.FindIndex(x => x.cardType == cardType);
            if (index < 0)
            {
                if (count > 0)
                {
                    stacks.Add(new CardStack(cardType, count));
                }
                return;
            }
            if (stacks[index].infinite)
            {
                return;
            }
            stacks[index].count += count;
            if (stacks[index].count <= 0)
            {
                stacks.RemoveAt(index);
            }
        }

        public static void SetExtra(this List<CardStack> stacks, ExtraCardType cardType, int count)
        {
            int index = stacks.FindIndex(x => x.cardType == cardType);
            if (count <= 0)
            {
                if (index >= 0)
                {
                    stacks.RemoveAt(index);
                }
                return;
            }
            if (index < 0)
            {
                stacks.Add(new CardStack(cardType, count));
            }
            else
            {
                stacks[index].count = count;
            }
        }
    }
}
