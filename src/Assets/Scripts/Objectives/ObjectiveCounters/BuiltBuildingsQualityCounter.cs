/*
 * Tracks how many of the local player's buildings have a given points quality, recomputed from the
 * player's game stats on each ReachedCounter call. In the normal mode, the counter is reached when
 * that count meets requiredAmount. In all-same-quality mode, the amount is ignored: the counter is
 * reached only when no building has another quality and the player's points have reached the
 * configured tier. Creation is refused outside a running game, on scenario terras, and in sandbox
 * or multiplayer co-op when the matching flags are set.
 */
using System.Collections.Generic;
using MyBox;
using UnityEngine;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Networking;
using TerraScape.Utilities;

namespace TerraScape.Objectives
{
    public class BuiltBuildingsQualityCounter : ObjectiveCounter, IGroupDescription
    {
        [SerializeField]
        private PointsQuality quality = PointsQuality.Gold;
        [Header("Works only for free terras with tiers!")]
        [SerializeField]
        private TerraCounterParamter[] terraCounterParameter;
        [SerializeField, Tooltip("Ignore amount and check all buildings.")]
        private bool allBuildingsSameQuality;
        [SerializeField, ConditionalField(nameof(allBuildingsSameQuality)), Tooltip("The ranking this counter in all same quality mode will complete at.")]
        private TierType tier = TierType.OuterLimit;
        [SerializeField, ConditionalField(nameof(allBuildingsSameQuality))]
        private bool sameQualityOrHigher;

        /// <summary>
        /// Counts buildings that do not match quality. It is refreshed as a side effect of each
        /// count, and the all-same check reads it.
        /// </summary>
        private int otherQualityCount;
        private int qualityCountCorrection;
        /// <summary>
        /// Cached in Initialize only when a game is running. GetCurrentValue reads it whenever a
        /// game exists.
        /// </summary>
        private NetworkPlayer localPlayer;
        
        
        public string GetGroup => "Building/";

        public override ObjectiveCounter Initialize()
        {
            if (Game.currentGame != null)
                localPlayer = Game.currentGame.localPlayer;

            return base.Initialize();
        }

        public override bool CanCreate()
        {
            if (Game.currentGame == null)
                return false;

            if (Game.currentGame.currentMapInfo != null && Game.currentGame.currentMapInfo.IsScenarioTerra)
                return false;

            if (dontUseInSandbox && GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
                return false;

            if (dontUseInMultiplayer && GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
                return false;

            // With no terra parameters, any non-scenario map qualifies. Otherwise one passing
            // parameter is enough.
            if (terraCounterParameter == null || terraCounterParameter.Length == 0)
                return true;

            for (int i = 0; i < terraCounterParameter.Length; i++)
            {
                if (terraCounterParameter[i].CanCreate())
                    return true;
            }

            return false;
        }

        protected override int GetCurrentValue()
        {
            if (Game.currentGame == null)
                return Progress;

            return GetBuildingCountQualityByPointsQuality(localPlayer.GetGameStats());
        }

        public override bool ReachedCounter()
        {
            // Refreshing Progress first also recomputes otherQualityCount, which the all-same
            // check below relies on.
            Progress = GetCurrentValue();

            if (!allBuildingsSameQuality)
            {
                return Progress >= requiredAmount;
            }
            else
            {
                return AllBuiltBuildingsOnSameTierAndWon();
            }
        }

        private bool AllBuiltBuildingsOnSameTierAndWon()
        {
            if (otherQualityCount + qualityCountCorrection > 0)
                return false;

            // The tier comes from the local player's current points at the default game speed
            // multiplier, and it must be at or beyond tier.
            if (GameHelper.GetCurrentReachedTierFromPoints(localPlayer.GetCurrentPoints(), GameData.defaultGameSpeedPointsMultiplier).tierType >= tier)
            {
                return true;
            }

            return false;
        }

        private int GetBuildingCountQualityByPointsQuality(GameStats gameStats)
        {
            // Returning here skips the reset below, so otherQualityCount keeps its previous value.
            if (gameStats.buildingQualities == null)
                return 0;

            otherQualityCount = 0;
            int value = 0;
            // Example: 3 buildings at the target quality and 2 at a lower one give a value of 3 in
            // either mode, with otherQualityCount at 2, so the all-same mode fails.
            if (sameQualityOrHigher)
            {
                for (int i = 0; i < gameStats.buildingQualities.Count; i++)
                {
                    if (gameStats.buildingQualities[i].quality >= quality)
                        value += gameStats.buildingQualities[i].count;
                    else
                        otherQualityCount += gameStats.buildingQualities[i].count;
                }
            }
            else
            {
                for (int i = 0; i < gameStats.buildingQualities.Count; i++)
                {
                    if (gameStats.buildingQualities[i].quality == quality)
                    {
                        // Exact mode assigns the matching entry's count instead of adding it, so
                        // with several matching entries the last one wins. Higher qualities count
                        // as other here.
                        value = gameStats.buildingQualities[i].count;
                    }
                    else
                    {
                        otherQualityCount += gameStats.buildingQualities[i].count;
                    }
                }
            }

            return value;
        }

        public override List<LocaTag> GetLocaTags()
        {
            var ltl = base.GetLocaTags();

            ltl.Add(LocaTags.CreateLocaTagStyle(quality.ToLocaId(), LocaTagType.PointsQuality));
            // The tier tag is added in both modes, even though tier only affects the all-same
            // check.
            ltl.Add(LocaTags.CreateLocaTagStyle(Configurations._configs.tiers.GetTierByType(tier).TierLoca, LocaTagType.Ranking));

            return ltl;
        }
    }
}
