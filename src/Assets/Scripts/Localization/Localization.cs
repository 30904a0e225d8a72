/*
 * Base for components that show a localized text on some UI component T. The text is refreshed on
 * Start, on enable, on inspector validation and whenever the language changes. A loca id can
 * contain several keys: it is split into lines and then into words, each word is looked up
 * separately, and the results are joined back together. Subclasses supply SetText and the SetLoca
 * and SetParams overloads, and the tag-processing path is used when useTags is set.
 */
using System.Text.RegularExpressions;
using TerraScape.Settings;
using UnityEngine;

namespace TerraScape.Loca
{
    public abstract class Localization<T> : MonoBehaviour where T : Component
    {
        [SerializeField] protected string locaId;
        /// <summary>
        /// When set, lines that are empty or hold only whitespace and all carriage returns are
        /// removed from the final text.
        /// </summary>
        [SerializeField] protected bool removeEmptyLines;

        protected bool useTags;

        protected string locaText;
        /// <summary>
        /// Tags applied in array order to the looked-up text when useTags is set.
        /// </summary>
        protected LocaTag[] locaParams;

        void Awake()
        {
            // Removing the handler before adding it means repeated Awake calls leave only one
            // subscription.
            CurrentSettings.languageChangeEvent -= UpdateLoca;
            CurrentSettings.languageChangeEvent += UpdateLoca;
        }

        void Start()
        {
            UpdateLoca();
        }

        void OnEnable()
        {
            UpdateLoca();
        }

        /// <summary>
        /// Runs in the editor when inspector values change, so edits to the loca id are shown right
        /// away.
        /// </summary>
        void OnValidate()
        {
            UpdateLoca();
        }

        void OnDestroy()
        {
            CurrentSettings.languageChangeEvent -= UpdateLoca;
        }

        /// <summary>
        /// Updates the localization based on current settings
        /// </summary>
        public void UpdateLoca()
        {
            if (useTags)
                UpdateParamsLoca();
            else
                UpdateSimpleLoca();
        }

        /// <summary>
        /// Simple loca returns only text
        /// </summary>
        private void UpdateSimpleLoca()
        {
            locaText = GetLocalizedText(locaId);

            locaText = LocaTags.ReplaceStaticTags(locaText);

            SetText(locaText);
        }

        /// <summary>
        /// Versatile loca returns LocaTag
        /// </summary>
        private void UpdateParamsLoca()
        {
            // A null locaId yields an empty text, and the tags are not applied in that case.
            string newText = "";

            if (locaId != null)
            {
                newText = GetLocalizedText(locaId);

                if (locaParams != null)
                {
                    // Each tag works on the output of the previous one, so the order of tags can
                    // change the result.
                    foreach (var tag in locaParams)
                    {
                        newText = tag.ProcessText(newText);
                    }
                }
            }

            locaText = newText;

            locaText = LocaTags.ReplaceStaticTags(locaText);

            SetText(locaText);
        }

        public abstract void SetLoca(string loca);

        public abstract void SetLoca(string loca, LocaTag[] locaTags);

        public abstract void SetParams(LocaTag[] locaParams);

        protected abstract string GetText();

        protected abstract void SetText(string text);

        /// <summary>
        /// Builds the text word by word. For example, "ui_a ui_b\nplain" gives Get("ui_a") + " " +
        /// Get("ui_b") + "\n" + Get("plain"). Words with no entry stay unchanged because Get falls
        /// back to the key.
        /// </summary>
        private string GetLocalizedText(string locaId)
        {
            string locaText = "";

            if (locaId != null)
            {
                string[] multipleLinesSplit = locaId.Split('\n');

                if(multipleLinesSplit.Length > 0)
                {
                    for (int j = 0; j < multipleLinesSplit.Length; j++)
                    {
                        string subLocaText = "";
                        // Double spaces produce empty words. Get returns "" for those, so the
                        // original spacing is kept.
                        string[] spaceSplit = multipleLinesSplit[j].Split(' ');

                        if (spaceSplit.Length > 1)
                        {
                            for (int i = 0; i < spaceSplit.Length; i++)
                            {
                                if (i > 0)
                                    subLocaText += " ";

                                subLocaText += LocaDB.Get(spaceSplit[i], CurrentSettings.currentLanguage);
                            }
                        }
                        else
                        {
                            // A line with no spaces is looked up whole, and Get trims it first.
                            subLocaText = LocaDB.Get(multipleLinesSplit[j], CurrentSettings.currentLanguage);
                        }

                        if (j > 0)
                            locaText += "\n";

                        locaText += subLocaText;
                    }
                }
                else
                {
                    string[] spaceSplit = locaText.Split(' ');

                    if (spaceSplit.Length > 1)
                    {
                        for (int i = 0; i < spaceSplit.Length; i++)
                        {
                            if (i > 0)
                                locaText += " ";

                            locaText += LocaDB.Get(spaceSplit[i], CurrentSettings.currentLanguage);
                        }
                    }
                    else
                    {
                        locaText = LocaDB.Get(locaId, CurrentSettings.currentLanguage);
                    }
                }

                // For example, "Line1\n\nLine2" becomes "Line1\nLine2", and trailing whitespace is
                // trimmed after that.
                if (removeEmptyLines)
                {
                    // Use regular expression to ignore empty lines
                    locaText = Regex.Replace(locaText, @"^\s*$\n|\r", string.Empty, RegexOptions.Multiline).TrimEnd();
                }
            }
            
            return locaText;
        }
    }
}
