/*
 * Previews the rewards of the next player level that has any. From the experience of the default
 * theme it finds the current level, then searches upward for the first level whose unlock
 * objective has reward components. It shows that level number and creates one reward widget for
 * each reward under the container. A RebuildOnEnable is registered on the container so the new
 * widgets get laid out. UnlockRewards later switches those widgets to unlocked when it is called
 * with the same level.
 */
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Gameplay;
using static TerraScape.Gameplay.MetaProgression;
using TerraScape.Objectives;
using UnityEngine;
using TerraScape.PlayerProfile;
using TMPro;

namespace TerraScape.UI
{
    public class UpcomingRewardsDisplayer : MonoBehaviour
    {
        [SerializeField] private GameObject rewardsContainer;
        [SerializeField] private UiMetaReward rewardsPrefab;

        [SerializeField] private GameObject levelContainer;
        [SerializeField] private TextMeshProUGUI levelField;

        [SerializeField] private bool autoInitialize = true;

        private UiMetaReward[] uiMetaRewards;

        /// <summary>
        /// Stays -1 until Initialize finds a level with rewards, and UnlockRewards relies on that.
        /// </summary>
        private int unlockLevel = -1;

        /// <summary>
        /// With no current game nothing is subscribed, so Initialize must then be called by hand.
        /// </summary>
        private void Awake()
        {
            if (Game.currentGame == null)
            {
                return;
            }

            if (autoInitialize)
            {
                Game.currentGame.onGameInitializationComplete += Initialize;
            }
        }

        /// <summary>
        /// Each call creates a new set of widgets under the container and replaces the array.
        /// Leaving early before a level is found keeps unlockLevel and the widgets as they were.
        /// </summary>
        public void Initialize()
        {
            if (rewardsPrefab == null || rewardsContainer == null)
                return;

            PlayerConfig playerConfig = Configurations._configs.playerConfig;
            int levelExperience = GetData.PlayerProfile.GetThemeExperience(ThemeType.Default);

            if(!playerConfig.HasNextLevel(levelExperience))
            {
                OnNoRewards();    
                return;
            }

            PlayerConfig.PlayerLevelConfig playerLevelData = playerConfig.GetPlayerLevelData(levelExperience);
            // With no level data the search starts at level 1; otherwise it starts one above the
            // current level. For example, a player at level 4 starts the search at level 5.
            int nextLevel = playerLevelData == null ? 1 : playerLevelData.Level + 1;
            PlayerConfig.PlayerLevelConfig nextCofig = GetNextConfigWithObjective(playerConfig, nextLevel);

            if(nextCofig == null)
            {
                OnNoRewards();    
                return;
            }

            BaseObjective baseObjective = GlobalObjectiveManager.GetPrefabBaseObjectiveByID(nextCofig.UnlockID);
            ObjectiveReward[] rewards = baseObjective.GetComponents<ObjectiveReward>();

            // Stored so that UnlockRewards only acts for this exact level.
            unlockLevel = nextCofig.Level;
            SetLevel(unlockLevel);

            uiMetaRewards = new UiMetaReward[rewards.Length];

            for (int i = 0; i < rewards.Length; i++)
            {
                UiMetaReward uiMetaReward = Instantiate(rewardsPrefab, rewardsContainer.transform);
                uiMetaReward.Initialize(baseObjective.ID, rewards[i], false);
                uiMetaReward.EnableNavigation(false);

                uiMetaRewards[i] = uiMetaReward;
            }

            RebuildOnEnable rebuild = rewardsContainer.GetComponent<RebuildOnEnable>();

            // Holds one slot more than there are rewards: the container comes first, then each
            // widget. For example, 3 rewards give 4 entries, with the container at index 0.
            RectTransform[] rebuildTransforms = new RectTransform[rewards.Length + 1];
            rebuildTransforms[0] = rewardsContainer.GetComponent<RectTransform>();

            for (int i = 0; i < uiMetaRewards.Length; ++i)
            {
                rebuildTransforms[i + 1] = uiMetaRewards[i].GetComponent<RectTransform>();
            }

            if (rebuild == null)
            {
                rebuild = rewardsContainer.AddComponent<RebuildOnEnable>();
            }

            // once, atEndOfFrame and rebuild are all true. So the layout rebuilds now if the
            // container is active, and once more on its next enable.
            rebuild.Set(true, true, true, rebuildTransforms);
        }

        /// <summary>
        /// The method recurses one level at a time past levels without rewards. It returns null at
        /// the first level that has no config, which ends the search at the top of the level table.
        /// </summary>
        private PlayerConfig.PlayerLevelConfig GetNextConfigWithObjective(PlayerConfig playerConfig, int level)
        {
            PlayerConfig.PlayerLevelConfig nextConfig = playerConfig.GetPlayerLevelDataByLevel(level);
            if (nextConfig == null)
            {
                return null;
            }

            bool hasUnlock = HasUnlock(nextConfig);

            if (!hasUnlock)
            {
                return GetNextConfigWithObjective(playerConfig, level + 1);
            }
            else
            {
                return nextConfig;
            }
        }

        /// <summary>
        /// A level counts only if it has a non-empty unlock id, its prefab objective exists and
        /// that prefab carries at least one ObjectiveReward.
        /// </summary>
        private bool HasUnlock(PlayerConfig.PlayerLevelConfig config)
        {
            if(string.IsNullOrEmpty(config.UnlockID))
            {
                return false;
            }

            BaseObjective baseObjective = GlobalObjectiveManager.GetPrefabBaseObjectiveByID(config.UnlockID);
            if (baseObjective == null)
            {
                return false;
            }

            ObjectiveReward[] rewards = baseObjective.GetComponents<ObjectiveReward>();
            if(rewards == null || rewards.Length == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The call is ignored before a successful Initialize (unlockLevel is -1) or when the level
        /// differs from the previewed one.
        /// </summary>
        public void UnlockRewards(int level)
        {
            if (unlockLevel < 0 || unlockLevel != level)
                return;

            for (int i = 0; i < uiMetaRewards.Length; i++)
            {
                uiMetaRewards[i].Unlock(true);
            }
        }

        /// <summary>
        /// The level container is shown only when a level text field is assigned.
        /// </summary>
        private void SetLevel(int level)
        {
            if(levelField == null)
            {
                return;
            }

            levelField.text = level.ToString();
            SetLevelContainter(true);
        }


        private void SetLevelContainter(bool state)
        {
            if(levelContainer == null || levelContainer.activeSelf == state)
            {
                return;
            }

            levelContainer.SetActive(state);
        }


        /// <summary>
        /// Only the level container is hidden; reward widgets from an earlier call stay.
        /// </summary>
        private void OnNoRewards()
        {
            SetLevelContainter(false);
        }
    }
}
