/*
 * A dropdown whose option labels are localization keys looked up in the current language. Init
 * fills the options and optionally selects one. UpdateLocas runs on each language change and calls
 * Init again with the stored keys and the current selection, so labels switch language without
 * losing the selection.
 */
using System;
using System.Collections.Generic;
using TerraScape.Settings;
using TerraScape.UI;

namespace TerraScape.Loca
{
    public class LocalizedDropdown : SelectableDropdown
    {
        List<string> optionLocas = new List<string>();

        /// <summary>
        /// Guards the language-change subscription, so calling Init many times subscribes only
        /// once.
        /// </summary>
        bool hasLanguageChangeEvent;

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnDestroy()
        {
            CurrentSettings.languageChangeEvent -= UpdateLocas;
        }

        public void Init(List<string> optionLocas, int selectedIndex = -1, Action<int> onValueChanged = null)
        {
            this.optionLocas = optionLocas;

            // All existing options are replaced, so Init always rebuilds the list from
            // optionLocas.
            options.Clear();
            foreach (var loca in optionLocas)
            {
                string basicString = LocaDB.Get(loca, CurrentSettings.currentLanguage);
                options.Add(new TMPro.TMP_Dropdown.OptionData(basicString));
            }

            // Any negative index keeps the current selection.
            if (selectedIndex > -1)
            {
                value = selectedIndex;
            }

            RefreshShownValue();

            // A new forwarding listener is added on every call. UpdateLocas passes no callback, so
            // the listeners it adds forward to nothing.
            base.onValueChanged.AddListener((value) =>
            {
                onValueChanged?.Invoke(value);
            });

            if (!hasLanguageChangeEvent)
            {
                CurrentSettings.languageChangeEvent -= UpdateLocas;
                CurrentSettings.languageChangeEvent += UpdateLocas;
                hasLanguageChangeEvent = true;
            }
        }

        /// <summary>
        /// Passes the current selection back in so it is kept after the labels are rebuilt.
        /// </summary>
        public void UpdateLocas()
        {
            Init(optionLocas, value);
        }
    }
}
