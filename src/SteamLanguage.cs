/*
 * When the component is enabled, reads the language Steam reports for the game and stores it in a
 * static field as the game's own language enum.
 */
using Steamworks;
using TerraScape.Settings;
using Terrascape.Steamworks;
using UnityEngine;

namespace Steamworks.Functions {
	// script to sync the games language with steams language
	public class SteamLanguage : MonoBehaviour {
        /// <summary>
        /// Stays null unless Steam is initialized and this is a Steam project, so readers can tell
        /// that no Steam language was read.
        /// </summary>
        public static LocaLanguage? steamLanguage;
		
		private void OnEnable() {
			if (SteamManager.Initialized && SteamManager.IsSteamProject) steamLanguage = ConvertFromSteamLanguage();
		}

		// converts steams language to the games language
		public static LocaLanguage ConvertFromSteamLanguage() {
			// Any language string not listed below falls back to english.
			return SteamApps.GetCurrentGameLanguage() switch {
				"english" => LocaLanguage.english,
				"german" => LocaLanguage.german,
				"french" => LocaLanguage.french,
				"italian" => LocaLanguage.italian,
				"spanish" => LocaLanguage.spanishspain,
				"portuguese" => LocaLanguage.portuguesebrazil,
				"dutch" => LocaLanguage.dutch,
				"polish" => LocaLanguage.polish,
				"russian" => LocaLanguage.russian,
				"japanese" => LocaLanguage.japanese,
				"koreana" => LocaLanguage.korean,
				"schinese" => LocaLanguage.chinesesimple,
				"tchinese" => LocaLanguage.chinesesimple,
				_ => LocaLanguage.english
			};
		}
	}
}
