using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class Tiers
    {
        public List<Tier> tiers = new List<Tier>();
        public string NoTierLoca;
        public string KeepUpgradeLoca;
        public Sprite KeepUpgradeIcon;
        public AudioClip tierReachedClip;
        public float tierReachedVolume = 1f;

        public Tier GetTierByType(TierType tierType)
        {
            return tiers.Find(x => x.TierType == tierType);
        }

        public AudioClip GetTierReachedClip(out float volume)
        {
            volume = tierReachedVolume;
            return tierReachedClip;
        }
    }
}
