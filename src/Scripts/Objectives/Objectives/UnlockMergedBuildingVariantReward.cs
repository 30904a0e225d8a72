/*
 * Meta reward naming a merged building type and a variant ID. Text and main sprite come from the
 * merged building config. Only the variant sprite uses the variant ID, and the tooltip is the
 * config's shared unlock ID.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Objectives
{
    using Loca;
    using Settings;
    using static TerraScape.Configs.MergedBuilding;

    public class UnlockMergedBuildingVariantReward : ObjectiveReward, IGroupDescription
    {
        [SerializeField]
        MergedBuildingType type;
        [SerializeField]
        string variantID = string.Empty;

        public MergedBuildingType MergedBuildingType
        {
            get
            {
                return type;
            }

            set
            {
                this.type = value;
            }
        }

        public string VariantID { get { return variantID; } set { variantID = value; } }

        public string GetGroup => "Meta Reward/";

        protected override string GetRewardDisplay()
        {
            return LocaDB.Get(GetTextLocaID(), CurrentSettings.currentLanguage);
        }

        protected override string GetTextLocaID()
        {
            // The text is always the merged building's name. The variant ID plays no part here.
            MergedBuilding building = Configurations._configs.mergedBuildings.GetMergedBuildingByType(type);

            if (building != null)
                return building.MergedBuildingLoca;

            return base.GetTextLocaID();
        }

        protected override Sprite GetSprite()
        {
            MergedBuilding building = Configurations._configs.mergedBuildings.GetMergedBuildingByType(type);

            // A missing config gives no sprite.
            if (building == null)
                return null;

            return building.Image;
        }

        protected override Sprite GetSpriteVariant()
        {
            WeightedMBPrefab? variant = Configurations._configs.mergedBuildings.GetMergedBuildingVariant(type, variantID);

            // An unknown variant ID gives no variant sprite.
            if (!variant.HasValue)
                return null;

            return variant.Value.overrideImage;
        }

        protected override string GetTooltipLocaID()
        {
            return Configurations._configs.mergedBuildings.MetaRewardUnlockTooltipLocaID;
        }


    }
}
