/*
 * Maps the operating system language reported by Unity to the game's LocaLanguage value. Any
 * language not listed falls back to English.
 */
using LumenWorks.Framework.IO.Csv;
using UnityEngine;

namespace TerraScape.Settings
{
    public static class LanguageSettings
    {
        public static LocaLanguage ConvertFromSystemLanguage()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.English:
                    return LocaLanguage.english;
                case SystemLanguage.German:
                    return LocaLanguage.german;
                case SystemLanguage.French:
                    return LocaLanguage.french;
                case SystemLanguage.Italian:
                    return LocaLanguage.italian;
                // Each generic system language maps to a single regional variant: Spanish to Spain
                // and Portuguese to Brazil.
                case SystemLanguage.Spanish:
                    return LocaLanguage.spanishspain;
                case SystemLanguage.Portuguese:
                    return LocaLanguage.portuguesebrazil;
                case SystemLanguage.Dutch:
                    return LocaLanguage.dutch;
                case SystemLanguage.Polish:
                    return LocaLanguage.polish;
                case SystemLanguage.Russian:
                    return LocaLanguage.russian;
                case SystemLanguage.Japanese:
                    return LocaLanguage.japanese;
                case SystemLanguage.Korean:
                    return LocaLanguage.korean;
                // All three Chinese system values, including Traditional, map to simplified
                // Chinese.
                case SystemLanguage.Chinese:
                    return LocaLanguage.chinesesimple;
                case SystemLanguage.ChineseSimplified:
                    return LocaLanguage.chinesesimple;
                case SystemLanguage.ChineseTraditional:
                    return LocaLanguage.chinesesimple;
                // Unlisted languages, including Unknown, leave the switch here and fall through to
                // the English return below.
                default:
                    break;
            }

            return LocaLanguage.english;
        }
    }
}
