/*
 * Drives the quest list panel. Objective UI entries are instantiated into questContainer and
 * tracked in questObjectives. The detail area shows the title, description, progress, icon and
 * rewards of whichever DisplayedObjective was last passed to UpdateDetails. The static Instance
 * and CreateQuest let other code add entries without holding a reference. SortObjectives reorders
 * the entries in the hierarchy, and layout rebuilding is deferred through a coroutine.
 */
using System.Collections.Generic;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Objectives;
using TerraScape.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape {
    public class QuestPanel : Panel {
        [SerializeField] private Transform questContainer;
        [SerializeField] private GameObject questPrefab;

        [Header("Details")]
        [SerializeField] private GameObject detailsContainer;
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI titleField;
        [SerializeField] private TextMeshProUGUI descriptionField;
        [SerializeField] private TextMeshProUGUI progressField;
        [SerializeField] private Slider progressbar;

        [Header("Rewards")]
        [SerializeField] private Transform rewardContainer;
        [SerializeField] private GameObject rewardPrefab;

        private List<GameObject> rewards = new List<GameObject>();

        private static QuestPanel instance;
        public static QuestPanel Instance {
            get {
                if (instance == null) {
                    // Lazy lookup for calls that arrive before Awake has set instance; it stays
                    // null if no QuestPanel exists, which CreateQuest checks.
                    instance = FindObjectOfType<QuestPanel>();
                }
                return instance;
            }
        }

        List<IUiObjective> questObjectives = new List<IUiObjective>();

        public System.Action onDeselect;

        private DisplayedObjective currentSelected;

        private void Awake() {
            instance = this;
            RemoveTmpLocalization();
        }

        private void OnEnable() {
            detailsContainer.SetActive(false);
        }

        public static IUiObjective CreateQuest(GameObject customPrefab = null) {
            if (Instance == null) return null;

            // A customPrefab replaces the default questPrefab. Either one needs an IUiObjective
            // component, otherwise null is registered and returned.
            GameObject objective = Instantiate(customPrefab == null ? Instance.questPrefab : customPrefab, Instance.questContainer);
            var metaObject = objective.GetComponent<IUiObjective>();

            Instance.AddObjective(metaObject);
            return metaObject;
        }

        public void TrySelectFirstQuest() {
            // Only acts while nothing has been selected through UpdateDetails. It picks the first
            // entry in list order, which after SortObjectives is the comparer's order, not the
            // hierarchy order.
            if(currentSelected == null && questObjectives.Count > 0) {
                questObjectives[0].Select();
            }
        }

        public void AddObjective(IUiObjective objective) {
            questObjectives.Add(objective);
        }
        public void RemoveObjective(IUiObjective uiObjective) {
            questObjectives.Remove(uiObjective);
            SortObjectives();
        }

        public void SortObjectives() {
            // List.Sort without a comparer uses the entries' own IComparable implementation and
            // throws InvalidOperationException if they have none; uncompleted quests keep this
            // order.
            questObjectives.Sort();
            
            // Sort into completed and uncompleted;
            List<IUiObjective> uncompletedQuests = GetQuests(false);
            List<IUiObjective> completedQuests = GetQuests(true);

            // Sort completed quests alphebetically for a standard order;
            completedQuests.Sort((x, y) => string.Compare(x.Objective.GetTitle, y.Objective.GetTitle));

            // Recombine and move position in hiearchy;
            List<IUiObjective> sortedQuests = new List<IUiObjective>(uncompletedQuests);
            sortedQuests.AddRange(completedQuests);

            // Open B, done C and done A end up as B, A, C from the top. Entries whose GameObject
            // is gone are skipped but still use up their index.
            for (int i = 0; i < sortedQuests.Count; i++) {
                if (sortedQuests[i].GameObject != null) {
                    sortedQuests[i].GameObject.transform.SetSiblingIndex(i);
                }
            }
        }

        private List<IUiObjective> GetQuests(bool completed) {
            List<IUiObjective> quests = new List<IUiObjective>();

            for (int i = 0; i < questObjectives.Count; i++) {
                if(completed && questObjectives[i].Objective.IsCompleted) {
                    quests.Add(questObjectives[i]);
                } else if (!completed && !questObjectives[i].Objective.IsCompleted) {
                    quests.Add(questObjectives[i]);
                }
            }
            return quests;
        }

        public void SetDescriptionContainerState(bool state) {
            if(detailsContainer.activeSelf != state) {
                detailsContainer.SetActive(state);
            }
        }

        public void SetDetailText(string title, string description) {
            titleField.text = title;
            descriptionField.text = description;

        }

        public void SetDetailProgress(int currentValue, int requiredValue) {
            // Float division gives the fill fraction, e.g. 3 of 4 sets 0.75 and the text "3/4"; a
            // required value of 0 gives Infinity or NaN rather than an exception.
            progressbar.value = currentValue / (float)requiredValue;
            progressField.text = currentValue + "/" + requiredValue;
        }

        public void SetDetailIcon(Sprite icon) {
            this.icon.sprite = icon;
        }

        public void SetDetailRewards(ObjectiveReward[] objectiveRewards) {
            ClearRewards();

            for (int i = 0; i < objectiveRewards.Length; i++) {
                rewards.Add(Instantiate(rewardPrefab, rewardContainer));
                // The instance just added is the last list item; rewardPrefab must carry a
                // UiMetaReward component.
                rewards[rewards.Count - 1].GetComponent<UiMetaReward>().Initialize(objectiveRewards[i]);
            }
        }

        public void ClearRewards() {
            for (int i = 0; i < rewards.Count; i++) {
                // Destroy takes effect at the end of the frame, but the list is emptied at once.
                Destroy(rewards[i]);
            }
            rewards.Clear();
        }

        public void UpdateDetails(DisplayedObjective objective, bool rebuild = true) {
            SetDescriptionContainerState(true);
            SetDetailText(objective.GetTitle, objective.GetDesciption);
            SetDetailProgress(objective.GetProgress, objective.GetRequiredAmount);
            SetDetailRewards(objective.GetRewards);
            SetDetailIcon(objective.GetIcon);

            // Recording the selection makes later TrySelectFirstQuest calls do nothing.
            currentSelected = objective;

            if(rebuild) Instance.RebuildDetails();
        }

        public void UpdateLoca(DisplayedObjective objective) {
            // Refreshes only the title and description, leaving progress, rewards and icon as they
            // are.
            SetDetailText(objective.GetTitle, objective.GetDesciption);
        }
        public void RebuildDetails() {
            // Started on the GameManager, so the coroutine does not stop when this panel's
            // GameObject is deactivated.
            GameManager._gameManager.StartCoroutine(RebuildLayoutAtEndOfFrameCoroutine());
        }

        /* Private Methods */

        private void RemoveTmpLocalization() {
            // Runs from Awake; it strips TMPLocalization from the two fields, whose text the panel
            // then sets itself.
            if (titleField.GetComponent<TMPLocalization>() != null) {
                Destroy(titleField.GetComponent<TMPLocalization>());
            }
            if (descriptionField.GetComponent<TMPLocalization>() != null) {
                Destroy(descriptionField.GetComponent<TMPLocalization>());
            }
        }
    }
}
