namespace TerraScape.Configs
{
    public static class MapFeatureExtensions
    {
        public static bool CanBeSpawnedAsReward(this HexCellFeature featureType)
        {
            if (featureType == HexCellFeature.None || Configurations._configs == null)
            {
                return false;
            }
            MapFeature feature = Configurations._configs.mapFeatures.GetMapFeatureByType(featureType);
            return feature != null && feature.CanBeSpawnedAsReward;
        }

        public static bool CanBeChangedAsReward(this HexCellBiome biomeType)
        {
            if (biomeType == HexCellBiome.None || Configurations._configs == null)
            {
                return false;
            }
            MapBiome biome = Configurations._configs.mapBiomes.GetBiomeByType(biomeType);
            return biome != null && biome.CanBeChangedAsReward;
        }
    }
}
