/*
 * An asset listing graphics quality presets keyed by Unity quality level, plus default presets per
 * device. Applying a preset sets Unity's quality level and then hands the preset to
 * GraphicSettings' static post-processing hook, so a GraphicSettings instance must already be
 * awake. Every lookup returns the first list entry whose level matches.
 */
using System.Collections.Generic;
using System.Linq;
using TerraScape.EntitySystem;
using UnityEngine;
using UnityEngine.Rendering;

namespace TerraScape.Settings
{
    [CreateAssetMenu(fileName = "GraphicQualities", menuName = "TerraScape/Settings/GraphicQualities", order = 1)]
    public class GraphicQualities : ScriptableObject
    {
        [Header("Quality Settings")]
        [SerializeField] public List<GraphicQuality> qualities = new List<GraphicQuality>();
        [Header("Device specific default qualities")]
        [SerializeField] public List<DefaultDeviceGraphicQuality> defaultDeviceQualities = new List<DefaultDeviceGraphicQuality>();

        [SerializeField] GraphicQualities graphicQualitySettings;
        [SerializeField] AmountSetting[] amountSettings;

        public void SetCurrentQuality(GraphicQuality quality)
        {
            // The second argument lets Unity apply expensive changes, such as anti-aliasing,
            // immediately.
            QualitySettings.SetQualityLevel(quality.qualityLevel, true);
            GraphicSettings.AdaptPostProcessingStatic(quality);
        }

        public void SetCurrentQuality(int qualityLevel)
        {
            QualitySettings.SetQualityLevel(qualityLevel, true);
            // If no preset has this level, FirstOrDefault passes the default value of
            // GraphicQuality on to the post-processing hook.
            GraphicSettings.AdaptPostProcessingStatic(qualities.FirstOrDefault(x => x.qualityLevel == qualityLevel));
        }

        public GraphicQuality GetCurrentQuality()
        {
            int currentLevel = QualitySettings.GetQualityLevel();
            // Maps Unity's active quality level back to its preset. If that level was never
            // listed, the default value of GraphicQuality is returned.
            return qualities.FirstOrDefault(x => x.qualityLevel == currentLevel);
        }

        public GraphicQuality GetQualityLevel(int i)
        {
            GraphicQuality q = qualities.FirstOrDefault(x => x.qualityLevel == i);
            return q;
        }

        /// <summary>
        /// Returns the first entry configured for the device, or null when the device has no entry.
        /// The caller then leaves every setting as it is.
        /// </summary>
        public DefaultDeviceGraphicQuality? GetDefaultSettingsForDevice(CustomDevice device)
        {
            for (int i = 0; i < defaultDeviceQualities.Count; i++)
            {
                if (defaultDeviceQualities[i].device == device)
                {
                    return defaultDeviceQualities[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// An inspector entry pairing a quality level with an amount and a localisation ID.
    /// IsQualityLevel is an exact comparison against the stored level.
    /// </summary>
    [System.Serializable]
    public class AmountSetting
    {
        [SerializeField] string name = string.Empty;
        [SerializeField] int level = 1;
        [SerializeField] int amount = 50;
        [SerializeField] string locaID = string.Empty;

        public int Amount => amount;
        public string LocaID => locaID;

        public bool IsQualityLevel(int level)
        {
            if (level == this.level)
                return true;
            return false;
        }
    }
}
