/*
 * Fills a reward icon with an image, a range number and a tooltip for a range reward, shown either
 * as a map feature or as a biome. InitializeFeature handles positive-range rewards that are not
 * whole-map feature rewards and whose feature can be spawned as a reward. InitializeBiome handles
 * positive-range rewards of the map-level reward types whose biome can be changed as a reward.
 * Both build name and range tooltip parameters and take the tooltip loca id from the reward loca
 * config. Input matching neither path leaves the element untouched.
 */
using TerraScape.Configs;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.UI
{
    public class MergedBuildingSpawnReward : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Image featureImage;
        [SerializeField] private TMPro.TextMeshProUGUI rangeText;
        [SerializeField] private TooltipTrigger tooltipTrigger;

        public void InitializeFeature(RangeReward rangeReward)
        {
            // A range of zero or less, or a whole-map feature reward, leaves the element as it
            // was.
            if (rangeReward.range > 0 && rangeReward.rewardType != RangeRewardType.OnMapFeatureWholeMap)
            {
                if (rangeReward.feature.CanBeSpawnedAsReward())
                {
                    // The feature is looked up before the None check because the tooltip name tag
                    // below reads mapFeature.FeatureType in both branches.
                    MapFeature mapFeature = Configurations._configs.mapFeatures.GetMapFeatureByType(rangeReward.feature);
                    if(rangeReward.feature == HexCellFeature.None)
                    {
                        // The None feature gets a reward-specific icon from the loca config
                        // instead of a feature image.
                        featureImage.sprite = Configurations._configs.rangeRewardAndLegendaryLocas.GetFeatureRewardNoneIcon(rangeReward);
                    }
                    else
                    {
                        featureImage.sprite = mapFeature.Image;
                    }
                    rangeText.text = rangeReward.range.ToString();
                    // Two tags fill the tooltip string: the building name and the range. For
                    // example, range 3 gives the tag text "3".
                    LocaTagStyle[] tagStyles = new LocaTagStyle[] {
                        new LocaTagStyle
                        {
                            locaID = Helper.ToLocaId(mapFeature.FeatureType),
                            locaTagType = LocaTagType.Building,
                        },
                        new LocaTagStyle
                        {
                            locaID = rangeReward.range.ToString(),
                            locaTagType = LocaTagType.Range_Generic,
                        }
                    };
                    tooltipTrigger.OverrideLocaId(Configurations._configs.rangeRewardAndLegendaryLocas.GetFeatureRewardLoca(rangeReward));
                    tooltipTrigger.OverrideLocaParams(tagStyles);
                }
            }
        }

        public void InitializeBiome(RangeReward rangeReward)
        {
            if (rangeReward.range > 0)
            {       // Only For MapRewards
                // Whole-map feature rewards, which InitializeFeature skips, are handled here
                // together with the node and interval reward types.
                if(rangeReward.rewardType == RangeRewardType.OnMapFeatureWholeMap ||          // Map Reward
                    rangeReward.rewardType == RangeRewardType.OnCornerNode ||                 // Map Node
                    rangeReward.rewardType == RangeRewardType.WholeMap_Additional ||          // Intermediate Rewards
                    rangeReward.rewardType == RangeRewardType.MapNode_Additional ||           // Intermediate Node
                    rangeReward.rewardType == RangeRewardType.WholeMap_OnIntervalXi)          // Special Interval Reward
                {
                    if(rangeReward.biome.CanBeChangedAsReward())
                    {
                        MapBiome mapBiome = Configurations._configs.mapBiomes.GetBiomeByType(rangeReward.biome);
                        featureImage.sprite = mapBiome.Image;
                        rangeText.text = rangeReward.range.ToString();
                        // The tags have the same shape as for features, with the biome name in
                        // place of the building name.
                        LocaTagStyle[] tagStyles = new LocaTagStyle[] {
                            new LocaTagStyle
                            {
                                locaID = Helper.ToLocaId(mapBiome.BiomeType),
                                locaTagType = LocaTagType.MapBiome_Name,
                            },
                            new LocaTagStyle
                            {
                                locaID = rangeReward.range.ToString(),
                                locaTagType = LocaTagType.Range_Generic,
                            }
                        };
                        tooltipTrigger.OverrideLocaId(Configurations._configs.rangeRewardAndLegendaryLocas.GetBiomeRewardLoca(rangeReward));
                        tooltipTrigger.OverrideLocaParams(tagStyles);
                    }
                }
            }
        }
    }
}
