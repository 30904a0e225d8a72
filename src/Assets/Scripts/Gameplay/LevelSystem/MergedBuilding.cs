/*
 * Places a merged-building formation on the hex map by its center cell and a rotation direction.
 */
using MyBox;
using TerraScape.Configs;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public struct MergedBuildingFormationOnMap
    {
        public Map.HexCell centerCell;
        public HexDirection rotationDirection;
        public MergedBuildingFormation formation;
    }
} // namespace TerraScape.Gameplay
