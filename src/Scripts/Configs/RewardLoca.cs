using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public struct RewardLoca
    {
        public RangeRewardType rewardType;
        public string locaID;
        public Sprite noneIcon;
    }
}
