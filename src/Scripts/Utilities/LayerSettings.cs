namespace TerraScape.Utilities
{
    public static class LayerSettings
    {
        public const string terrainLayerName = "Terrain";
        public const string waterLayerName = "Water";
        public const string raycastHelperLayerName = "RaycastHelper";
        public const string challengeMapLayerName = "ChallengeMap";
    }
}
