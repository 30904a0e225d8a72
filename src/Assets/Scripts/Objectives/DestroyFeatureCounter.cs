/*
 * Counts map features the local player has destroyed, read from game stats. HexCellFeature.None
 * selects the any mode, which sums all entries; any other value returns the count of the first
 * matching entry. The optional terra parameter decides creation only when it is non-null and
 * Active; otherwise the base rule applies after the running-game check.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;


namespace TerraScape.Objectives
{
    public class DestroyFeatureCounter : ObjectiveCounter, IGroupDescription
    {
        public string GetGroup => "Destroy/";
        [SerializeField] private FeatureCounterParameter featureCounterParameter;
        [SerializeField] private TerraCounterParamter optionalTerraCounterParameter;
        
        public override bool CanCreate()
        {
            if (Game.currentGame == null) return false;
            if (this.optionalTerraCounterParameter != null && this.optionalTerraCounterParameter.Active) return this.optionalTerraCounterParameter.CanCreate();
            return base.CanCreate();
        }
        
        protected override int GetCurrentValue()
        {
            if (Game.currentGame == null) return 0;
            if (featureCounterParameter.GetHexCellFeature == HexCellFeature.None)
            {
                return GetAny();
            }
            else
            {
                return GetSpecific();
            }
        }
        private int GetSpecific()
        {
            GameStats gameStats = Game.currentGame.localPlayer.GetGameStats();
            if (gameStats.destroyedFeatures == null) return 0;
            if (gameStats.destroyedFeatures.Count <= 0) return 0;
            if (gameStats.destroyedFeatures != null)
            {
                for (int i = 0; i < gameStats.destroyedFeatures.Count; i++)
                {
                    if (featureCounterParameter.GetHexCellFeature == gameStats.destroyedFeatures[i].featureType)
                    {
                        // The first matching entry's count is returned; later entries with the
                        // same feature are not added.
                        return gameStats.destroyedFeatures[i].count;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// Tolerates a null list and returns 0; an empty list also yields 0 through the loop.
        /// </summary>
        private int GetAny()
        {
            GameStats gameStats = Game.currentGame.localPlayer.GetGameStats();
            int destroyCount = 0;
            if (gameStats.destroyedFeatures != null)
            {
                for (int i = 0; i < gameStats.destroyedFeatures.Count; i++)
                {
                    destroyCount += gameStats.destroyedFeatures[i].count;
                }
            }
            return destroyCount;
        }
        public override List<LocaTag> GetLocaTags()
        {
            List<LocaTag> list = base.GetLocaTags();
            // No feature tag is added for None, which means any feature.
            if (featureCounterParameter.GetHexCellFeature != HexCellFeature.None)
            {
                list.Add(LocaTags.CreateLocaTagStyle(featureCounterParameter.GetHexCellFeature.ToLocaId(), LocaTagType.Feature));
            }
            return list;
        }
    }
}
