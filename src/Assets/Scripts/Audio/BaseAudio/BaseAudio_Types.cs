/*
 * Lists the ambient sound layers by distance and the building categories that ambient settings
 * apply to, with the building values spaced 1000 apart.
 */
namespace TerraScape.Audio
{
    public enum AmbientLayerType
    {
        Close,
        Medium,
        Far,
    }

    public enum AmbientBuildingSettingsType
    {
        None = 0,
        Building = 1000,
        MergedBuilding = 2000,
    }
} // namespace TerraScape.Audio
