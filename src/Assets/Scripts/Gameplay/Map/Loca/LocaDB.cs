/*
 * Holds every localized text in a static table keyed by localization key and language. The table
 * is loaded from a semicolon-separated CSV asset before the first scene loads. Lookups fall back
 * from the requested language to a second language and finally to a given text, which by default
 * is the key itself. GetKeyLoca turns an input binding's control path into a lookup key and
 * reports whether any text was found for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LumenWorks.Framework.IO.Csv;
using TerraScape.AddressableUtilities;
using TerraScape.Gameplay;
using TerraScape.Settings;
using UnityEngine;
using UnityEngine.InputSystem;

namespace TerraScape.Loca
{
    public class LocaDB
    {
        private const string locaPath = "Assets/Scripts/Localization/localization.csv";

        /// <summary>
        /// Each load replaces the whole table, so keys missing from a newly loaded file are not
        /// kept.
        /// </summary>
        private static Dictionary<string, Dictionary<LocaLanguage, string>> locaTexts = new Dictionary<string, Dictionary<LocaLanguage, string>>();

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Initialize()
        {
            ReadLocaFile();
        }

        public static void ReadLocaFile(Action callback = null)
        {
            // Both callbacks passed to the loader parse the returned text the same way and replace
            // the table.
            AddressablesHelper.SyncLoadingTextAsset(locaPath, x =>
            {
                locaTexts = ParseXml(x);
            }, x =>
            {
                locaTexts = ParseXml(x);
            });
        }

        /// <summary>
        /// Parses CSV despite the method name. The reader treats the first row as headers, splits
        /// fields on ';', quotes with '"', escapes with '\\' and trims values.
        /// </summary>
        private static Dictionary<string, Dictionary<LocaLanguage, string>> ParseXml(string locaContent)
        {
            Dictionary<string, Dictionary<LocaLanguage, string>> locaTextDictionary = new Dictionary<string, Dictionary<LocaLanguage, string>>();

            StringBuilder debugString = new StringBuilder("Localization lines read:");

            // Create a TextReader from the loaded text
            using (TextReader csvTextReader = new StringReader(locaContent))
            {
                using (CsvReader csvReader = new CsvReader(csvTextReader, true, ';', '"', '\\', '\0', ValueTrimmingOptions.All))
                {
                    while (csvReader.ReadNextRecord())
                    {
                        // Rows with fewer than two fields have no translation and are skipped.
                        if(csvReader.FieldCount >= 2)
                        {
                            string key = csvReader[0];
                            Dictionary<LocaLanguage, string> localizedTexts = new Dictionary<LocaLanguage, string>();

                            debugString.Append("\n- \"" + key + "\": ");

                            for (int i = 1; i < csvReader.FieldCount; i++)
                            {
                                // Columns after the key map to languages by position: column 1 is
                                // (LocaLanguage)0, column 2 is (LocaLanguage)1, and so on. So a
                                // row "ui_save;A;B" stores A for language 0 and B for language 1.
                                LocaLanguage language = (LocaLanguage)(i-1);

                                string text = csvReader[i];
                                localizedTexts[language] = text;

                                debugString.Append("\"" + text + "\" ");
                            }

                            // Rows with an empty key are dropped. If a key appears twice, the
                            // later row replaces the earlier one.
                            if (!string.IsNullOrEmpty(key))
                            {
                                locaTextDictionary[key] = localizedTexts;
                            }
                        }
                    }

                    return locaTextDictionary;
                }
            }
        }

        /// <summary>
        /// The key doubles as the fallback text, so a missing entry shows the raw key on screen.
        /// </summary>
        public static string Get(string key, LocaLanguage lang)
        {
            return Get(key, lang, key, LocaLanguage.english);
        }

        public static string Get(string key, LocaLanguage lang, string fallbackText, LocaLanguage fallbackLang = LocaLanguage.english)
        {
            if (!string.IsNullOrEmpty(key))
            {
                // The key is trimmed before lookup, so " ui_save " finds the same entry as
                // "ui_save".
                key = key.Trim();

                if (locaTexts.ContainsKey(key))
                {
                    string value = "";
                    if (locaTexts[key].ContainsKey(lang))
                    {
                        value = locaTexts[key][lang];
                    }
                    else if (locaTexts[key].ContainsKey(fallbackLang))
                    {
                        value = locaTexts[key][fallbackLang];
                    }

                    // An entry that exists but is empty in both languages also returns
                    // fallbackText.
                    if (!string.IsNullOrEmpty(value))
                        return value;
                }
            }

            return fallbackText;
        }

        public static bool GetKeyLoca(InputBinding binding, string fallbackString, out string value)
        {
            string path = string.Empty;

            // Uses the path from InvertMouseKeybind when that call returns true. Otherwise it
            // takes the override path if one is set, else the effective path.
            if (!TerraScape.Gameplay.PlayerInput.InvertMouseKeybind(binding, out path))
            {
                if (binding.hasOverrides)
                {
                    path = binding.overridePath;
                }
                else
                {
                    path = binding.effectivePath;
                }
            }

            // Paths are lower-cased, so CSV keys for bindings must be written in lower case.
            path = path.ToLower();

            if (path == "" || string.IsNullOrEmpty(path))
                path = fallbackString;

            // Returns false when the lookup gives back the path itself, which is what Get returns
            // when no text is stored for it.
            value = Get(path, CurrentSettings.currentLanguage);

            if (value == path)
                return false;
            else
                return true;
        }
    }
}
