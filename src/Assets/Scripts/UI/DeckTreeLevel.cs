/*
 * Represents one keep-level row in the deck tree. Start sets its heading, InitializeKeepReward
 * adds reward widgets to the container, and UpdateState switches its three highlights from the
 * current and next keep levels.
 */
using TerraScape.Configs;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.UI
{
    public class DeckTreeLevel : MonoBehaviour
    {
        [SerializeField] private int keepLevel = 1;
        [SerializeField] private string headingLoca = "";
        
        [SerializeField] private GameObject reachedHighlight;
        [SerializeField] private GameObject newHighlight;
        [SerializeField] private GameObject lockedHighlight;
        [SerializeField] private TMPLocalization headingText;
        [SerializeField] private RectTransform rewardsContainer;
        [SerializeField] private MergedBuildingSpawnReward rewardSpawnFeaturePrefab;
        [SerializeField] private MergedBuildingSpawnReward rewardGenerateBiomePrefab;

        private void Start()
        {
            headingText.SetLoca(headingLoca);
        }

        public void InitializeKeepReward(RangeReward rangeReward)
        {
            // Rewards with zero or negative range add nothing. One reward can add both widgets,
            // for example GenerateFeature with a spawnable feature and a changeable biome.
            if (rangeReward.range > 0)
            {                                
                if (rangeReward.rewardType != RangeRewardType.ChangeFeature && rangeReward.feature.CanBeSpawnedAsReward())
                {
                    Instantiate(rewardSpawnFeaturePrefab, rewardsContainer).InitializeFeature(rangeReward);
                }

                if (rangeReward.rewardType == RangeRewardType.ChangeFeature
                    || rangeReward.rewardType == RangeRewardType.ChangeBiome
                    || rangeReward.rewardType == RangeRewardType.GenerateFeature
                    || rangeReward.rewardType == RangeRewardType.GenerateBiome
                    || rangeReward.rewardType == RangeRewardType.ClusterFeatures)
                {
                    if (rangeReward.biome.CanBeChangedAsReward())
                    {
                        Instantiate(rewardGenerateBiomePrefab, rewardsContainer).InitializeBiome(rangeReward);
                    }
                }
            }
        }

        /// <summary>
        /// Example: with current 2 and next 3, level 3 is new, level 2 is reached and level 4 is
        /// locked. When current equals next, no level is marked new.
        /// </summary>
        public void UpdateState(int currentKeepLevel, int nextKeepLevel)
        {
            reachedHighlight.SetActive(keepLevel <= currentKeepLevel);
            newHighlight.SetActive(currentKeepLevel != nextKeepLevel && keepLevel == nextKeepLevel);
            lockedHighlight.SetActive(keepLevel > nextKeepLevel);
        }
    }
}
