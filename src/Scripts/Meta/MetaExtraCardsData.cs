/*
 * Answers extra-card unlock questions by combining the extra-card config with completed
 * MetaProgression objectives. An empty unlock ID always means the entry is unlocked.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;

namespace TerraScape.Meta
{
    [System.Serializable]
    public class MetaExtraCardsData
    {
        public int GetUnlockedExtraCardSlots()
        {
            var slots = Configs.Configurations._configs.extraCards.GetExtraCardSlots();
            int amount = 0;
            for (int i = 0; i < slots.Count; i++)
            {
                // Slots need no IsUnlockable check. Example: amounts 2 with no ID, 1 with a
                // completed objective and 3 with an incomplete one add up to 3.
                if(string.IsNullOrEmpty(slots[i].UnlockID) || MetaProgression.IsObjectiveCompleted(slots[i].UnlockID))
                {
                    amount += slots[i].Amount;
                }
            }

            return amount;
        }

        public List<ExtraCard> GetUnlockedExtraCards()
        {
            var extras = Configs.Configurations._configs.extraCards.GetAllExtras();
            List<ExtraCard> unlockedExtraCards = new List<ExtraCard>();
            for (int i = 0; i < extras.Count; i++)
            {
                // A card that has an unlock ID counts only if it is both unlockable and its
                // objective is completed.
                if (string.IsNullOrEmpty(extras[i].UnlockID) || (extras[i].IsUnlockable && MetaProgression.IsObjectiveCompleted(extras[i].UnlockID)))
                {
                    unlockedExtraCards.Add(extras[i]);
                }
            }

            return unlockedExtraCards;
        }

        public bool IsExtraCardUnlocked(ExtraCardType type)
        {
            var extraCard = Configs.Configurations._configs.extraCards.GetExtraByType(type);
            // Applies the same rule as GetUnlockedExtraCards, but to a single type.
            return string.IsNullOrEmpty(extraCard.UnlockID) || (extraCard.IsUnlockable && MetaProgression.IsObjectiveCompleted(extraCard.UnlockID));
        }
	}
}
