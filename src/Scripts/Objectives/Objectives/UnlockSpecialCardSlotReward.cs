/*
 * Meta reward for an extra card slot. The icon, title and tooltip all come from the extra card
 * config's shared slot settings.
 */
using TerraScape.Configs;
using TerraScape.Loca;
using TerraScape.Settings;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class UnlockSpecialCardSlotReward : ObjectiveReward, IGroupDescription
    {
        [SerializeField]
        string id = string.Empty;
   

        /// <summary>
        /// The serialized ID plays no part in any getter below.
        /// </summary>
        public string ID { get { return id; } set { id = value; } }


        public string GetGroup => "Meta Reward/";

        protected override Sprite GetSprite()
        {
            return Configurations._configs.extraCards.UnlockCardSlotIcon;
        }

        protected override string GetTextLocaID()
        {
            return Configurations._configs.extraCards.UnlockSlotTitleLocaID;
        }

        protected override string GetTooltipLocaID()
        {
            return Configurations._configs.extraCards.UnlockSlotTooltipLocaID;
        }

        protected override string GetRewardDisplay()
        {
            // Static loca tags in the localized title are replaced before display.
            return LocaTags.ReplaceStaticTags(LocaDB.Get(GetTextLocaID(), CurrentSettings.currentLanguage));
        }
    }
}
