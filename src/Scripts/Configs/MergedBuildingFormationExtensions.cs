using System.Collections.Generic;

namespace TerraScape.Configs
{
    public static class MergedBuildingFormationExtensions
    {
        public static bool IsValidElement(this List<HexCellFeature> validBlockers, MergedBuildingFormationElement element)
        {
            return element != null && element.IsValidElement(validBlockers);
        }
    }
}
