/*
 * Labels a button with a map feature's or biome's name and, on click, passes that config object to
 * the given handler. Awake caches the Button, so SetFeature or SetBiome must be called after it;
 * each call adds another click listener.
 */
using TerraScape.Configs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    [RequireComponent(typeof(Button))]
    public class FeatureButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI text;
        private Button button;
        private void Awake()
        {
            button = GetComponent<Button>();
        }
        public void SetFeature(MapFeature feature, System.Action<MapFeature> onButtonClick)
        {
            text.text = feature.Name;
            button.onClick.AddListener(() => onButtonClick?.Invoke(feature));
        }
        public void SetBiome(MapBiome biome, System.Action<MapBiome> onButtonClick)
        {
            text.text = biome.Name;
            button.onClick.AddListener(() => onButtonClick?.Invoke(biome));
        }
    }
}
