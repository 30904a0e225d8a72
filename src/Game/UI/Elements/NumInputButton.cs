/*
 * Binds a TMP input field, a localized label and an icon to one building, extra card or map
 * ranking. Whenever the field changes, it reports the text to callers as an integer keyed by that
 * item. Each Set or Add call adds another listener without removing earlier ones, so binding the
 * same button twice fires both callbacks.
 */
using TerraScape.Configs;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class NumInputButton : MonoBehaviour
    {
        [SerializeField] private TMPLocalization loca;
        [SerializeField] private Image           icon;
        [SerializeField] public  TMPro.TMP_InputField   input;

        public void SetBuilding(Building building, string value, System.Action<BuildingType, int> onValueChanged)
        {
            this.loca.SetLoca(building.BuildingLoca);
            this.icon.sprite = building.Image;
            // Text is set before the listener is added, so this initial value does not reach this
            // call's callback.
            this.input.text  = value;
            this.input.onValueChanged.AddListener((text) => onValueChanged?.Invoke(building.BuildingType, GetValueAsInt()));
        }

        public void SetExtra(ExtraCard extra, string value, System.Action<ExtraCardType, int> onValueChanged)
        {
            loca.SetLoca(extra.CardLoca);
            icon.sprite     = extra.Image;
            input.text      = value;

            input.onValueChanged.AddListener((text) => onValueChanged?.Invoke(extra.CardType, GetValueAsInt()));
        }
        public void SetMapRanking(MapRanking ranking, string value, System.Action<MapRanking, int> onValueChanged)
        {
            loca.SetLoca(ranking.ToLocaId());
            input.text = value;

            input.onValueChanged.AddListener((text) => onValueChanged?.Invoke(ranking, GetValueAsInt()));
        }

        /// <summary>
        /// Returns 0 for text that is not a valid int: "" and "12a" give 0, "-5" gives -5, and
        /// "99999999999" overflows and gives 0.
        /// </summary>
        public int GetValueAsInt()
        {
            int intValue = 0;
            int.TryParse(input.text, out intValue);
            return intValue;
        }

        public void SetInputValue(string value)
        {
            this.input.text = value;
        }

        public void SetLoca(string locaId)
        {
            loca.SetLoca(locaId);
        }

        public void SetImage(Sprite image)
        {
            this.icon.sprite = image;
            // A null sprite hides the icon's GameObject instead of showing an empty image.
            this.icon.gameObject.SetActive(image != null);
        }

        public void AddOnValueChangedCallback(System.Action<string> onValueChanged)
        {
            this.input.onValueChanged.AddListener((value) => onValueChanged?.Invoke(value));
        }

        public void AddOnValueChangedCallback(System.Action<int> onValueChanged)
        {
            this.input.onValueChanged.AddListener((value) => onValueChanged?.Invoke(GetValueAsInt()));
        }

        public void SetLocaText(string locaId)
        {
            loca.SetLoca(locaId);
        }
    }
}
