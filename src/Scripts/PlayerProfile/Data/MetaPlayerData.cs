/*
 * Stores a player's persistent profile progress: experience per theme, the chosen title, banner
 * choices and which titles and banners are still flagged as newly unlocked. Level, progress and
 * requirement values are not stored; they are recomputed on each call by passing raw experience to
 * the player config. Per-theme entries are created lazily the first time a theme's experience or
 * last-shown value is written, and until then the getters report zero or false. Title and banner
 * setters raise change events for listeners, adding theme experience invokes onAddExperience, and
 * the other mutators raise nothing.
 */
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Configs.PlayerConfig;

namespace TerraScape.PlayerProfile
{
    [Serializable]
    public class MetaPlayerData
    {
        /// <summary>
        /// One entry per theme, appended by AddTheme on first write; lookups scan linearly and take
        /// the first match.
        /// </summary>
        [SerializeField] List<ThemeLevel> themeLevels = new List<ThemeLevel>();
        [SerializeField] MetaBannerData bannerData = new MetaBannerData();
        /// <summary>
        /// Empty means no title chosen yet; GetCurrentTitle replaces it with the config's default
        /// on first read.
        /// </summary>
        [SerializeField] string titleID = string.Empty;
        /// <summary>
        /// Plain list, so adding the same ID twice keeps both entries and a single remove clears
        /// only one of them.
        /// </summary>
        [SerializeField] List<string> newlyUnlockedTitles = new List<string>();

        public MetaBannerData BannerData => bannerData;

        public event Action OnTitleChanged;
        public event Action OnBannerChanged;

        [Serializable]
        private class ThemeLevel
        {
            [SerializeField] private ThemeType type;
            [SerializeField] private int experience = 0;
            /// <summary>
            /// Experience value the UI last displayed, kept apart from the real total; it is not
            /// clamped.
            /// </summary>
            [SerializeField] private int lastShownExperience = 0;

            public int Level => PlayerConfig.GetCurrentLevel(experience);
            public float Progress => MetaProgression.GetPlayerProfileData().Progress(experience);
            /// <summary>
            /// Computed as next-level requirement minus experience plus current-level requirement;
            /// for example, with 250 experience, a next value of 100 and a current value of 200 it
            /// yields 100 - 250 + 200 = 50.
            /// </summary>
            public int ExperienceRequiredToNextLevel => PlayerConfig.GetNextLevelRequiredExperience(experience) - experience + CurrentLevelRequiredExperience;
            public int PreviousLevelRequiredExperience => PlayerConfig.GetPreviousLevelRequiredExperience(experience);
            public int CurrentLevelRequiredExperience => PlayerConfig.GetCurrentLevelRequiredExperience(experience);

            public int Experience 
            {
                get => experience;
                // Writes are clamped to the config's maximum total, so adding experience past the
                // cap stores the cap; for example, with a cap of 5000, setting 5200 stores 5000.
                set
                {
                    experience = value;
                    int maxTotalExperience = PlayerConfig.GetMaxLevelTotalRequiredExperience();
                    if(experience > maxTotalExperience)
                    {
                        experience = maxTotalExperience;
                    }
                } 
            }

            public int LastShownExperience { get => lastShownExperience; set => lastShownExperience = value; }

            public ThemeType Type => type;
            /// <summary>
            /// Read from the global configs on every access, unlike the cached PlayerConfig
            /// property of the outer class.
            /// </summary>
            private PlayerConfig PlayerConfig => Configurations._configs.playerConfig;

            public ThemeLevel() { }

            public ThemeLevel(ThemeType theme, int level, int experience)
            {
                type = theme;
                // Assigns the field directly and bypasses the clamp; AddTheme passes zero and
                // callers then go through the setter.
                this.experience = experience;
            }

            public override string ToString()
            {
                return Type.ToString() + " " + Level.ToString() + " " + Experience.ToString() + " " + Progress.ToString() + " " + ExperienceRequiredToNextLevel.ToString() + "\n";
            }
        }

        public string GetExperienceLocaID()
        {
            return PlayerConfig.GetExperienceLocaID();
        }

		/// <summary>
		/// Sum of the levels of all stored themes, so a theme that has never received experience
		/// adds nothing.
		/// </summary>
		public int OverallLevel 
		{
			get 
			{
                int level = 0;

                for (int i = 0; i < themeLevels.Count; i++)
                {
                    level += themeLevels[i].Level;
                }

                return level;
			}
		}

		public int GetLevel(int experience)
		{
            return PlayerConfig.GetCurrentLevel(experience);
        }

        /// <summary>
        /// Fraction of the way through the current level: experience above the current level's
        /// total, divided by the config's next-level value, capped at 1. For example, 150
        /// experience with a current total of 100 and a next value of 200 gives 50 / 200 = 0.25.
        /// </summary>
        public float Progress(int experience)
        {
            int currentLevelTotalExperience = PlayerConfig.GetCurrentLevelTotalRequiredExperience(experience);
            int nextLevelTotalExperience = PlayerConfig.GetNextLevelRequiredExperience(experience);

            int remainingExperience = experience - currentLevelTotalExperience;

            if(remainingExperience > nextLevelTotalExperience)
            {
                return 1;
            }

            return (float)remainingExperience / (float)nextLevelTotalExperience;
        }

        /// <summary>
        /// Same calculation as Progress, but the leftover keeps its fraction; only the config
        /// lookups truncate the experience to an int.
        /// </summary>
        public float ProgressPrecise(float experience)
        {
            int currentLevelTotalExperience = PlayerConfig.GetCurrentLevelTotalRequiredExperience((int)experience);
            int nextLevelTotalExperience = PlayerConfig.GetNextLevelRequiredExperience((int)experience);

            float remainingExperience = experience - currentLevelTotalExperience;

            if (remainingExperience > nextLevelTotalExperience)
            {
                return 1;
            }

            return remainingExperience / nextLevelTotalExperience;
        }

        public int GetNextLevelRequiredExperience(int experience)
        {
            return PlayerConfig.GetNextLevelRequiredExperience(experience);
        }

        public int GetNextLevelTotalRequiredExperience(int experience)
        {
            return PlayerConfig.GetNextLevelTotalRequiredExperience(experience);
        }

        public int GetCurrentLevelRequiredExperience(int experience)
        {
            return PlayerConfig.GetCurrentLevelRequiredExperience(experience);
        }

        public int GetCurrentLevelTotalRequiredExperience(int experience)
        {
            return PlayerConfig.GetCurrentLevelTotalRequiredExperience(experience);
        }

        /// <summary>
        /// Writes "gained/needed" for the current level, both counted from the current level's
        /// total; for example, 150 experience between totals of 100 and 300 shows "50/200".
        /// </summary>
        public void SetProgressText(int experience, TextMeshProUGUI progressNumberField)
        {
            if (progressNumberField != null)
            {
                int currentExperienceCount = (experience - GetCurrentLevelTotalRequiredExperience(experience));
                int currentLevelExperience = (GetNextLevelTotalRequiredExperience(experience) - GetCurrentLevelTotalRequiredExperience(experience));
                progressNumberField.text = currentExperienceCount.ToString() + "/" + currentLevelExperience.ToString();
            }
        }

        public void SetProgressText(int experience, TextMeshProUGUI currentField, TextMeshProUGUI targetField)
        {
            if (currentField != null && targetField != null)
            {
                int currentExperienceCount;
                int currentLevelExperience;

                // At the maximum level both fields show the raw total experience, so the display
                // reads as full instead of counting toward a level that doesn't exist.
                if (GetLevel(experience) == GetMaxLevel())
                {
                    currentExperienceCount = experience;
                    currentLevelExperience = experience;
                }
                else
                {
                    currentExperienceCount = (experience - GetCurrentLevelTotalRequiredExperience(experience));
                    currentLevelExperience = (GetNextLevelTotalRequiredExperience(experience) - GetCurrentLevelTotalRequiredExperience(experience));
                }

                currentField.text = currentExperienceCount.ToString();
                targetField.text = currentLevelExperience.ToString();
            }
        }

        public int GetMaxLevel()
        {
            return Configurations._configs.playerConfig.GetMaxLevel();
        }

        public int GetMaxLevelTotalExperience()
        {
            return Configurations._configs.playerConfig.GetMaxLevelTotalRequiredExperience();
        }

        public List<PlayerLevelConfig> GetAllLevels()
        {
            return Configurations._configs.playerConfig.GetAllPlayerLevels();
        }

        #region Theme Level
		/// <summary>
		/// Each theme getter below checks ThemeExists before calling GetTheme, so an unknown theme
		/// returns the stated default and never reaches GetTheme's fallback.
		/// </summary>
		public int GetThemeLevel(ThemeType theme)
		{
			if (ThemeExists(theme))
			{
				return GetTheme(theme).Level;
			}

			return 0;
		}

        public bool ReachedThemeMaxLevel(ThemeType theme)
        {
            if (ThemeExists(theme))
            {
                return GetTheme(theme).Level == GetMaxLevel();
            }

            return false;
        }

        public float GetThemeProgress(ThemeType theme)
		{
			if (ThemeExists(theme))
			{
				return GetTheme(theme).Progress;
			}

			return 0;
		}

		public int GetThemeExperience(ThemeType theme)
		{
			if (ThemeExists(theme))
			{
				return GetTheme(theme).Experience;
			}

			return 0;
		}

        public int GetTheLastShownExperience(ThemeType theme)
        {
            if (ThemeExists(theme))
            {
                return GetTheme(theme).LastShownExperience;
            }

            return 0;
        }

        public int GetThemeCurrentLevelRequiredExperience(ThemeType theme)
        {
            if (ThemeExists(theme))
            {
                return GetTheme(theme).CurrentLevelRequiredExperience;
            }

            return 0;
        }

        public int GetThemePreviousLevelRequiredExperience(ThemeType theme)
        {
            if (ThemeExists(theme))
            {
                return GetTheme(theme).PreviousLevelRequiredExperience;
            }

            return 0;
        }

        public int GetThemeNextLevelRequiredExperience(ThemeType theme)
        {
            if (ThemeExists(theme))
            {
                return GetTheme(theme).ExperienceRequiredToNextLevel;
            }

            return 0;
        }

        /// <summary>
        /// Creates the theme entry on first use; the setter's clamp applies to both paths, and
        /// onAddExperience fires after the change in either case.
        /// </summary>
        public void AddThemeExperience(int experience, ThemeType theme)
        {
            if (ThemeExists(theme))
            {
                GetTheme(theme).Experience += experience;
            }
            else
            {
                ThemeLevel themeLevel = AddTheme(theme);
                themeLevel.Experience = experience;
            }

            onAddExperience?.Invoke();
        }

        /// <summary>
        /// Same create-or-update path as AddThemeExperience, but it replaces the value and raises
        /// no callback.
        /// </summary>
        public void SetThemeExperience(int experience, ThemeType theme)
        {
            if (ThemeExists(theme))
            {
                GetTheme(theme).Experience= experience;
            }
            else
            {
                ThemeLevel themeLevel = AddTheme(theme);
                themeLevel.Experience = experience;
            }
        }

        public void SetThemeLastShownExperience(int experience, ThemeType theme)
        {
            if (ThemeExists(theme))
            {
                GetTheme(theme).LastShownExperience = experience;
            }
            else
            {
                ThemeLevel themeLevel = AddTheme(theme);
                themeLevel.LastShownExperience = experience;
            }
        }

		/// <summary>
		/// If no entry matches, it logs an error and returns the first entry; that access throws
		/// when the list is empty.
		/// </summary>
		private ThemeLevel GetTheme(ThemeType theme)
		{
			for (int i = 0; i < themeLevels.Count; i++)
			{
				if (themeLevels[i].Type == theme)
				{
					return themeLevels[i];
				}
			}

			Debug.LogError(theme.ToString() + " Not Found -> Using Default Theme");
			return themeLevels[0];
		}

		private bool ThemeExists(ThemeType theme)
		{
			for (int i = 0; i < themeLevels.Count; i++)
			{
				if (themeLevels[i].Type == theme)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Appends and returns the new entry; it does not check for an existing one, so callers
		/// test ThemeExists first to avoid duplicates.
		/// </summary>
		private ThemeLevel AddTheme(ThemeType theme)
		{
			themeLevels.Add(new ThemeLevel(theme, 0, 0));
			return themeLevels[themeLevels.Count - 1];
		}
        #endregion

        #region Titles
        public PlayerTitleConfig GetCurrentTitle()
        {
            // Writes the default's ID back into titleID without raising OnTitleChanged, so later
            // reads resolve through GetPlayerTitle.
            if (string.IsNullOrEmpty(titleID))
            {
                PlayerTitleConfig defaultTitle = PlayerConfig.GetDefaultTitle();
                titleID = defaultTitle.ID;
                return defaultTitle;
            }

            return PlayerConfig.GetPlayerTitle(titleID);
        }

        public string GetTitleLocaID(string id)
        {
            return PlayerConfig.GetPlayerTitle(id).LocaID;
        }

        /// <summary>
        /// Stores the ID as given, with no lookup, and then notifies OnTitleChanged listeners.
        /// </summary>
        public void SetTitle(string id)
        {
            titleID = id;
            OnTitleChanged?.Invoke();
        }

        public List<PlayerConfig.PlayerTitleConfig> GetAllTitles()
        {
            return PlayerConfig.GetAllPlayerTitles();
        }

        public void AddNewlyUnlockedTitle(string id)
        {
            newlyUnlockedTitles.Add(id);
        }

        public void RemoveNewlyUnlockedTitle(string id)
        {
            newlyUnlockedTitles.Remove(id);
        }

        public void ClearNewlyUnlockTitles()
        {
            newlyUnlockedTitles.Clear();
        }

        public bool IsNewlyUnlockedTitle(string id)
        {
            if (newlyUnlockedTitles.Contains(id))
            {
                return true;
            }

            return false;
        }
        #endregion

        public string GetBannerToString()
        {
            return BannerData.ToString();
        }

        #region Banners
        public string GetCurrentBannerElementID(PlayerBannerCategoryType type)
        {
            return BannerData.GetCurrentBannderID(type);
        }

        public Color GetCurrentBannerElementColor(PlayerBannerCategoryType type)
        {
            return BannerData.GetCurrentBannerColor(type);
        }

        public List<PlayerBannerCategory> GetPlayerBannerCategories()
        {
            return PlayerConfig.GetPlayerBannerCategories();
        }

        public PlayerBannerCategory GetPlayerBannerCategory(PlayerBannerCategoryType type)
        {
            return PlayerConfig.GetPlayerBannerCategoryByType(type);
        }

        public List<PlayerBannerConfig> GetPlayerBannerConfigs(PlayerBannerCategoryType type)
        {
            return PlayerConfig.GetAllPlayerBannerConfigsByType(type);
        }

        public PlayerBannerConfig GetPlayerBannerConfig(string id, PlayerBannerCategoryType type)
        {
            return PlayerConfig.GetPlayerBannerElement(id, type);
        }

        /// <summary>
        /// Each banner setter forwards to bannerData and then raises OnBannerChanged; the
        /// newly-unlocked banner methods below raise nothing.
        /// </summary>
        public void SetPlayerBannerElement(string id, Color color, PlayerBannerCategoryType type)
        {
            bannerData.UpdateElementData(id, color, type);
            OnBannerChanged?.Invoke();
        }

        public void SetPlayerBannerElement(string id, PlayerBannerCategoryType type)
        {
            bannerData.UpdateElementData(id, type);
            OnBannerChanged?.Invoke();
        }

        public void SetBannerElementColor(Color color, PlayerBannerCategoryType type)
        {
            bannerData.UpdateElementColorData(color, type);
            OnBannerChanged?.Invoke();
        }

        public void SetNewlyUnlockedBannerID(string id)
        {
            BannerData.SetNewlyUnlockedBannerID(id);
        }

        public void RemoveNewlyUnlockedBannerID(string id)
        {
            BannerData.RemoveNewlyUnlockedBannerID(id);
        }

        public void ClearNewlyUnlockedBanners()
        {
            BannerData.ClearNewlyUnlockedBanners();
        }

        public bool IsNewlyUnlockedBanner(string id)
        {
            return BannerData.IsNewlyUnlocked(id);
        }
        #endregion

        /// <summary>
        /// Invoked by AddThemeExperience only; being a public field, any caller can also replace or
        /// clear it.
        /// </summary>
        public Action onAddExperience;

        private PlayerConfig playerConfig;
        /// <summary>
        /// Caches the global player config on first read; a value set here replaces the cache and
        /// is used by the outer class's methods, but not by ThemeLevel.
        /// </summary>
        public PlayerConfig PlayerConfig 
        { 
            get
            { 
                if (playerConfig == null)
                {
                    playerConfig = Configurations._configs.playerConfig;
                }


                return playerConfig;
            }
            set => playerConfig = value;
        }

        /// <summary>
        /// Overall level line followed by one line per theme from ThemeLevel.ToString.
        /// </summary>
        public override string ToString()
        {
            string allThemeInfo = string.Empty;
            allThemeInfo += "Overall Level: " + OverallLevel.ToString() + "\n";
            for(int i = 0; i < themeLevels.Count; i++)
            {
                allThemeInfo += themeLevels[i].ToString();
            }
            return allThemeInfo;
        }
    }
}
