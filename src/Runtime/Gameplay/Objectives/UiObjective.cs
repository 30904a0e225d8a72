/*
 * Shows one objective as a row in the objective UI. Initialize binds a DisplayedObjective and
 * subscribes to language changes and, while a game exists, to progress changes. It then spawns one
 * reward widget per reward and fills in the title, description, progress and icon. Progress
 * callbacks rewrite the progress text, and once the objective reports Completed or Failed,
 * SetState recolours the row and may start a delayed fade-out and destroy. Any change that can
 * alter the row's size calls RebuildLayout, which rebuilds this row and asks the current game's
 * objective panel to relayout. OnDestroy removes the subscriptions that Initialize added.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using static TerraScape.Configs.Objectives;
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Settings;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Objectives
{
    public class UiObjective : MonoBehaviour, IUiObjective, System.IComparable<IUiObjective>
    {
        [SerializeField] private RectTransform rootLayout;

        [SerializeField] private TMPro.TextMeshProUGUI titleField;
        [SerializeField] private TMPro.TextMeshProUGUI textField;

        [Header("Icon")]
        [SerializeField] private Image icon;
        [SerializeField] private Image background;
        [SerializeField] private GameObject iconParent;

        [Header("Colors")]
        [SerializeField] private Color normalColor = Color.white;
        [SerializeField] private Color completedColor = Color.green;
        [SerializeField] private Color failedColor = Color.red;

        [SerializeField] private Color rewardColor = Color.green;
        [SerializeField] private Color penaltyColor = Color.red;

        [Header("Progress")]
        [SerializeField] private GameObject progressContainer;
        [SerializeField] private TMPro.TextMeshProUGUI progressField;


        [Header("Rewards")]
        [SerializeField] private GameObject rewardPrefab;
        [SerializeField] private Transform rewardContainer;

        [Header("Extra")]
        [SerializeField] private bool destroyOnCompletionOrFailed = true;
        /// <summary>
        /// Both times are in seconds. With the defaults, the row disappears 5 + 1.5 + 0.5 = 7
        /// seconds after completion or failure.
        /// </summary>
        [SerializeField] private float destroyDelay = 5f;
        [SerializeField] private float destroyFadeOutTime = 1.5f;
        /// <summary>
        /// These images and texts fade to zero alpha before destruction; the reward widgets fade
        /// through their own CrossFadeAlpha.
        /// </summary>
        [SerializeField] private List<Image> fadedImages = new();
        [SerializeField] private List<TMPro.TextMeshProUGUI> fadedText = new();


        /// <summary>
        /// Holds the widgets created by SetReward, in creation order, so they can be recoloured and
        /// faded together.
        /// </summary>
        private List<UiObjectiveReward> uiObjectiveRewards = new();

        public bool DestroyOnCompletionOrFailed => destroyOnCompletionOrFailed;
        /// <summary>
        /// Each SetReward call overwrites this flag, so with several rewards it holds the sign of
        /// the last one; SetNormalColor uses it to choose rewardColor or penaltyColor.
        /// </summary>
        public bool IsPositiveReward { get; set; }

        public DisplayedObjective Objective { get; set; }
        public GameObject GameObject { get; set; }

        public virtual void Initialize(DisplayedObjective objective)
        {
            Objective = objective;
            GameObject = gameObject;

            // A language change re-runs SetText, which refreshes the title, the description and
            // the icon.
            CurrentSettings.languageChangeEvent += SetText;

            // The progress subscription depends on a running game, and OnDestroy checks the same
            // condition before unsubscribing.
            if (Game.currentGame != null)
            {
                Objective.onProgressChanged += OnProgressChanged;
            }

            // Any TMPLocalization on the title or text field is removed, leaving those fields to
            // be written only through SetText.
            if (titleField != null)
            {
                if (titleField.GetComponent<TMPLocalization>() != null)
                {
                    Destroy(titleField.GetComponent<TMPLocalization>());
                }
            }

            if (textField != null)
            {
                if (textField.GetComponent<TMPLocalization>() != null)
                {
                    Destroy(textField.GetComponent<TMPLocalization>());
                }
            }

            // Rewards are created in GetRewards order, and each call updates IsPositiveReward.
            for (int i = 0; i < Objective.GetRewards.Length; i++)
            {
                var reward = Objective.GetRewards[i];

                SetReward(reward.Amount, reward.Sprite, reward.GetTooltipID, reward.IsPositive);
            }

            // The rewards exist before this point, so the text and progress layout rebuilds
            // include them and the colour pass below reaches them. Passing true keeps the reward
            // icons' own colours.
            ForceUpdate();

            SetNormalColor(true);
        }

        private void OnDestroy()
        {
            CurrentSettings.languageChangeEvent -= SetText;

            if (Game.currentGame != null)
            {
                Objective.onProgressChanged -= OnProgressChanged;
            }
        }

        /// <summary>
        /// Idle and Started states are not forwarded here, so this callback only changes colours on
        /// completion or failure.
        /// </summary>
        private void OnProgressChanged(int progress, int requiredAmount)
        {
            SetProgress(progress, requiredAmount);

            if (Objective.GameEventState == GameEventState.Completed || Objective.GameEventState == GameEventState.Failed)
            {
                SetState(Objective.GameEventState, Objective.GetIconType);
            }
        }

        public void ForceUpdate()
        {
            SetText();

            SetProgress(Objective.GetProgress, Objective.GetRequiredAmount);

            SetIcon(Objective.GetIconType, false);
        }

        public void SetText()
        {
            SetText(Objective.GetTitle, Objective.GetDesciption);

            SetIcon(Objective.GetIconType, false);
        }

        /// <summary>
        /// Fields left unassigned are skipped. The layout is rebuilt because new text can change
        /// the row's height.
        /// </summary>
        public void SetText(string title, string text)
        {
            if (titleField != null)
                titleField.text = title;

            if (textField != null)
                textField.text = text;

            RebuildLayout();
        }

        /// <summary>
        /// The description, the reward widgets (icons included, since onlyText defaults to false)
        /// and the progress text are recoloured; the title keeps its colour.
        /// </summary>
        public void SetCompletedColor()
        {
            textField.color = completedColor;

            SetRewardColor(completedColor);

            SetProgressColor(completedColor);
        }
        public void SetFailedColor()
        {
            textField.color = failedColor;

            SetRewardColor(failedColor);

            SetProgressColor(failedColor);
        }

        /// <summary>
        /// With onlyText true, the reward widgets recolour only their text and keep their icon
        /// colours.
        /// </summary>
        public void SetNormalColor(bool onlyText = false)
        {
            textField.color = normalColor;

            SetRewardColor(IsPositiveReward ? rewardColor : penaltyColor, onlyText);

            SetProgressColor(normalColor);
        }

        private void SetRewardColor(Color color, bool onlyText = false)
        {
            for (int i = 0; i < uiObjectiveRewards.Count; i++)
            {
                uiObjectiveRewards[i].SetColor(color, onlyText);
            }
        }
        private void SetProgressColor(Color color)
        {
            if (progressField != null)
                progressField.color = color;
        }

        /// <summary>
        /// Each call appends a new widget under rewardContainer; earlier widgets are never cleared.
        /// </summary>
        public void SetReward(string rewardAmount, Sprite rewardSprite, string rewardIconTooltipLocaID, bool isPositive)
        {
            IsPositiveReward = isPositive;

            var instance = Instantiate(rewardPrefab, rewardContainer).GetComponent<UiObjectiveReward>();
            instance.SetValues(rewardAmount, rewardSprite, rewardIconTooltipLocaID);

            uiObjectiveRewards.Add(instance);

            RebuildLayout();
        }

        /// <summary>
        /// A None icon is always hidden, and a Success icon stays hidden until it is called with
        /// completed true. For example, (Success, false) hides the icon and (Success, true) shows
        /// it. A newly shown icon is moved to last sibling, and its sprite and colour come from the
        /// objective configuration.
        /// </summary>
        public virtual void SetIcon(ObjectiveIconType objectiveIconType, bool completed = false)
        {
            if (objectiveIconType == ObjectiveIconType.None || (objectiveIconType == ObjectiveIconType.Success && !completed))
            {
                iconParent.SetActive(false);
                RebuildLayout();
                return;
            }
            else if (!iconParent.activeSelf)
            {
                iconParent.SetActive(true);
                iconParent.transform.SetAsLastSibling();
                RebuildLayout();
            }

            var iconSettings = Configurations._configs.objectives.GetObjectiveIconSetting(objectiveIconType);

            icon.sprite = iconSettings.icon;
            icon.color = iconSettings.iconColor;
        }

        /// <summary>
        /// A null sprite hides the icon parent. The colour is untouched and the layout is not
        /// rebuilt.
        /// </summary>
        public void SetCustomIcon(Sprite sprite)
        {
            if (iconParent != null)
            {
                iconParent.SetActive(sprite != null);
                icon.sprite = sprite;
            }
        }
        public void SetCustomIconAndColor(Sprite sprite, Color color)
        {
            if (iconParent != null)
            {
                iconParent.SetActive(sprite != null);
                icon.sprite = sprite;
                icon.color = color;
            }
        }

        public void SetCustomBackgroundColor(Color backgroundColor)
        {
            if (background != null)
            {
                background.color = backgroundColor;
            }
        }



        /// <summary>
        /// Rebuilds this row first, then lets the objective panel, if the game has one, update its
        /// own layout.
        /// </summary>
        protected void RebuildLayout()
        {
            Helper.ForceRebuildLayout(rootLayout);

            if (Game.currentGame != null)
            {
                Game.currentGame.gameMenu.GetObjectivePanel()?.UpdateLayout();
            }
        }

        private void TryDestroy()
        {
            if (destroyOnCompletionOrFailed)
            {
                destroyOnCompletionOrFailed = false;

                StartCoroutine(DestroyRoutine());
            }
        }

        /// <summary>
        /// Waits destroyDelay, fades everything over destroyFadeOutTime, and waits an extra half
        /// second past the fade. It then updates the panel layout and destroys the row.
        /// </summary>
        private System.Collections.IEnumerator DestroyRoutine()
        {
            yield return new WaitForSeconds(destroyDelay);

            for (int i = 0; i < fadedImages.Count; i++)
            {
                fadedImages[i].CrossFadeAlpha(0f, destroyFadeOutTime, false);
            }

            for (int i = 0; i < fadedText.Count; i++)
            {
                fadedText[i].CrossFadeAlpha(0f, destroyFadeOutTime, false);
            }

            for (int i = 0; i < uiObjectiveRewards.Count; i++)
            {
                uiObjectiveRewards[i].CrossFadeAlpha(destroyFadeOutTime);
            }

            yield return new WaitForSeconds(destroyFadeOutTime + 0.5f);

            if (Game.currentGame != null)
            {
                Game.currentGame.gameMenu.GetObjectivePanel()?.UpdateLayout();
            }

            Destroy(gameObject);
        }

        /// <summary>
        /// On completion, only a Success icon is revealed; other icon types keep whatever SetIcon
        /// last showed. Completed and Failed both recolour the row and then try to start the
        /// fade-out.
        /// </summary>
        public void SetState(GameEventState gameEventState, ObjectiveIconType objectiveIconType)
        {
            if (gameEventState == GameEventState.Idle || gameEventState == GameEventState.Started)
            {
                SetNormalColor();
            }
            else if (gameEventState == GameEventState.Completed)
            {
                if(objectiveIconType == ObjectiveIconType.Success)
                {
                    SetIcon(objectiveIconType, true);
                }

                SetCompletedColor();

                TryDestroy();
            }
            else if (gameEventState == GameEventState.Failed)
            {
                SetFailedColor();

                TryDestroy();
            }
        }

        /// <summary>
        /// The first call makes the progress container visible. requiredValue is a float formatted
        /// with default formatting, so (3, 10) shows "3/10".
        /// </summary>
        public void SetProgress(int currentValue, float requiredValue)
        {
            if (!progressContainer.activeSelf)
            {
                progressContainer.SetActive(true);
                RebuildLayout();
            }

            progressField.text = $"{currentValue}/{requiredValue}";
        }

        /// <summary>
        /// Destroys the row immediately, without the fade, and regardless of
        /// destroyOnCompletionOrFailed.
        /// </summary>
        public void Destroy()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Returns 0 for every other objective, so sorting with this comparison treats all rows as
        /// equal.
        /// </summary>
        public int CompareTo(IUiObjective other)
        {
            return 0;
        }

        /// <summary>
        /// Does nothing here; subclasses may override it.
        /// </summary>
        public virtual void Select()
        {

        }
    }
}
