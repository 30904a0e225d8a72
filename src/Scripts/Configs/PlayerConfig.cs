using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class PlayerConfig
    {
        public enum PlayerBannerCategoryType
        {
            None,
            BackgroundShape,
            Pattern,
            Symbol,
            Border,
            Flag
        }

        [Serializable]
        public class PlayerLevelConfig
        {
            public int Level;
            public int RequiredExperience;
            public string UnlockID;
        }

        [Serializable]
        public class PlayerTitleConfig
        {
            public string Name;
            public string ID;
            public string LocaID;
            public string UnlockID;

            public PlayerTitleConfig()
            {
            }

            public PlayerTitleConfig(string name, string id, string locaID, ObjectiveUnlockID unlockID)
            {
                Name = name;
                ID = id;
                LocaID = locaID;
                UnlockID = unlockID != null ? unlockID.ID : null;
            }
        }

        [Serializable]
        public class PlayerBannerConfig
        {
            public string ID;
            public string LocaID;
            public Sprite Image;
            public Texture2D Texture;
            public bool IsHidden;
            public string UnlockID;
        }

        [Serializable]
        public class PlayerBannerCategory
        {
            public PlayerBannerCategoryType Type;
            public List<Color> Colors = new List<Color>();
            public int DefaultBannerArrayElementIndex;
            public List<PlayerBannerConfig> PlayerBannerConfigs = new List<PlayerBannerConfig>();
        }

        public string ExperienceLocaID;
        public List<PlayerLevelConfig> levels = new List<PlayerLevelConfig>();
        public List<PlayerTitleConfig> titles = new List<PlayerTitleConfig>();
        public string defaultTitleID;
        public List<PlayerBannerCategory> bannerCategories = new List<PlayerBannerCategory>();
        public AudioClip expCountEndedClip;
        public float expCountEndedVolume = 1f;
        public AudioClip playerProgressExpCountClip;
        public float playerProgressExpCountVolume = 1f;
        public AudioClip playerLevelUpClip;
        public float playerLevelUpVolume = 1f;
        public AudioClip scoreCountClip;
        public float scoreCountVolume = 1f;
        public AudioClip selectBannerElementClip;
        public float selectBannerElementVolume = 1f;
        public AudioClip playerRewardEarnedClip;
        public float playerRewardEarnedVolume = 1f;

        public string GetExperienceLocaID()
        {
            return ExperienceLocaID;
        }

        public List<PlayerLevelConfig> GetAllPlayerLevels()
        {
            return levels;
        }

        public int GetMaxLevel()
        {
            return levels.Count > 0 ? levels[levels.Count - 1].Level : 0;
        }

        public int GetMaxLevelTotalRequiredExperience()
        {
            return GetTotalRequiredExperience(levels.Count - 1);
        }

        public int GetCurrentLevel(int experience)
        {
            int index = GetCurrentLevelIndex(experience);
            return index >= 0 ? levels[index].Level : 0;
        }

        public bool HasNextLevel(int experience)
        {
            return GetCurrentLevelIndex(experience) < levels.Count - 1;
        }

        public PlayerLevelConfig GetPlayerLevelData(int experience)
        {
            int index = GetCurrentLevelIndex(experience);
            return index >= 0 ? levels[index] : null;
        }

        public PlayerLevelConfig GetPlayerLevelDataByLevel(int level)
        {
            return levels.Find(x => x.Level == level);
        }

        public int GetCurrentLevelRequiredExperience(int experience)
        {
            return GetTotalRequiredExperience(GetCurrentLevelIndex(experience));
        }

        public int GetCurrentLevelTotalRequiredExperience(int experience)
        {
            return GetTotalRequiredExperience(GetCurrentLevelIndex(experience));
        }

        public int GetPreviousLevelRequiredExperience(int experience)
        {
            return GetTotalRequiredExperience(GetCurrentLevelIndex(experience) - 1);
        }

        public int GetNextLevelRequiredExperience(int experience)
        {
            int next = Mathf.Min(GetCurrentLevelIndex(experience) + 1, levels.Count - 1);
            return next >= 0 ? levels[next].RequiredExperience : 0;
        }

        public int GetNextLevelTotalRequiredExperience(int experience)
        {
            return GetTotalRequiredExperience(Mathf.Min(GetCurrentLevelIndex(experience) + 1, levels.Count - 1));
        }

        public List<PlayerTitleConfig> GetAllPlayerTitles()
        {
            return titles;
        }

        public PlayerTitleConfig GetDefaultTitle()
        {
            PlayerTitleConfig title = GetPlayerTitle(defaultTitleID);
            return title ?? (titles.Count > 0 ? titles[0] : null);
        }

        public PlayerTitleConfig GetPlayerTitle(string id)
        {
            return titles.Find(x => x.ID == id);
        }

        public List<PlayerBannerCategory> GetPlayerBannerCategories()
        {
            return bannerCategories;
        }

        public PlayerBannerCategory GetPlayerBannerCategoryByType(PlayerBannerCategoryType type)
        {
            return bannerCategories.Find(x => x.Type == type);
        }

        public List<PlayerBannerConfig> GetAllPlayerBannerConfigsByType(PlayerBannerCategoryType type)
        {
            PlayerBannerCategory category = GetPlayerBannerCategoryByType(type);
            return category != null ? category.PlayerBannerConfigs : new List<PlayerBannerConfig>();
        }

        public PlayerBannerConfig GetPlayerBannerElement(string id, PlayerBannerCategoryType type)
        {
            List<PlayerBannerConfig> configs = GetAllPlayerBannerConfigsByType(type);
            PlayerBannerConfig config = configs.Find(x => x.ID == id);
            if (config == null)
            {
                PlayerBannerCategory category = GetPlayerBannerCategoryByType(type);
                if (category != null && category.DefaultBannerArrayElementIndex >= 0 && category.DefaultBannerArrayElementIndex < configs.Count)
                {
                    config = configs[category.DefaultBannerArrayElementIndex];
                }
            }
            return config;
        }

        public AudioClip GetExpCountEndedClip(out float volume)
        {
            volume = expCountEndedVolume;
            return expCountEndedClip;
        }

        public AudioClip GetPlayerProgressExpCountClip(out float volume)
        {
            volume = playerProgressExpCountVolume;
            return playerProgressExpCountClip;
        }

        public AudioClip GetPlayerLevelUpClip(out float volume)
        {
            volume = playerLevelUpVolume;
            return playerLevelUpClip;
        }

        public AudioClip GetScoreCountClip(out float volume)
        {
            volume = scoreCountVolume;
            return scoreCountClip;
        }

        public AudioClip GetSelectBannerElementClip(out float volume)
        {
            volume = selectBannerElementVolume;
            return selectBannerElementClip;
        }

        public AudioClip GetPlayerRewardEarnedClip(out float volume)
        {
            volume = playerRewardEarnedVolume;
            return playerRewardEarnedClip;
        }

        private int GetCurrentLevelIndex(int experience)
        {
            int index = -1;
            int total = 0;
            for (int i = 0; i < levels.Count; i++)
            {
                total += levels[i].RequiredExperience;
                if (total > experience)
                {
                    break;
                }
                index = i;
            }
            return index;
        }

        private int GetTotalRequiredExperience(int index)
        {
            int total = 0;
            for (int i = 0; i <= index && i < levels.Count; i++)
            {
                total += levels[i].RequiredExperience;
            }
            return total;
        }
    }
}
