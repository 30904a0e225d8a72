using System;
using System.Collections.Generic;

namespace TerraScape.Configs
{
    [Serializable]
    public class MergedBuildingFormationElement
    {
        public BuildingType buildingType;
        public HexCellFeature blockerType;

        public bool isEmpty => buildingType == BuildingType.None && blockerType == HexCellFeature.None;

        public MergedBuildingFormationElement()
        {
        }

        public MergedBuildingFormationElement(MergedBuildingFormationElement other)
        {
            if (other != null)
            {
                buildingType = other.buildingType;
                blockerType = other.blockerType;
            }
        }

        public bool IsBuilding(BuildingType type)
        {
            return buildingType != BuildingType.None && buildingType == type;
        }

        public bool IsBlocker(HexCellFeature feature)
        {
            return blockerType != HexCellFeature.None && blockerType == feature;
        }

        public bool IsValidBuilding()
        {
            return buildingType != BuildingType.None;
        }

        public bool IsValidBlocker(List<HexCellFeature> validBlockers)
        {
            return blockerType != HexCellFeature.None && validBlockers != null && validBlockers.Contains(blockerType);
        }

        public bool IsValidElement(List<HexCellFeature> validBlockers)
        {
            return IsValidBuilding() || IsValidBlocker(validBlockers);
        }

        public bool IsEqualTo(MergedBuildingFormationElement other)
        {
            if (other == null)
            {
                return isEmpty;
            }
            return buildingType == other.buildingType && blockerType == other.blockerType;
        }
    }
}
