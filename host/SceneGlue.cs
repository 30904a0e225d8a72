using System;
using System.Collections;
using System.Reflection;
using Steamworks.Functions;
using Terrascape.Steamworks;
using TerraScape.Loca;
using TerraScape.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The language and Steam glue of the scenes: the Steam language, the Steam functions manager, the fonts per language, the canvas scale.</summary>
    public static class SceneGlue
    {
        /// <summary>The Steam object's language component (the Steam language becomes the default language) and the Steam functions manager beside it.</summary>
        public static void Steam(GameObject steam)
        {
            steam.AddComponent<SteamLanguage>();
            new GameObject("Steam Functions Manager").AddComponent<SteamFunctionsManager>();
        }

        /// <summary>A plain text label on the control, localised in the current language.</summary>
        public static void Label(GameObject control, string locaId)
        {
            GameObject label = new GameObject("label", typeof(RectTransform));
            label.transform.SetParent(control.transform, false);
            label.SetActive(false);
            label.AddComponent<Text>();
            Set(label.AddComponent<TextLocalization>(), "locaId", locaId);
            label.SetActive(true);
        }

        /// <summary>The input field opens Steam's floating keyboard when it is selected (on the Steam Deck).</summary>
        public static void SteamKeyboard(TMP_InputField field)
        {
            SteamKeyboardOverlayHelper helper = field.gameObject.AddComponent<SteamKeyboardOverlayHelper>();
            field.onSelect.AddListener(text => helper.ShowFloatingOverlay());
        }

        /// <summary>The scene canvas scales with the resolution and the UI scale setting.</summary>
        public static void Canvas(GameObject canvas)
        {
            canvas.AddComponent<CanvasScaler>();
            Set(canvas.AddComponent<ResolutionDependentCanvasScaler>(), "setResolutionDependentScaleFactorAtStart", true);
        }

        /// <summary>The game's font, whose fallback fonts the Localizer sets (the stand-in's texts draw nothing and hold no font).</summary>
        public static TMP_FontAsset Font { get; private set; }

        /// <summary>
        /// The scene's Localizer: the game's font takes the Japanese, Korean or Chinese fallback font in that language,
        /// no fallback font in the others.
        /// </summary>
        public static void Localizer(GameObject parent)
        {
            if (Font == null)
            {
                Font = ScriptableObject.CreateInstance<TMP_FontAsset>();
                Font.name = "TerraScape SDF";
            }
            TMP_FontAsset font = Font;
            Type adjustmentType = typeof(Localizer).GetNestedType("FallbackFontAdjustments", BindingFlags.NonPublic);
            Type fontsType = typeof(Localizer).GetNestedType("FallbackFonts", BindingFlags.NonPublic);
            LocaLanguage[] languages = { LocaLanguage.japanese, LocaLanguage.korean, LocaLanguage.chinesesimple };
            string[] fonts = { "NotoSansJP SDF", "NotoSansKR SDF", "NotoSansSC SDF" };
            Array perLanguage = Array.CreateInstance(fontsType, languages.Length);
            for (int i = 0; i < languages.Length; i++)
            {
                TMP_FontAsset fallback = ScriptableObject.CreateInstance<TMP_FontAsset>();
                fallback.name = fonts[i];
                object entry = Activator.CreateInstance(fontsType);
                fontsType.GetField("language").SetValue(entry, languages[i]);
                fontsType.GetField("fallbackFontAssetTable").SetValue(entry, new System.Collections.Generic.List<TMP_FontAsset> { fallback });
                perLanguage.SetValue(entry, i);
            }
            object adjustment = Activator.CreateInstance(adjustmentType);
            adjustmentType.GetField("fontAssetsToAdjust").SetValue(adjustment, font);
            adjustmentType.GetField("fallbackFontAssetTableDefault").SetValue(adjustment, new System.Collections.Generic.List<TMP_FontAsset>());
            adjustmentType.GetField("languageSpecificFallbackFonts").SetValue(adjustment, perLanguage);
            IList adjustments = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(adjustmentType));
            adjustments.Add(adjustment);
            GameObject localizer = new GameObject("Localizer");
            localizer.transform.SetParent(parent.transform, false);
            Set(localizer.AddComponent<Localizer>(), "fallbackFontAdjustments", adjustments);
        }
    }
}
