/*
 * Swaps the fallback font lists of TextMesh Pro font assets to match the current language. At
 * Start and on every language change event it reads the language. For each configured font asset
 * it then assigns the fallback table of the first entry for that language, or the default table
 * when no entry matches. OnDestroy removes the subscription made in Start.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Settings;
using TMPro;
using UnityEngine;


namespace TerraScape.Loca
{
    /// <summary>
    /// This component handles Loca related tasks and events
    /// </summary>
    public class Localizer : MonoBehaviour
    {
        /// <summary>
        /// One entry per font asset to adjust; each entry holds a default fallback list and any
        /// number of per-language lists.
        /// </summary>
        [SerializeField, ArrayElementTitle("fontAssetsToAdjust")] List<FallbackFontAdjustments> fallbackFontAdjustments;

        void Start()
        {
            // The language is applied once before subscribing, so the fonts match even if no
            // change event ever fires.
            LocaLanguage locaLanguage = CurrentSettings.ReadCurrentLanguage();

            AdjustFallbackFonts(locaLanguage);
            CurrentSettings.languageChangeEvent += OnLanguageChange;
        }

        void OnDestroy()
        {
            CurrentSettings.languageChangeEvent -= OnLanguageChange;
        }

        void OnLanguageChange()
        {
            LocaLanguage locaLanguage = CurrentSettings.ReadCurrentLanguage();

            AdjustFallbackFonts(locaLanguage);
        }

        void AdjustFallbackFonts(LocaLanguage language)
        {
            for (int i = 0; i < fallbackFontAdjustments.Count; i++)
            {
                bool isLanguageSpecificFontMissing = true;

                for (int j = 0; j < fallbackFontAdjustments[i].languageSpecificFallbackFonts.Length; j++)
                {
                    if (fallbackFontAdjustments[i].languageSpecificFallbackFonts[j].language == language)
                    {
                        // The list reference itself is assigned to the font asset. The first
                        // matching language wins, because the break skips any later entries for
                        // the same language.
                        fallbackFontAdjustments[i].fontAssetsToAdjust.fallbackFontAssetTable = fallbackFontAdjustments[i].languageSpecificFallbackFonts[j].fallbackFontAssetTable;
                        isLanguageSpecificFontMissing = false;
                        break;
                    }
                }

                // Falling back to the default list here also undoes a previous language's table
                // when switching to a language that has no entry.
                if (isLanguageSpecificFontMissing)
                {
                    fallbackFontAdjustments[i].fontAssetsToAdjust.fallbackFontAssetTable = fallbackFontAdjustments[i].fallbackFontAssetTableDefault;
                }
            }
        }

        [System.Serializable]
        private struct FallbackFontAdjustments
        {
            [SerializeField] public TMP_FontAsset fontAssetsToAdjust;

            [SerializeField] public List<TMP_FontAsset> fallbackFontAssetTableDefault;

            [SerializeField, ArrayElementTitle("language")] 
            public FallbackFonts[] languageSpecificFallbackFonts;
        }

        [System.Serializable]
        private struct FallbackFonts
        {
            [SerializeField] public LocaLanguage language;

            [SerializeField] public List<TMP_FontAsset> fallbackFontAssetTable;
        }
    }
}
