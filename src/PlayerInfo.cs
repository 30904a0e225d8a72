/*
 * Provides player-facing identity values. The display name comes from Steam when Steam is
 * initialized for a Steam project and otherwise falls back to the default. The localisation ID of
 * the current profile title is also exposed here.
 */
using System;
using TerraScape.PlayerProfile;
using Terrascape.Steamworks;
using Steamworks;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public static class PlayerInfo
    {
        private static readonly string _defaultName = "Player";
        public static string DefaultName => _defaultName;

        private static MetaPlayerData _metaPlayerData = null;

        public static MetaPlayerData MetaPlayerData
        {
            get {
                // Caches the profile on first access; while MetaProgression returns null, each
                // access asks again.
                if (_metaPlayerData == null)
                {
                    _metaPlayerData = MetaProgression.GetPlayerProfileData();
                }
                return _metaPlayerData;
            }
        }

        public static string GetName()
        {
            return GetSteamName();
        }

        public static string GetSteamName()
        {
            if(SteamManager.Initialized && SteamManager.IsSteamProject)
            {
                var steamName = SteamFriends.GetPersonaName();
                if (!string.IsNullOrEmpty(steamName) && !steamName.Equals("[unknown]"))
                {
                    return steamName;
                }
            }
            
            return _defaultName;
        }

        public static string GetCurrentTitleLocaID()
        {
            // Asks MetaProgression directly instead of using the cached MetaPlayerData, and
            // returns an empty string when no profile exists.
            if (MetaProgression.GetPlayerProfileData() == null)
            {
                return string.Empty;
            }
            return MetaProgression.GetPlayerProfileData().GetCurrentTitle().LocaID;
        }
    }
}
