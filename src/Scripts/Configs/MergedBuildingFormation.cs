using System;
using System.Collections.Generic;

namespace TerraScape.Configs
{
    [Serializable]
    public class MergedBuildingFormation
    {
        public MergedBuildingFormationElement centerElement = new MergedBuildingFormationElement();
        public MergedBuildingFormationElement[] outerElements = CreateEmptyOuterElements();
        public HexDirection rotation;

        public MergedBuildingFormation()
        {
        }

        public MergedBuildingFormation(MergedBuildingFormation source, int steps)
        {
            centerElement = new MergedBuildingFormationElement(source.centerElement);
            for (int i = 0; i < 6; i++)
            {
                MergedBuildingFormationElement element = source.outerElements != null && i < source.outerElements.Length ? source.outerElements[i] : null;
                outerElements[((i + steps) % 6 + 6) % 6] = new MergedBuildingFormationElement(element);
            }
            rotation = (HexDirection)(((steps % 6) + 6) % 6);
        }

        public MergedBuildingFormation GetRotated(HexDirection direction)
        {
            return new MergedBuildingFormation(this, (int)direction);
        }

        public bool IsEqualTo(MergedBuildingFormation other)
        {
            if (other == null || !centerElement.IsEqualTo(other.centerElement))
            {
                return false;
            }
            for (int i = 0; i < 6; i++)
            {
                if (!GetElement(i).IsEqualTo(other.GetElement(i)))
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsSimilarTo(MergedBuildingFormation other)
        {
            if (other == null)
            {
                return false;
            }
            for (int steps = 0; steps < 6; steps++)
            {
                if (new MergedBuildingFormation(this, steps).IsEqualTo(other))
                {
                    return true;
                }
            }
            return false;
        }

        public List<BuildingType> GetBuildingTypes()
        {
            List<BuildingType> result = new List<BuildingType>();
            if (centerElement.IsValidBuilding())
            {
                result.Add(centerElement.buildingType);
            }
            for (int i = 0; i < 6; i++)
            {
                if (GetElement(i).IsValidBuilding())
                {
                    result.Add(GetElement(i).buildingType);
                }
            }
            return result;
        }

        private MergedBuildingFormationElement GetElement(int index)
        {
            MergedBuildingFormationElement element = outerElements != null && index < outerElements.Length ? outerElements[index] : null;
            return element ?? new MergedBuildingFormationElement();
        }

        private static MergedBuildingFormationElement[] CreateEmptyOuterElements()
        {
            MergedBuildingFormationElement[] elements = new MergedBuildingFormationElement[6];
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = new MergedBuildingFormationElement();
            }
            return elements;
        }
    }
}
