/*
 * Sets the default graphics settings per detected device, with NONE for none of the listed
 * devices, and defines named quality presets that pair a quality level with a volume profile.
 */
using System;
using MyBox;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using Unity.Mathematics;

namespace TerraScape.Settings
{
    public enum CustomDevice
    {
        NONE,
        SteamDeck,
        Mac,
    }

    [System.Serializable]
    public struct DefaultDeviceGraphicQuality
    {
        public CustomDevice device;
        public int defaultQualityLevel;
        public bool defaultTargetFPSOn;
        public int defaultTargetFPS;
        /// <summary>
        /// Uses the HDRP camera antialiasing mode type.
        /// </summary>
        public HDAdditionalCameraData.AntialiasingMode defaultAntialiasing;
        public bool defaultCloudsOn;
        public bool defaultCloudShadowsOn;

        [Tooltip("Check SO 'Entities'")]
        public int defaultEntityQuality;
    }

    [System.Serializable]
    public struct GraphicQuality
    {
        public string qualityLoca;
        public int qualityLevel;
        /// <summary>
        /// The Volume profile that goes with this preset.
        /// </summary>
        public VolumeProfile ppVolume;
    }
} // namespace TerraScape.Settings
