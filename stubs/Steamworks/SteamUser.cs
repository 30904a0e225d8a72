// Stand-in for Steamworks.NET's SteamUser, SteamApps and SteamUtils (Steamworks.NET): the local user, the game's language (the Steam client's setting, else the system's), the device and its floating keyboard.
using System;
using System.Globalization;

namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return SteamStore.LocalUser;
        }
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage()
        {
            string setting = Environment.GetEnvironmentVariable("TERRASCAPE_STEAM_LANGUAGE");
            if (!string.IsNullOrEmpty(setting))
            {
                return setting;
            }
            CultureInfo culture = CultureInfo.CurrentUICulture;
            switch (culture.TwoLetterISOLanguageName)
            {
                case "de": return "german";
                case "fr": return "french";
                case "it": return "italian";
                case "es": return "spanish";
                case "pt": return culture.Name == "pt-BR" ? "brazilian" : "portuguese";
                case "nl": return "dutch";
                case "pl": return "polish";
                case "ru": return "russian";
                case "ja": return "japanese";
                case "ko": return "koreana";
                case "zh": return culture.Name.Contains("Hant") || culture.Name == "zh-TW" ? "tchinese" : "schinese";
                default: return "english";
            }
        }
    }

    public static class SteamUtils
    {
        public static bool IsSteamRunningOnSteamDeck()
        {
            return Environment.GetEnvironmentVariable("SteamDeck") == "1";
        }

        private static bool s_FloatingGamepadTextInputShown;

        /// <summary>Steam shows its floating keyboard on the Steam Deck.</summary>
        public static bool ShowFloatingGamepadTextInput(EFloatingGamepadTextInputMode eKeyboardMode, int nTextFieldXPosition, int nTextFieldYPosition, int nTextFieldWidth, int nTextFieldHeight)
        {
            s_FloatingGamepadTextInputShown = IsSteamRunningOnSteamDeck();
            return s_FloatingGamepadTextInputShown;
        }

        /// <summary>Closes the floating keyboard, which tells the game by the dismissed callback.</summary>
        public static bool DismissFloatingGamepadTextInput()
        {
            if (!s_FloatingGamepadTextInputShown)
            {
                return false;
            }
            s_FloatingGamepadTextInputShown = false;
            SteamDispatcher.Post(new FloatingGamepadTextInputDismissed_t());
            return true;
        }
    }
}
