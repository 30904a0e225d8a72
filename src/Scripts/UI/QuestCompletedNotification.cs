/*
 * Fills and shows the quest-completed notification. It sets the quest title, the icon and a joined
 * rewards line from the objective, plays the configured completion sound on the UI audio channel,
 * then hands the hide callback to the base notification display.
 */
using UnityEngine;
using UnityEngine.UI;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Loca;
using TMPro;
using TerraScape.Objectives;

namespace TerraScape.UI
{
    public class QuestCompletedNotification : Notification
    {
        [SerializeField] Image icon;
        [SerializeField] TMPLocalization questTitleLocafield;
        [SerializeField] TextMeshProUGUI rewardsTextfield;

        public void Show(QuestCompletedNotificationData data, System.Action onHideCallback)
        {
            ActivateContent(true, null, true);

            questTitleLocafield.SetLoca(data.questObjective.GetTitle);

            icon.gameObject.SetActive(data.questObjective != null);
            icon.gameObject.SetActive(true);
            icon.sprite = data.questObjective.GetIcon;

            rewardsTextfield.text = GetRewards(data.questObjective);

            var objectivesConfigs = Configurations._configs.objectives;
            AudioSystem.Spawn2DSourceOneShot(objectivesConfigs.GetQuestCompletedAudioClip(), objectivesConfigs.GetCompletedVolume(), AudioChannel.UI, true);

            ShowNotification(onHideCallback);
        }

        /// <summary>
        /// Joins the display strings of the rewards with ", " (two rewards give "A, B") and
        /// resolves static loca tags once on the whole joined line; an objective with no rewards
        /// gives an empty string.
        /// </summary>
        private string GetRewards(QuestObjective questObjective)
        {
            string log = string.Empty;

            ObjectiveReward[] rewards = questObjective.GetRewards;

            for (int i = 0; i < rewards.Length; i++)
            {
                if (i > 0)
                {
                    log += ", ";
                }

                log += rewards[i].GetRewardDisplayString;
            }

            log = LocaTags.ReplaceStaticTags(log);

            return log;
        }
    }
}
