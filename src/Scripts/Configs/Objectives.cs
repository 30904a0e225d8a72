using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class Objectives
    {
        public enum ObjectiveIconType
        {
            None,
            Normal,
            Tier,
            Bronze,
            Silver,
            Gold,
            Success
        }

        [Serializable]
        public class ObjectiveIconSetting
        {
            public ObjectiveIconType type;
            public Sprite icon;
            public Color iconColor = Color.white;
        }

        [Serializable]
        public class GlobalStat
        {
            public GlobalStatType type;
            public string Name;
            public string StatID;
        }

        public List<GameEventSetting> settings = new List<GameEventSetting>();
        public List<ObjectiveIconSetting> iconSettings = new List<ObjectiveIconSetting>();
        public List<GlobalStat> globalStats = new List<GlobalStat>();
        public AudioClip mapGoalCompletedClip;
        public AudioClip unlockMapGoalCompletedClip;
        public AudioClip questCompletedClip;
        public float completedVolume = 1f;

        [NonSerialized] private Dictionary<string, GameEventSetting> settingsByID;

        public void InitData()
        {
            settingsByID = new Dictionary<string, GameEventSetting>();
            foreach (GameEventSetting setting in settings)
            {
                if (!string.IsNullOrEmpty(setting.ID))
                {
                    settingsByID[setting.ID] = setting;
                }
            }
        }

        public List<GameEventSetting> GetAllSettings()
        {
            return settings;
        }

        public GameEventSetting GetSettingByID(string id)
        {
            if (settingsByID == null)
            {
                InitData();
            }
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            return settingsByID.TryGetValue(id, out GameEventSetting setting) ? setting : null;
        }

        public ObjectiveIconSetting GetObjectiveIconSetting(ObjectiveIconType iconType)
        {
            return iconSettings.Find(x => x.type == iconType) ?? new ObjectiveIconSetting { type = iconType };
        }

        public GlobalStat GetGlobalStatByType(GlobalStatType statType)
        {
            return globalStats.Find(x => x.type == statType);
        }

        public List<GlobalStat> GetAllGlobalStats()
        {
            return globalStats;
        }

        public AudioClip GeMapGoatCompletedAudioClip()
        {
            return mapGoalCompletedClip;
        }

        public AudioClip GetUnlockMapGoalCompletedAudioClip()
        {
            return unlockMapGoalCompletedClip;
        }

        public AudioClip GetQuestCompletedAudioClip()
        {
            return questCompletedClip;
        }

        public float GetCompletedVolume()
        {
            return completedVolume;
        }
    }
}
