using System;
using TerraScape.Configs;
using TerraScape.Objectives;
using TerraScape.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The main menu's quest log and the player's statistics.</summary>
    public static partial class MainMenuScene
    {
        /// <summary>
        /// The menu's Quests button opens and closes the quest log: a line for each quest (its title, its progress, its mark once completed; a click on the title
        /// shows its details: title, description, progress and its rewards); and in the profile panel a field for each statistic.
        /// </summary>
        private static void CreateQuests(GameObject canvas, GameObject menu)
        {
            GameObject panelObject = new GameObject("QuestPanel", typeof(RectTransform));
            panelObject.transform.SetParent(canvas.transform);
            panelObject.SetActive(false);
            QuestPanel panel = panelObject.AddComponent<QuestPanel>();
            RectTransform content = Rect(panelObject, "content");
            Set(panel, "content", content);
            Set(panel, "registerAsActive", true);
            Set(panel, "selectionType", PanelSelectionType.SearchAndSelectFirst);
            Set(panel, "backActionType", BackActionType.SetContentInactive);
            // the quests one under the other, their details at the right
            Set(panel, "questContainer", Rect(content.gameObject, "questContainer").gameObject.AddComponent<VerticalLayoutGroup>().transform);
            GameObject quest = ButtonPrefab("Quest", typeof(UiQuestObjective));
            TerraScape.Loca.TMPLocalization completed = Child<TerraScape.Loca.TMPLocalization>(quest, "questCompleted");
            Set(completed, "locaId", "ui_quest_completed");
            completed.gameObject.SetActive(false);
            Set(quest.GetComponent<UiQuestObjective>(), "completedElements", new[] { completed.gameObject });
            Set(panel, "questPrefab", quest);
            RectTransform details = Rect(content.gameObject, "details");
            details.localPosition = new Vector3(300f, 0f, 0f);
            Set(panel, "detailsContainer", details.gameObject);
            foreach (string field in new[] { "titleField", "descriptionField", "progressField" })
            {
                Set(panel, field, Child<TextMeshProUGUI>(details.gameObject, field));
            }
            Set(panel, "progressbar", Child<Slider>(details.gameObject, "progressbar"));
            Set(panel, "rewardContainer", Rect(details.gameObject, "rewardContainer"));
            Set(panel, "rewardPrefab", ExperienceRewardPrefab());
            panelObject.SetActive(true);
            Button quests = Child<Button>(menu, "Quests");
            quests.onClick.AddListener(() => panel.SetContentActive(!panel.isActive));

            Transform profile = Get<RectTransform>(canvas.GetComponentInChildren<TerraScape.PlayerProfile.PlayerProfilePanel>(true), "content");
            foreach (GlobalStatType type in Enum.GetValues(typeof(GlobalStatType)))
            {
                GameObject stat = new GameObject("GlobalStat" + type, typeof(RectTransform));
                stat.transform.SetParent(profile, false);
                stat.SetActive(false);
                GlobalStatsDisplay display = stat.AddComponent<GlobalStatsDisplay>();
                Set(display, "textField", Child<TextMeshProUGUI>(stat, type.ToString()));
                Set(display, "globalStatType", type);
                stat.SetActive(true);
            }
        }

        /// <summary>A reward of the quest log: the experience, the title, the card, banner element, feature, special card slot or special card it grants.</summary>
        internal static GameObject ExperienceRewardPrefab()
        {
            GameObject prefab = EngineLoop.CreatePrefab("Reward", typeof(RectTransform), typeof(UiMetaReward));
            UiMetaReward.DisplayReward experience = new UiMetaReward.DisplayReward();
            GameObject container = Rect(prefab, "Experience").gameObject;
            Set(experience, "type", UiMetaReward.DisplayReward.DisplayRewardType.Experience);
            Set(experience, "rewardContainer", container);
            Set(experience, "amountField", Child<TextMeshProUGUI>(container, "rewardExperience"));
            System.Collections.Generic.List<UiMetaReward.DisplayReward> rewards = new System.Collections.Generic.List<UiMetaReward.DisplayReward> { experience };
            foreach (UiMetaReward.DisplayReward.DisplayRewardType type in new[] { UiMetaReward.DisplayReward.DisplayRewardType.Title, UiMetaReward.DisplayReward.DisplayRewardType.Card, UiMetaReward.DisplayReward.DisplayRewardType.BannerFrontElements, UiMetaReward.DisplayReward.DisplayRewardType.Feature, UiMetaReward.DisplayReward.DisplayRewardType.SpecialCardSlot, UiMetaReward.DisplayReward.DisplayRewardType.SpecialCard })
            {
                UiMetaReward.DisplayReward unlock = new UiMetaReward.DisplayReward();
                GameObject unlockContainer = Rect(prefab, type.ToString()).gameObject;
                Set(unlock, "type", type);
                Set(unlock, "rewardContainer", unlockContainer);
                Set(unlock, "textLoca", Child<TerraScape.Loca.TMPLocalization>(unlockContainer, "reward" + type));
                rewards.Add(unlock);
            }
            Set(prefab.GetComponent<UiMetaReward>(), "rewardSettings", rewards);
            return prefab;
        }
    }
}
