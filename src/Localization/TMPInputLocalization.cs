/*
 * Connects the shared Localization base to an InputFieldExtended by reading and writing its text.
 * Each SetLoca and SetParams overload sets the tag mode, the ID or the tag array, then calls
 * UpdateLoca at once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Loca
{
    [RequireComponent(typeof(InputFieldExtended))]
    public class TMPInputLocalization : Localization<InputFieldExtended>
    {
        InputFieldExtended _component;

        InputFieldExtended component
        {
            get
            {
                // Fetched lazily and cached. When the component is absent, GetText returns null
                // and SetText does nothing.
                if (_component == null)
                {
                    _component = GetComponent<InputFieldExtended>();
                }
                return _component;
            }
        }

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
            // Turning tags off leaves the earlier locaParams in place. SetParams keeps the current
            // locaId while switching tags back on.
            useTags = false;

            locaId = loca;

            UpdateLoca();
        }
        public override void SetLoca(string loca, LocaTag[] locaTags)
        {
            useTags = true;

            locaId = loca;
            locaParams = locaTags;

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
