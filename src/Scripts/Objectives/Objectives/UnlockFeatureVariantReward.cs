/*
 * Meta reward naming a map feature and a variant ID. It supplies display text, sprites and a
 * shared unlock tooltip from the map feature configs. The text prefers the variant's own
 * localization ID, then an ID that Helper derives from the feature type, then the base text ID.
 */
namespace TerraScape.Objectives
{
	using TerraScape.Configs;
	using TerraScape.Loca;
	using TerraScape.Settings;
	using TerraScape.Utilities;
	using UnityEngine;

	public class UnlockFeatureVariantReward : ObjectiveReward, IGroupDescription
	{
		[SerializeField]
		HexCellFeature feature;
		[SerializeField]
        string variantID = string.Empty;

        public string GetGroup => "Meta Reward/";

        public string VariantID { get { return variantID; } set { variantID = value; } }

        public HexCellFeature Feature { 
			get 
			{ 
				return feature;
			} 

			set 
			{ 
				this.feature = value;
			} 
		}


        protected override string GetRewardDisplay()
        {
            return LocaDB.Get(GetTextLocaID(), CurrentSettings.currentLanguage);
        }

        protected override string GetTextLocaID()
        {
            MapFeatureVariant variant = Configurations._configs.mapFeatures.GetMapFeatureVariantByID(this.feature, variantID);

            // A variant without a localization ID is treated like a missing variant.
            if (variant != null && !string.IsNullOrEmpty(variant.LocaID))
                return variant.LocaID;

            MapFeature mapFeature = Configurations._configs.mapFeatures.GetMapFeatureByType(feature);

            // The feature type, not the variant, decides this fallback ID.
            if (mapFeature != null)
                return Helper.ToTooltipLocaId(mapFeature.FeatureType);


            return base.GetTextLocaID();
        }

        protected override string GetTooltipLocaID()
        {
			return Configurations._configs.mapFeatures.MetaRewardUnlockTooltipLocaID;
        }

        protected override Sprite GetSprite()
        {
			// Requires the feature to exist in the config.
			return Configurations._configs.mapFeatures.GetMapFeatureByType(feature).Image; 
        }

        protected override Sprite GetSpriteVariant()
        {
            MapFeatureVariant variant = Configurations._configs.mapFeatures.GetMapFeatureVariantByID(this.feature, variantID);

			// An unknown variant ID gives no variant sprite.
			if (variant == null)
				return null;

            return variant.OverrideImage;
        }
    }
}
