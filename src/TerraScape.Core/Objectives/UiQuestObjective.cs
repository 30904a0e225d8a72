/*
 * Shows one quest objective as an entry in the quest panel, with its title, icon, progress bar,
 * "current/required" text and completion markers. Initialize must run before anything else,
 * because every other member reads Objective. It subscribes to language changes and, while a game
 * is running, to progress changes. It also wires the button to Select, refreshes the display and
 * asks the panel to re-sort. Only one entry stays selected at a time, coordinated through the
 * panel's shared onDeselect delegate. The selected entry also pushes its details and localization
 * updates to the panel. OnDestroy removes the event subscriptions.
 */
using TerraScape.Configs;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.Objectives
{
    public class UiQuestObjective : MonoBehaviour, IUiObjective, ISelectHandler
    {
        [SerializeField] private TextMeshProUGUI titleField = default;
        [SerializeField] private Image icon = default;
        [SerializeField] private TextMeshProUGUI progressField = default;
        [SerializeField] private Slider progressbar = default;
        [SerializeField] private GameObject selectedGraphic = default;
        [SerializeField] private Button button = default;
        [SerializeField] private GameObject[] completedElements = default;

        public bool DestroyOnCompletionOrFailed => false;
        public DisplayedObjective Objective { get; private set; }
        public GameObject GameObject { get; private set; }
        public bool IsSelected { get; set; }

        public void Destroy()
        {
            QuestPanel.Instance.RemoveObjective(this);
            Destroy(gameObject);
        }

        public void Initialize(DisplayedObjective objective)
        {
            Objective = objective;
            GameObject = gameObject;

            Settings.CurrentSettings.languageChangeEvent += OnLanguageChange;

            // Progress updates are subscribed only while a current game exists. OnDestroy checks
            // the same condition before unsubscribing.
            if (Gameplay.Game.currentGame != null)
            {
                Objective.onProgressChanged += OnProgressChanged;
            }

            // Removing the TMPLocalization component leaves the title to be written only by
            // SetText from the objective.
            if (titleField.GetComponent<Loca.TMPLocalization>() != null)
            {
                Destroy(titleField.GetComponent<Loca.TMPLocalization>());
            }

            button.onClick.AddListener(Select);

            ForceUpdate();
            ShowCompletedQuest();
            QuestPanel.Instance.SortObjectives();
        }

        private void ShowCompletedQuest()
        {
            // This method only switches the completed elements on. ShowUncompletedQuest is the
            // only code here that switches them off again.
            if (Objective.GameEventState == GameEvents.GameEventState.Completed)
            {
                if (completedElements != null)
                {
                    for (int i = 0; i < completedElements.Length; i++)
                    {
                        completedElements[i].SetActive(true);
                    }
                }
            }
        }

        public void ShowUncompletedQuest()
        {
            for (int i = 0; i < completedElements.Length; i++)
            {
                completedElements[i].SetActive(false);
            }
        }

        private void OnDestroy()
        {
            Settings.CurrentSettings.languageChangeEvent -= OnLanguageChange;

            if (Gameplay.Game.currentGame != null)
            {
                Objective.onProgressChanged -= OnProgressChanged;
            }
        }

        public void ForceUpdate()
        {
            SetText();
            SetCustomIcon(Objective.GetIcon);
            SetProgress(Objective.GetProgress, Objective.GetRequiredAmount);
            SetDetails();
            ShowCompletedQuest();
        }

        private void OnLanguageChange()
        {
            SetText();

            // Only the selected entry forwards the language change to the panel, so the details
            // view follows just that objective.
            if (IsSelected)
            {
                QuestPanel.Instance.UpdateLoca(Objective);
            }
        }

        private void SetDetails(bool rebuild = true)
        {
            // The rebuild flag is passed straight to the panel, and only while this entry is
            // selected.
            if (IsSelected)
            {
                QuestPanel.Instance.UpdateDetails(Objective, rebuild);
            }
        }

        private void SetText()
        {
            SetText(Objective.GetTitle, Objective.GetDesciption);
        }

        private void OnProgressChanged(int progress, int requiredAmount)
        {
            SetProgress(progress, requiredAmount);
        }

        public void SetText(string title, string description)
        {
            if (titleField != null)
            {
                titleField.text = title;
            }
        }

        public void SetCustomIcon(Sprite sprite)
        {
            icon.sprite = sprite;
        }

        public void SetProgress(int currentValue, float requiredValue)
        {
            // The division is done in float. For example, 3 of 4 sets the bar to 0.75 and the text
            // to "3/4". A required value of 0 yields infinity or NaN rather than an exception.
            progressbar.value = ((float)currentValue / requiredValue);
            progressField.text = currentValue + "/" + requiredValue;
        }

        public void Select()
        {
            if (!IsSelected)
            {
                // Invoking onDeselect first deselects whichever entry registered before. This
                // entry then registers its own Deselect, so the next Select elsewhere clears it.
                QuestPanel.Instance.onDeselect?.Invoke();
                QuestPanel.Instance.onDeselect += Deselect;
                IsSelected = true;

                if (selectedGraphic != null)
                {
                    selectedGraphic.SetActive(true);
                }

                QuestPanel.Instance.UpdateDetails(Objective, true);
            }
        }

        public void Deselect()
        {
            // Deselect unregisters itself, so a later invoke of onDeselect doesn't call it again.
            QuestPanel.Instance.onDeselect -= Deselect;
            IsSelected = false;

            if (selectedGraphic != null)
            {
                selectedGraphic.SetActive(false);
            }
        }

        public int CompareTo(IUiObjective other)
        {
            // A missing other objective sorts this entry after it. Otherwise entries order by
            // OrderNumber, and both objectives must be QuestObjective for the casts to succeed.
            if (other == null || other.Objective == null)
                return 1;

            if (Objective == null)
                return 0;
            else
                return ((QuestObjective)Objective).OrderNumber.CompareTo(((QuestObjective)other.Objective).OrderNumber);
        }

        public void OnSelect(BaseEventData eventData)
        {
            // Selection through event-system navigation counts only with a gamepad. Pointer input
            // selects through the button's onClick listener instead.
            if (Gameplay.PlayerInput.IsGamepad)
            {
                Select();
            }
        }
    }
}
