/*
 * Tracks the scoring tier the local player has reached in the running game, using the configured
 * tier's integer value as the required amount.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
	public class ReachTierCounter : ObjectiveCounter, IGroupDescription
	{
		[SerializeField]
		private TierType tierType = TierType.One;
		public string GetGroup => "Score/";

		public override ObjectiveCounter Initialize()
		{
			requiredAmount = (int)tierType;

			return base.Initialize();
		}

		protected override int GetCurrentValue()
		{
			if(Game.currentGame == null)
			{
				return 0;
			}

			// The tier comes from the current points with the default speed multiplier, and
			// LastValue and Progress are overwritten with it on every read rather than only
			// raised.
			int tierIndex = (int)GameHelper.GetCurrentReachedTierFromPoints(Game.currentGame.localPlayer.GetCurrentPoints(), GameData.defaultGameSpeedPointsMultiplier).tierType;

			LastValue = tierIndex;
			Progress = tierIndex;
			return LastValue;
		}

		public override List<LocaTag> GetLocaTags()
		{
			var locaTags = base.GetLocaTags();

			if(tierType != TierType.None)
			{
				string tierLoca = Configurations._configs.tiers.GetTierByType(tierType).TierLoca;
				locaTags.Add(LocaTags.CreateLocaTagStyle(tierLoca, LocaTagType.Tier));
			}

			return locaTags;
		}
	}
}
