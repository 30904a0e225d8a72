using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class RangeRewardAndLegendaryLocas
    {
        public List<RewardLoca> featureRewardLocas = new List<RewardLoca>();
        public List<RewardLoca> biomeRewardLocas = new List<RewardLoca>();
        public string LegendaryRangeIncrease;
        public string LegendaryRangeDecrease;
        public string LegendaryOtherBiomeInfluences;
        public string LegendaryOtherFeatureInfluences;
        public string LegendaryOtherBuildingInfluences;

        public string GetFeatureRewardLoca(RangeReward rangeReward)
        {
            return featureRewardLocas.Find(x => x.rewardType == rangeReward.rewardType).locaID;
        }

        public string GetBiomeRewardLoca(RangeReward rangeReward)
        {
            return biomeRewardLocas.Find(x => x.rewardType == rangeReward.rewardType).locaID;
        }

        public Sprite GetFeatureRewardNoneIcon(RangeReward rangeReward)
        {
            return featureRewardLocas.Find(x => x.rewardType == rangeReward.rewardType).noneIcon;
        }
    }
}
