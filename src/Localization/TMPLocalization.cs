/*
 * Connects the shared Localization base to a TextMeshProUGUI label, with the same SetLoca and
 * SetParams flow as the input field version. Each overload sets the tag mode, the ID or the tag
 * array, then calls UpdateLoca immediately.
 */
using TMPro;
using UnityEngine;
using TerraScape.Loca;

namespace TerraScape.Loca
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TMPLocalization : Localization<TextMeshProUGUI>
    {
        TextMeshProUGUI _component;
        TextMeshProUGUI component
        {
            get
            {
                // Looked up on first use and cached, so callers need not wait for Awake. A missing
                // component yields null text, and writes to it are ignored.
                if (_component == null)
                {
                    _component = GetComponent<TextMeshProUGUI>();
                }
                return _component;
            }
        }

        /// <summary>
        /// Unlike GetText and SetText, this reads the label's color without a null check.
        /// </summary>
        public Color textColor => component.color;

        protected override string GetText()
        {
            return component == null ? null : component.text;
        }

        protected override void SetText(string text)
        {
            if (component != null)
            {
                component.text = text;
            }
        }

        public override void SetLoca(string loca)
        {
            useTags = false;

            locaId = loca;

            UpdateLoca();
        }

        public override void SetLoca(string loca, LocaTag[] locaParams)
        {
            useTags = true;

            locaId = loca;
            this.locaParams = locaParams;

            UpdateLoca();
        }

        public override void SetParams(LocaTag[] locaParams)
        {
            useTags = true;

            this.locaParams = locaParams;

            UpdateLoca();
        }
    }
}
