/*
 * The hex map editor modes, with explicit values from 0 to 16, where NONE is 0 and so the default
 * of an unset field.
 */
namespace TerraScape.Map.Editor
{
    public enum MapEditorMode
    {
        NONE = 0,
        Elevation = 1,
        BiomeChange = 2,
        FeatureOrBlockerPlacement = 3,
        SpecialPlacement = 4,
        RiverPlacement = 5,
        RiverRemovement = 6,
        WaterPlacement = 7,

        Ghost = 8,
        UnGhost = 9,
        FeaturePlacement = 10,
        /// <summary>
        /// The Current modes have values of their own, separate from the plain placement modes, so
        /// any switch on the mode has to handle them as separate cases.
        /// </summary>
        CurrentFeaturePlacement = 11,
        BlockerPlacement = 12,
        CurrentBiomeChange = 13,
        CurrentBiomeAndElevationChange = 14,
        CurrentFeatureOrBlocker = 15,
        CurrentFeatureOrBlockerAndBiome = 16,
    }
}
