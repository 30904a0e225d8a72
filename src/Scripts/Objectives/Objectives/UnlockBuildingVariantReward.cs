/*
 * Meta reward naming a building type and a variant ID. It supplies display text, sprites and a
 * shared unlock tooltip from the building configs and does nothing on completion.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Objectives
{
	using Loca;
    using Settings;
	using static Building;

	public class UnlockBuildingVariantReward : ObjectiveReward, IGroupDescription
	{
		[SerializeField]
		BuildingType type;
        [SerializeField]
        string variantID;

        public BuildingType BuildingType { 
			get 
			{ 
				return type;
			} 

			set 
			{ 
				this.type = value;
			} 
		}


		public string VariantID {get { return variantID; } set { variantID = value; } }


        public string GetGroup => "Meta Reward/";

		protected override string GetRewardDisplay()
		{
			return LocaDB.Get(  GetTextLocaID(), CurrentSettings.currentLanguage);
		}

        protected override string GetTextLocaID()
        {
			// Nullable because the variant lookup can find nothing.
			WeightedPrefab? variant = Configurations._configs.buildings.GetBuildingVariantByID(BuildingType, variantID);

			// A base variant, or a variant without an override ID, falls through to the building's
			// own name. Failing that, the base text ID is used.
			if (variant != null && variant.Value.buildingVariant != BuildingVariant.Base && !string.IsNullOrEmpty(variant.Value.overrideLocaID))
				return variant.Value.overrideLocaID;

			var building = Configurations._configs.buildings.GetBuildingByType(BuildingType);

			if (building != null)
				return building.BuildingLoca;

			return base.GetTextLocaID();
        }

		protected override Sprite GetSprite()
		{
			// Requires the building type to exist in the config.
			return Configurations._configs.buildings.GetBuildingByType(BuildingType).Image;
		}

		protected override Sprite GetSpriteVariant()
		{
			var variant = Configurations._configs.buildings.GetBuildingVariantByID(BuildingType, variantID);

			// An unknown variant ID gives no variant sprite.
			if (!variant.HasValue)
				return null;
			
			return variant.Value.overrideImage;
        }

        protected override string GetTooltipLocaID()
        {
			return Configurations._configs.buildings.MetaRewardUnlockTooltipLocaID;
        }


    }
}
