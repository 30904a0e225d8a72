/*
 * A points label category for regular or special buildings, and a serializable pair of a building
 * value with a frame GameObject.
 */
using System;
using DG.Tweening;
using MyBox;
using TerraScape.Animations;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Map;
using TerraScape.Networking;
using TerraScape.PlayerProfile;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace TerraScape.UI
{
    public enum PointsLabelBuildingType
    {
        Building,
        SpecialBuilding,
    }

    [System.Serializable]
    public struct QualityElement
    {
        public BuildingValue buildingValue;
        public GameObject frame;
    }
} // namespace TerraScape.UI
