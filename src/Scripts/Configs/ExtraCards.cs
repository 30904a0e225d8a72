using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class ExtraCards
    {
        public List<ExtraCard> extraCards = new List<ExtraCard>();
        public List<ExtraCardSlot> extraCardSlots = new List<ExtraCardSlot>();
        public Sprite UnlockCardSlotIcon;
        public string UnlockSlotTitleLocaID;
        public string UnlockSlotTooltipLocaID;
        public string UnlockCardTooltipLocaID;

        [NonSerialized] private Dictionary<ExtraCardType, ExtraCard> extrasByType;

        public void InitData()
        {
            extrasByType = new Dictionary<ExtraCardType, ExtraCard>();
            foreach (ExtraCard extraCard in extraCards)
            {
                extrasByType[extraCard.CardType] = extraCard;
            }
        }

        public ExtraCard GetExtraByType(ExtraCardType extraCardType)
        {
            if (extrasByType == null)
            {
                InitData();
            }
            return extrasByType.TryGetValue(extraCardType, out ExtraCard extraCard) ? extraCard : null;
        }

        public List<ExtraCard> GetAllExtras()
        {
            return extraCards;
        }

        public List<ExtraCard> GetAllSelectableExtras()
        {
            return extraCards.FindAll(x => x.Selectable);
        }

        public List<ExtraCard> GetAllSandboxExtras()
        {
            return extraCards.FindAll(x => x.AvailableInSandbox);
        }

        public List<ExtraCard> GetAllExtrasExceptBuildings()
        {
            return extraCards.FindAll(x => !x.ExtraCategory.IsBuildingExtra());
        }

        public List<ExtraCard> GetExtrasByCategory(ExtraCardCategory category)
        {
            return extraCards.FindAll(x => x.ExtraCategory == category);
        }

        public ExtraCard GetBuildingExtraByType(BuildingType buildingType)
        {
            return extraCards.Find(x => x.ExtraCategory.IsBuildingExtra() && x.BuildingType == buildingType);
        }

        public ExtraCard GetSelectableExtraByType(ExtraCardType extraCardType)
        {
            ExtraCard extraCard = GetExtraByType(extraCardType);
            return extraCard != null && extraCard.Selectable ? extraCard : null;
        }

        public ExtraCard GetSelectableExtraByName(string extraName)
        {
            return extraCards.Find(x => x.Selectable && (string.Equals(x.CardName, extraName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(x.CardType.ToString(), extraName, StringComparison.OrdinalIgnoreCase)));
        }

        public List<ExtraCardSlot> GetExtraCardSlots()
        {
            return extraCardSlots;
        }
    }
}
