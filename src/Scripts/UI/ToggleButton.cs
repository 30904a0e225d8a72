/*
 * List button wrapping a Toggle, set up as a localized label for text, a biome or a map feature.
 * It forwards the toggle's on/off changes to a typed callback.
 */
using System;
using TerraScape.Configs;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleButton : MonoBehaviour
    {
        [SerializeField]
        private TMPLocalization loca = null;
        [SerializeField]
        private Image icon = null;

        /// <summary>
        /// Cached in Awake but also fetched again in each setter, because setters can run before
        /// Awake, for example on an object that is not yet active.
        /// </summary>
        private Toggle toggle = null;

        private void Awake()
        {
            toggle = GetComponent<Toggle>();
        }

        public void SetToggleGroup(ToggleGroup toggleGroup)
        {
            if (toggle == null)
            {
                toggle = GetComponent<Toggle>();
            }

            toggle.group = toggleGroup;
        }

        public void SetLocaText(string locaId)
        {
            loca.SetLoca(locaId);
        }

        /// <summary>
        /// Sets the label from the biome type and the icon from the biome image. Each change of the
        /// toggle then reports that biome type and the new state to the callback.
        /// </summary>
        public void SetBiome(MapBiome biome, Action<HexCellBiome, bool> onValueChanged)
        {
            loca.SetLoca(biome.BiomeType.ToLocaId());
            icon.sprite = biome.Image;

            if (toggle == null)
            {
                toggle = GetComponent<Toggle>();
            }

            toggle.onValueChanged.AddListener((isSelected) => 
            {
                onValueChanged?.Invoke(biome.BiomeType, isSelected);
            });
        }

        /// <summary>
        /// Handles a null feature as a "none" entry: it gets a fixed label, keeps its current icon
        /// and reports HexCellFeature.None.
        /// </summary>
        public void SetFeature(MapFeature feature, Action<HexCellFeature, bool> onValueChanged)
        {
            if (toggle == null)
            {
                toggle = GetComponent<Toggle>();
            }

            if (feature != null)
            {
                loca.SetLoca(feature.FeatureType.ToLocaId());
                icon.sprite = feature.Image;
                // The feature is captured by the listener, so each change reports this feature's
                // type together with the new state.
                toggle.onValueChanged.AddListener((isSelected) => 
                {
                    onValueChanged?.Invoke(feature.FeatureType, isSelected);
                });
            }
            else
            {
                loca.SetLoca("[NONE]");
                toggle.onValueChanged.AddListener((isSelected) => 
                {
                    onValueChanged?.Invoke(HexCellFeature.None, isSelected);
                });
            }
        }
    }
}
