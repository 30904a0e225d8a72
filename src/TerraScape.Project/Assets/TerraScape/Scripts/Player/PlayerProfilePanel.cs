/*
 * Runs a player profile tab. Once the game manager finishes initializing, it fills in the name,
 * title, level, two experience bars, one reward element per configured level and the banner
 * customization lists from the meta player data. Experience is displayed from a stored "last
 * shown" value. When current experience is higher, the stored value is moved up to it first, then
 * coroutines animate the level bar, then replay the same range on the overall bar while unlocking
 * reward elements. IsUpdatingProgress keeps animations from overlapping, and disabling or
 * reopening the panel snaps the display to the stored value. Title and banner choices are written
 * back to the player data and re-applied to the three banner views.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Objectives;
using TerraScape.UI;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Selectable = UnityEngine.UI.Selectable;

namespace TerraScape.PlayerProfile
{
    /// <summary>
    /// Inherits content activation, isActive and the content object from TabPanel, and overrides
    /// Start and ActivateContent to hook in its own setup and refresh.
    /// </summary>
    public class PlayerProfilePanel : TabPanel
    {
        #region Variables

        [SerializeField]
        private string defaultPlayerName = "Player";

        [Header("Name")]
        [SerializeField]
        private TextMeshProUGUI nameField;
        [SerializeField]
        private TextMeshProUGUI nameFieldSecondary;

        [Header("Progress")]
        [SerializeField]
        private TextMeshProUGUI levelField;
        [SerializeField]
        private Slider levelProgressbar;
        [SerializeField]
        private Slider maxLevelProgressbar;
        [SerializeField]
        private AutoScrollView autoScrollView;
        /// <summary>
        /// When true the overall bar moves only in whole-level steps; when false the fraction
        /// reached inside the current level is added on top (see GetMaxLevelProgress).
        /// </summary>
        [SerializeField]
        private bool maxLevelStepWise;
        [SerializeField]
        private TextMeshProUGUI progressCurrentNumberField;
        [SerializeField]
        private TextMeshProUGUI progressTargetNumberField;
        /// <summary>
        /// Seconds for the level bar phase. At zero the lerp factor becomes positive infinity,
        /// which Mathf.Lerp clamps to 1, so the bar reaches the target in one frame.
        /// </summary>
        [SerializeField]
        private float progressAnimationTime = 5f;
        [SerializeField]
        private float rewardProgressAnimationTime = 5f;
        /// <summary>
        /// Pause between the level bar phase and the reward phase; the looping count sound is
        /// paused for this long.
        /// </summary>
        [SerializeField]
        private float rewardProgressDelay = 1f;
        [SerializeField]
        private UnityEvent onLevelUp;
        [SerializeField]
        private UnityEvent onRewardLevelUp;
        [SerializeField]
        private UnityEvent onLevelProgressStart;
        [SerializeField]
        private UnityEvent onLevelProgressEnd;
        [SerializeField]
        private UnityEvent onRewardProgressStart;
        [SerializeField]
        private UnityEvent onRewardProgressEnd;

        [Header("Title")]
        [SerializeField]
        private TMPLocalization titleLocaField;
        [SerializeField]
        private TMPLocalization titleLocaFieldSecondary;
        /// <summary>
        /// The title with this ID is listed using noTitleLocaID and a generated config instead of
        /// its own entry.
        /// </summary>
        [SerializeField]
        private string emptyTitleID = string.Empty;
        [SerializeField]
        private string noTitleLocaID = string.Empty;
        [SerializeField]
        private Panel titlesPanel;
        [SerializeField]
        private Transform titlesContainer;
        [SerializeField]
        private GameObject titlePrefab;
        private UiPlayerTitleElement currentSelectedTitle;

        [Header("Player Level Rewards")]
        [SerializeField]
        private Transform playerLevelContainer;
        [SerializeField]
        private GameObject playerLevelPrefab;
        [SerializeField]
        private ScrollRect playerLevelScrollRect;
        [SerializeField]
        private RectTransform playerLevelZeroElement;
        [SerializeField]
        private HorizontalLayoutGroup playerLevelLayoutGroup;
        /// <summary>
        /// FocusCurrentReward does nothing while this is false.
        /// </summary>
        [SerializeField]
        private bool playerLevelFocus = true;

        [Header("Banner")]
        [SerializeField]
        private Panel bannerPanel;
        [SerializeField]
        private RectTransform bannerElementsContainer;
        [SerializeField]
        private GameObject bannerPrefab;
        [SerializeField]
        private Transform bannerColorContainer;
        [SerializeField]
        private GameObject bannerColorPrefab;
        [SerializeField]
        private BannerSetting[] bannerSettings;

        [SerializeField]
        private PlayerBanner playerBanner;
        [SerializeField]
        private PlayerBanner playerBannerSmall;
        [SerializeField]
        private PlayerBanner playerBannerPreview;
        [SerializeField]
        private TextMeshProUGUI bannerNameField;
        [SerializeField]
        private TMPLocalization bannerTitleLocaField;

        /// <summary>
        /// Raised by SetTitle after the new title has been stored and shown.
        /// </summary>
        public System.Action onTitleDeselect;

        /// <summary>
        /// Index i holds the element for configured level i + 1, so level n is looked up at index n
        /// - 1 everywhere in this class.
        /// </summary>
        private List<UiPlayerProfileLevel> playerLevelRewards = new List<UiPlayerProfileLevel>();
        /// <summary>
        /// Color swatches for the active banner category. CreateBannerColors destroys and recreates
        /// them each time it runs.
        /// </summary>
        private List<GameObject> bannerColors = new List<GameObject>();

        /// <summary>
        /// Looping count sound owned by the running animation. It is despawned and cleared when the
        /// animation ends or when SetAllProgress snaps the display.
        /// </summary>
        private AudioSource expCountSource;
        private Coroutine experienceRoutine;

        /// <summary>
        /// Set by HasProgress and cleared again by UpdateExperienceBarAndLevel just before it
        /// starts the animation.
        /// </summary>
        private bool hasLevelProgress;
        private bool hasMetaProgress;

        #endregion

        #region Properties

        /// <summary>
        /// Written by CreateBannerElements, CreateBannerColors and SetBannerElementColor. After
        /// initialization it holds the color of the last banner setting processed.
        /// </summary>
        public Color SelectedBannerColor { get; set; }
        public List<UiPlayerProfileLevel> PlayerProfileLevels { get => playerLevelRewards; }
        /// <summary>
        /// Recomputed on each read from current experience, not from the last shown value.
        /// </summary>
        public Selectable CurrentRewardSelectable => GetCurrentSelectable();

        #endregion

        #region NonPublicProperties

        private MetaPlayerData PlayerData { get; set; }
        /// <summary>
        /// True while an animation coroutine runs. Progress methods neither start nor store new
        /// experience while it is set, and SetAllProgress acts only when it is.
        /// </summary>
        private bool IsUpdatingProgress { get; set; }

        #endregion

        #region InitialMethods

        /// <summary>
        /// All setup is deferred to Initialize, which runs when GameManager raises its
        /// initialization-complete event.
        /// </summary>
        public override void Start()
        {
            base.Start();

            GameManager.onInitializationComplete += Initialize;
        }

        /// <summary>
        /// Snaps any running animation to its end state, then closes the title and banner
        /// sub-panels, which were reparented next to this panel and so are not hidden with it.
        /// </summary>
        private void OnDisable()
        {
            SetAllProgress();

            if (titlesPanel != null && titlesPanel.isActive)
            {
                titlesPanel.SetContentActive(false);
            }

            if (bannerPanel != null && bannerPanel.isActive)
            {
                bannerPanel.SetContentActive(false);
            }
        }

        /// <summary>
        /// Unsubscribes itself first, so it runs at most once per subscription. PlayerData must be
        /// assigned before the Initialize calls below, because each of them reads it.
        /// </summary>
        private void Initialize(GameManager gameManager)
        {
            GameManager.onInitializationComplete -= Initialize;

            PlayerData = PlayerInfo.MetaPlayerData;

            // Name
            nameField.text = PlayerInfo.GetName();
            if (nameFieldSecondary != null)
            {
                nameFieldSecondary.text = nameField.text;
            }

            bannerNameField.text = nameField.text;

            InitializeTitle();
            InitializeProgress();
            InitializePlayerLevels();
            InitializeBanner();
        }

        /// <summary>
        /// Creates one reward element per configured level, named from 1. Each gets its unlock
        /// objective (null when the unlock ID is empty), its own level number and the level reached
        /// by last shown experience, so the list starts in the state last displayed rather than the
        /// current one.
        /// </summary>
        private void InitializePlayerLevels()
        {
            List<PlayerConfig.PlayerLevelConfig> levels = PlayerData.GetAllLevels();
            int level = PlayerData.GetLevel(PlayerData.GetTheLastShownExperience(ThemeType.Default));

            for (int i = 0; i < levels.Count; i++)
            {
                UiPlayerProfileLevel playerLevel = Instantiate(playerLevelPrefab, playerLevelContainer).GetComponent<UiPlayerProfileLevel>();
                playerLevel.name = "Profile Level #" + (i + 1);
                playerLevel.Initialize(GetObjective(levels[i].UnlockID), levels[i].Level, level);
                playerLevelRewards.Add(playerLevel);
            }
        }

        /// <summary>
        /// Both bars are made non-interactive and normalized to 0..1. The level bar gets the
        /// fraction of the current level, and the overall bar the share of the maximum level, both
        /// from last shown experience.
        /// </summary>
        private void InitializeProgress()
        {
            int lastShownExperience = PlayerData.GetTheLastShownExperience(ThemeType.Default);
            SetLevelField(PlayerData.GetLevel(lastShownExperience));           

            if (levelProgressbar != null)
            {
                levelProgressbar.interactable = false;
                levelProgressbar.minValue = 0f;
                levelProgressbar.maxValue = 1;
                levelProgressbar.value = PlayerData.Progress(lastShownExperience);
            }

            if (maxLevelProgressbar != null)
            {
                maxLevelProgressbar.interactable = false;
                maxLevelProgressbar.minValue = 0f;
                maxLevelProgressbar.maxValue = 1;
                maxLevelProgressbar.value = GetMaxLevelProgress(lastShownExperience);
            }

        }

        private void SetLevelField(int level)
        {
            levelField.text = level.ToString();
        }

        /// <summary>
        /// Adds the share of fully reached levels to the share of the partial level. With a maximum
        /// level of 20, level 5 and half of level 5 done: 5/20 + 0.5/20 = 0.275. With
        /// maxLevelStepWise the result is 0.25.
        /// </summary>
        private float GetMaxLevelProgress(float experience)
        {
            int maxLevel = PlayerData.GetMaxLevel();
            float stepWise = PlayerData.GetLevel((int)experience) / (float)maxLevel;
            float percent = maxLevelStepWise ? 0f : PlayerData.ProgressPrecise(experience) / maxLevel;
            return stepWise + percent;
        }

        /// <summary>
        /// The scroll coroutine is started on the game manager's MonoBehaviour, so its lifetime
        /// follows that object rather than this one. It also needs the level container to be
        /// active.
        /// </summary>
        public void FocusCurrentReward()
        {
            int lastShownExperience = PlayerData.GetTheLastShownExperience(ThemeType.Default);
            if (playerLevelFocus && playerLevelContainer.gameObject.activeSelf)
            {
                GameManager._gameManager.StartCoroutine(DelayedSetPosition(lastShownExperience));
            }
        }

        /// <summary>
        /// Prefers the reward element for the current level, then searches backward, then forward,
        /// for the nearest element that has a Selectable. Example: at level 3 it tries index 2,
        /// then indices 2, 1, 0, then indices 2 up to the end. At level 0 both searches start at
        /// index 0. It returns null if no element has one.
        /// </summary>
        private Selectable GetCurrentSelectable()
        {
            int currentExp = PlayerData.GetThemeExperience(ThemeType.Default);
            int level = PlayerData.GetLevel(currentExp);
            Selectable current = null;

            if (level > 0)
            {   
                current = playerLevelRewards[level - 1].GetComponentInChildren<Selectable>();
            }

            if (current == null)
            {
                int lastIndex = level - 1;

                if (level == 0)
                {
                    lastIndex = 0;
                }

                for (int i = lastIndex; i >= 0; i--)
                {
                    current = playerLevelRewards[i].GetComponentInChildren<Selectable>();
                    if (current != null)
                    {
                        return current;
                    }
                }

                for (int i = lastIndex; i < playerLevelRewards.Count; i++)
                {
                    current = playerLevelRewards[i].GetComponentInChildren<Selectable>();
                    if (current != null)
                    {
                        return current;
                    }
                }
            }

            return current;
        }

        #region SelectedSetters

        /// <summary>
        /// Waits a frame and then to end of frame so the layout of the reward elements is computed
        /// before scrolling. The scroll is applied immediately, not animated.
        /// </summary>
        private IEnumerator DelayedSetPosition(int lastShownExp)
        {
            yield return null;
            yield return new WaitForEndOfFrame();

            UpdateRewardFocus(lastShownExp, true);
        }

        /// <summary>
        /// Level n scrolls to the element at index n - 1. Level 0 has no element, so the view
        /// resets to its zero normalized position.
        /// </summary>
        private void UpdateRewardFocus(int experience, bool immediate)
        {
            int level = PlayerData.GetLevel(experience);

            if (level > 0)
            {
                MultiSelectable selectedParent = playerLevelRewards[level - 1].GetComponent<MultiSelectable>();
                autoScrollView.ScrollToMultiSelectablePosition(selectedParent, false, immediate);
            }
            else
            {
                autoScrollView.SetToNormalizedPosition(Vector2.zero);
            }
        }

        /// <summary>
        /// Scrolls fully right first, then computes from view and content widths the offset that
        /// centers the chosen element. Level 0 uses playerLevelZeroElement in place of a reward
        /// element.
        /// </summary>
        private void UpdateRewardFocusCentered(int experience)
        {
            playerLevelScrollRect.horizontalNormalizedPosition = 1;
            float widthView = playerLevelScrollRect.GetComponent<RectTransform>().rect.width;
            RectTransform content = playerLevelScrollRect.content;
            float widthContent = content.rect.width;
            float center = (widthContent - widthView) / 2f;
            RectTransform element = playerLevelZeroElement;
            int level = PlayerData.GetLevel(experience);
            int maxLevel = PlayerData.GetMaxLevel();
            float borderCorrection = 0;

            if (level > 0)
            {
                element = playerLevelRewards[PlayerData.GetLevel(experience) - 1].GetComponent<RectTransform>();
                
                // Only for levels strictly between 2 and maxLevel - 2: two element widths plus two
                // spacings are added to the target offset. Example: with a maximum of 20, levels 3
                // to 17 are corrected and 1, 2, 18, 19 and 20 are not.
                if (level > 2 && level < maxLevel - 2)
                {
                    borderCorrection += element.rect.width * 2 + playerLevelLayoutGroup.spacing * 2;
                }
            }   

            // The two candidate offsets come from the element's left and right edges. Content
            // moves only when the current position is past one of them, so an element already
            // within range leaves the scroll unchanged.
            float negativeValue = center - element.offsetMin.x;
            float positiveValue = -(center + (element.offsetMax.x - widthContent));

            if (negativeValue > content.anchoredPosition.x)
            {
                content.anchoredPosition = new Vector2(negativeValue + borderCorrection, content.anchoredPosition.y);
            }
            else if (positiveValue < content.anchoredPosition.x)
            {
                content.anchoredPosition = new Vector2(positiveValue + borderCorrection, content.anchoredPosition.y);
            }
        }

        private float GetRewardElementPosition(RectTransform rectTransform)
        {
            return rectTransform.anchoredPosition.x;
        }

        #endregion

        #endregion

        #region Update

        /// <summary>
        /// Shows the old value as text, starts the two-phase animation from old to new, and stores
        /// the new value at once. A panel closed mid-animation can therefore snap to the final
        /// value.
        /// </summary>
        private void UpdateProgress()
        {
            int shownExperience = PlayerData.GetTheLastShownExperience(ThemeType.Default);
            int newExperience = PlayerData.GetThemeExperience(ThemeType.Default);
            PlayerData.SetProgressText(shownExperience, progressCurrentNumberField, progressTargetNumberField);

            if (shownExperience < newExperience && !IsUpdatingProgress)
            {
                StartCoroutine(UpdateProgress(shownExperience, newExperience));
                PlayerData.SetThemeLastShownExperience(newExperience, ThemeType.Default);
            }
        }

        /// <summary>
        /// Same check and store as UpdateProgress, without animating, so the next display reads the
        /// current experience directly.
        /// </summary>
        private void TempUpdateProgressImmediate()
        {
            int shownExperience = PlayerData.GetTheLastShownExperience(ThemeType.Default);
            int newExperience = PlayerData.GetThemeExperience(ThemeType.Default);
            PlayerData.SetProgressText(shownExperience, progressCurrentNumberField, progressTargetNumberField);

            if (shownExperience < newExperience && !IsUpdatingProgress)
            {                
                PlayerData.SetThemeLastShownExperience(newExperience, ThemeType.Default);
            }
        }

        /// <summary>
        /// Writes the progress text for the old value. If experience grew and no animation is
        /// running, it stores the new value as shown, sets both progress flags and returns true.
        /// The store is a side effect even if the caller then does nothing.
        /// </summary>
        private bool HasProgress(int lastShownExp, int currentExp)
        {
            PlayerData.SetProgressText(lastShownExp, progressCurrentNumberField, progressTargetNumberField);
            
            if (lastShownExp < currentExp && !IsUpdatingProgress)
            {                             
                PlayerData.SetThemeLastShownExperience(currentExp, ThemeType.Default);
                hasLevelProgress = true;
                hasMetaProgress = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// lastShownExp is read before HasProgress overwrites the stored value, so the animation
        /// covers the old-to-new range.
        /// </summary>
        public void UpdateExperienceBarAndLevel()
        {
            if (experienceRoutine != null)
            {
                expCountSource.Stop();
                StopCoroutine(experienceRoutine);
            }

            int lastShownExp = PlayerData.GetTheLastShownExperience(ThemeType.Default);
            int experience = PlayerData.GetThemeExperience(ThemeType.Default);

            if (HasProgress(lastShownExp, experience) || hasLevelProgress)
            {
                hasLevelProgress = false;               
                StartCoroutine(UpdateExperienceBarAndLevelRoutine(lastShownExp, experience));
            }
        }

        /// <summary>
        /// Animates only the level bar, progress text and level field with level-up feedback. The
        /// overall bar and reward elements are left untouched here.
        /// </summary>
        private IEnumerator UpdateExperienceBarAndLevelRoutine(float lastValue, float targetValue)
        {
            IsUpdatingProgress = true;

            float currentTime = 0;
            float targetTime = progressAnimationTime;
            float currentValue = lastValue;
            int shownLevel = PlayerData.GetLevel((int)lastValue);
            onLevelProgressStart?.Invoke();

            expCountSource = AudioSystem.Spawn2DSource(Configurations._configs.playerConfig.GetPlayerProgressExpCountClip(out float volume), volume, AudioChannel.MissionReward);
            expCountSource.loop = true;
            expCountSource.Play();

            // Mathf.Lerp clamps its factor to 1, so currentValue equals targetValue once
            // currentTime reaches targetTime, which ends the loop.
            while (currentValue < targetValue)
            {
                currentTime += Time.deltaTime;
                currentValue = Mathf.Lerp(lastValue, targetValue, currentTime / targetTime);
                levelProgressbar.value = PlayerData.ProgressPrecise(currentValue);
                PlayerData.SetProgressText((int)currentValue, progressCurrentNumberField, progressTargetNumberField);
                int newLevel = PlayerData.GetLevel((int)currentValue);

                // Compares against the last level shown rather than stepping level by level. If
                // several levels are crossed in one frame, the sound and onLevelUp fire once and
                // the field jumps to the newest level.
                if (newLevel > shownLevel)
                {
                    AudioSystem.Spawn2DSourceOneShot(Configurations._configs.playerConfig.GetPlayerLevelUpClip(out float vol), vol, AudioChannel.MissionReward);
                    SetLevelField(newLevel);
                    shownLevel = newLevel;
                    onLevelUp?.Invoke();
                }

                yield return null;
            }

            AudioSystem.Spawn2DSourceOneShot(Configurations._configs.playerConfig.GetExpCountEndedClip(out float volume2), volume2, AudioChannel.MissionReward);

            onLevelProgressEnd?.Invoke();

            onRewardProgressStart?.Invoke();

            AudioSystem.Spawn2DSourceOneShot(Configurations._configs.playerConfig.GetExpCountEndedClip(out float volume3), volume3, AudioChannel.MissionReward);

            AudioSystem.DespawnSource(expCountSource);
            expCountSource = null;

            IsUpdatingProgress = false;
        }

        /// <summary>
        /// Same two-phase animation as the UpdateProgress coroutine: level bar first, then after a
        /// delay the overall bar with reward unlocks over the same experience range.
        /// </summary>
        private IEnumerator UpdateMetaProgress(float lastValue, float targetValue)
        {
            IsUpdatingProgress = true;

            // Added for the whole animation and destroyed at its end, around navigation of the
            // reward scroll view.
            playerLevelScrollRect.gameObject.AddComponent<NavigationBlocker>();

            float currentTime = 0;
            float targetTime = progressAnimationTime;
            float currentValue = lastValue;
            int shownLevel = PlayerData.GetLevel((int)lastValue);
            onLevelProgressStart?.Invoke();

            expCountSource = AudioSystem.Spawn2DSource(Configurations._configs.playerConfig.GetPlayerProgressExpCountClip(out float volume), volume, AudioChannel.MissionReward);
            expCountSource.loop = true;
            expCountSource.Play();

            while (currentValue < targetValue)
            {
                currentTime += Time.deltaTime;
                currentValue = Mathf.Lerp(lastValue, targetValue, currentTime / targetTime);
                levelProgressbar.value = PlayerData.ProgressPrecise(currentValue);
                PlayerData.SetProgressText((int)currentValue, progressCurrentNumberField, progressTargetNumberField);
                int newLevel = PlayerData.GetLevel((int)currentValue);

                if (newLevel > shownLevel)
                {
                    AudioSystem.Spawn2DSourceOneShot(Configurations._configs.playerConfig.GetPlayerLevelUpClip(out float vol), vol, AudioChannel.MissionReward);
                    SetLevelField(newLevel);
                    shownLevel = newLevel;
                    onLevelUp?.Invoke();
                }

                yield return null;
            }

            AudioSystem.Spawn2DSourceOneShot(Configurations._configs.playerConfig.GetExpCountEndedClip(out float volume2), volume2, AudioChannel.MissionReward);

            onLevelProgressEnd?.Invoke();

            onRewardProgressStart?.Invoke();
            expCountSource.Pause();
            yield return new WaitForSeconds(rewardProgressDelay);
            expCountSource.UnPause();

            currentValue = lastValue;
            currentTime = 0;
            targetTime = rewardProgressAnimationTime;
            shownLevel = PlayerData.GetLevel((int)lastValue);

            while (currentValue < targetValue)
            {
                currentTime += Time.deltaTime;
                currentValue = Mathf.Lerp(lastValue, targetValue, currentTime / targetTime);
                maxLevelProgressbar.value = GetMaxLevelProgress(currentValue);

                int newLevel = PlayerData.GetLevel((int)currentValue);

                if (newLevel > shownLevel && (newLevel - 1) < playerLevelRewards.Count)
                {
                    shownLevel = newLevel;
                    playerLevelRewards[newLevel - 1].Unlock(newLevel, true);
                    onRewardLevelUp?.Invoke();
                }

                yield return null;
            }
            
            AudioSystem.Spawn2DSourceOneShot(Configurations._configs.playerConfig.GetExpCountEndedClip(out float volume3), volume3, AudioChannel.MissionReward);

            AudioSystem.DespawnSource(expCountSource);
            expCountSource = null;

            onRewardProgressEnd?.Invoke();

            Destroy(playerLevelScrollRect.gameObject.GetComponent<NavigationBlocker>());
            IsUpdatingProgress = false;
        }

        /// <summary>
        /// Two phases over the same experience range: the level bar with text and level-up
        /// feedback, then after rewardProgressDelay the overall bar with one unlock per level newly
        /// reached.
        /// </summary>
        private IEnumerator UpdateProgress(float lastValue, float targetValue)
        {
            IsUpdatingProgress = true;

            // The blocker lives on the reward scroll view only while the animation runs; the
            // matching Destroy is the last step before IsUpdatingProgress is cleared.
            playerLevelScrollRect.gameObject.AddComponent<NavigationBlocker>();

            float currentTime = 0;
            float targetTime = progressAnimationTime;
            float currentValue = lastValue;
            int shownLevel = PlayerData.GetLevel((int)lastValue);
            onLevelProgressStart?.Invoke();

            expCountSource = AudioSystem.Spawn2DSource(Configurations._configs.playerConfig.GetPlayerProgressExpCountClip(out float volume), volume, AudioChannel.MissionReward);
            expCountSource.loop = true;
            expCountSource.Play();

            // The loop ends once the lerp factor reaches 1, because Mathf.Lerp clamps it and
            // currentValue then equals targetValue.
            while (currentValue < targetValue)
            {
                currentTime += Time.deltaTime;
                currentValue = Mathf.Lerp(lastValue, targetValue, currentTime / targetTime);
                levelProgressbar.value = PlayerData.ProgressPrecise(currentValue);
                PlayerData.SetProgressText((int)currentValue, progressCurrentNumberField, progressTargetNumberField);
                int newLevel = PlayerData.GetLevel((int)currentValue);

                // Compares against the last level shown, so crossing several levels in one frame
                // fires the feedback once and shows only the newest level.
                if (newLevel > shownLevel)
                {
                    AudioSystem.Spawn2DSourceOneShot(Configurations._configs.playerConfig.GetPlayerLevelUpClip(out float vol), vol, AudioChannel.MissionReward);
                    SetLevelField(newLevel);
                    shownLevel = newLevel;
                    onLevelUp?.Invoke();
                }

                yield return null;
            }

            AudioSystem.Spawn2DSourceOneShot(Configurations._configs.playerConfig.GetExpCountEndedClip(out float volume2), volume2, AudioChannel.MissionReward);

            onLevelProgressEnd?.Invoke();

            onRewardProgressStart?.Invoke();
            // The count loop stays allocated but silent during the delay, and resumes for the
            // reward phase.
            expCountSource.Pause();
            yield return new WaitForSeconds(rewardProgressDelay);
            expCountSource.UnPause();

            // Resets to the start of the range so the reward phase replays it with its own
            // duration.
            currentValue = lastValue;
            currentTime = 0;
            targetTime = rewardProgressAnimationTime;
            shownLevel = PlayerData.GetLevel((int)lastValue);

            while (currentValue < targetValue)
            {
                currentTime += Time.deltaTime;
                currentValue = Mathf.Lerp(lastValue, targetValue, currentTime / targetTime);
                maxLevelProgressbar.value = GetMaxLevelProgress(currentValue);

                int newLevel = PlayerData.GetLevel((int)currentValue);

                // Unlocks the element for each newly reached level. The count check skips levels
                // beyond the configured list; with 10 elements, reaching level 11 unlocks nothing.
                if (newLevel > shownLevel && (newLevel - 1) < playerLevelRewards.Count)
                {
                    shownLevel = newLevel;
                    playerLevelRewards[newLevel - 1].Unlock(newLevel, true);
                    onRewardLevelUp?.Invoke();
                }

                yield return null;
            }
            
            AudioSystem.Spawn2DSourceOneShot(Configurations._configs.playerConfig.GetExpCountEndedClip(out float volume3), volume3, AudioChannel.MissionReward);

            AudioSystem.DespawnSource(expCountSource);
            expCountSource = null;

            onRewardProgressEnd?.Invoke();

            // Destroys the blocker added at the start; IsUpdatingProgress is cleared only after
            // this cleanup.
            Destroy(playerLevelScrollRect.gameObject.GetComponent<NavigationBlocker>());
            IsUpdatingProgress = false;
        }

        #endregion

        #region Titles

        /// <summary>
        /// Shows the current title. When a titles container exists, it builds one element per
        /// configured title and remembers the one matching the stored title ID as selected.
        /// </summary>
        private void InitializeTitle()
        {
            titleLocaField.SetLoca(PlayerInfo.GetCurrentTitleLocaID());

            if (titlesContainer != null)
            {
                // worldPositionStays is false, so the sub-panel keeps its local layout values
                // under its new parent.
                titlesPanel.transform.SetParent(transform.parent, false);

                string current = PlayerData.GetCurrentTitle().ID;
                List<PlayerConfig.PlayerTitleConfig> everyTitle = PlayerData.GetAllTitles();

                for (int i = 0; i < everyTitle.Count; i++)
                {
                    PlayerConfig.PlayerTitleConfig title = everyTitle[i];

                    // The empty-title entry is replaced by a generated config with the "No Title"
                    // name, the same ID, noTitleLocaID and a default unlock ID.
                    if (everyTitle[i].ID == emptyTitleID)
                    {
                        title = new PlayerConfig.PlayerTitleConfig("No Title", everyTitle[i].ID, noTitleLocaID, new ObjectiveUnlockID());
                    }

                    GameObject instance = Instantiate(titlePrefab, titlesContainer);
                    bool selected = title.ID == current;
                    UiPlayerTitleElement titleElement = instance.GetComponent<UiPlayerTitleElement>();
                    titleElement.Initialize(this, title, selected);

                    if (selected)
                    {
                        currentSelectedTitle = titleElement;
                    }
                }
            }
        }

        /// <summary>
        /// Ignored while this panel's content is hidden, so the title list only opens from a
        /// visible profile.
        /// </summary>
        public void ToggleTitleContainer()
        {
            if (!content.gameObject.activeSelf)
            {
                return;
            }

            titlesPanel.SetContentActive(!titlesPanel.isActive);
        }

        /// <summary>
        /// Stores the title in player data, then updates every title text field. Listeners of
        /// onTitleDeselect run after the new selection has been recorded.
        /// </summary>
        public void SetTitle(UiPlayerTitleElement selectedTitleElement, string titleID, string locaID)
        {
            currentSelectedTitle = selectedTitleElement;
            PlayerData.SetTitle(titleID);
            titleLocaField.SetLoca(locaID);

            if (titleLocaFieldSecondary != null)
            {
                titleLocaFieldSecondary.SetLoca(locaID);
            }

            bannerTitleLocaField.SetLoca(locaID);

            onTitleDeselect?.Invoke();
        }

        #endregion

        #region BannerAndIcon

        /// <summary>
        /// Skipped entirely without a banner panel. The three banner views are initialized only
        /// after every category's elements and stored defaults exist.
        /// </summary>
        private void InitializeBanner()
        {
            if (bannerPanel != null)
            {
                bannerPanel.transform.SetParent(transform.parent, false);
                bannerTitleLocaField.SetLoca(PlayerData.GetCurrentTitle().LocaID);

                for (int i = 0; i < bannerSettings.Length; i++)
                {
                    BannerSetting setting = bannerSettings[i];
                    CreateBannerElements(setting);
                }

                playerBanner.Initialize();
                playerBannerPreview.Initialize();
                playerBannerSmall.Initialize();
            }
        }

        /// <summary>
        /// Both steps are deferred to end of frame, so the active-container check and layout
        /// rebuild see changes made during the click.
        /// </summary>
        private void OnBannerTabClick()
        {
            StartCoroutine(DelayedColorRebuild());
            RebuildBannerContainerDelayed();
        }

        /// <summary>
        /// Replaces all swatches with those of the first banner setting whose container is active.
        /// It also resets SelectedBannerColor to that category's stored color; with no active
        /// setting, the old swatches are removed and none are created.
        /// </summary>
        private void CreateBannerColors()
        {
            for (int i = 0; i < bannerColors.Count; i++)
            {
                Destroy(bannerColors[i]);
            }

            bannerColors.Clear();

            BannerSetting setting = GetActiveBannerSetting();

            if (setting != null)
            {
                List<Color> colors = setting.PlayerBannerCategory.Colors;

                for (int i = 0; i < colors.Count; i++)
                {
                    GameObject instance = Instantiate(bannerColorPrefab, bannerColorContainer);
                    instance.GetComponent<UiBannerColorElement>().Initialize(this, colors[i], setting.Type);
                    bannerColors.Add(instance);
                }

                SelectedBannerColor = PlayerData.GetCurrentBannerElementColor(setting.Type);
            }
        }

        /// <summary>
        /// Binds the category to the setting and wires its tab button. If no element is stored yet,
        /// it stores the category's default element with a color picked by Helper.RandomRange from
        /// the category's colors. It then creates one element per visible config, marking the
        /// stored one as selected.
        /// </summary>
        private void CreateBannerElements(BannerSetting setting)
        {
            setting.PlayerBannerCategory = PlayerData.GetPlayerBannerCategory(setting.Type);
            setting.Button.onClick.AddListener(OnBannerTabClick);
            string currentID = PlayerData.GetCurrentBannerElementID(setting.Type);
            SelectedBannerColor = PlayerData.GetCurrentBannerElementColor(setting.Type);

            // An empty or null stored ID counts as "nothing chosen", and the default is written
            // back so later runs find it.
            if (string.IsNullOrEmpty(currentID))
            {
                int index = setting.PlayerBannerCategory.DefaultBannerArrayElementIndex;
                currentID = setting.PlayerBannerCategory.PlayerBannerConfigs[index].ID;
                int colorIndex = Helper.RandomRange(0, setting.PlayerBannerCategory.Colors.Count);
                SelectedBannerColor = setting.PlayerBannerCategory.Colors[colorIndex];
                PlayerData.SetPlayerBannerElement(currentID, SelectedBannerColor, setting.Type);
                PlayerData.SetBannerElementColor(SelectedBannerColor, setting.Type);
            }

            for (int i = 0; i < setting.PlayerBannerCategory.PlayerBannerConfigs.Count; i++)
            {   
                PlayerConfig.PlayerBannerConfig config = setting.PlayerBannerCategory.PlayerBannerConfigs[i];

                // Hidden configs appear only after their unlock objective is completed.
                if (config.IsHidden && !MetaProgression.IsObjectiveCompleted(config.UnlockID))
                    continue;

                UiPlayerBannerElement bannerElement = Instantiate(bannerPrefab, setting.Container).GetComponent<UiPlayerBannerElement>();
                bannerElement.Initialize(this, setting.Type, config, config.ID == currentID);
            }
        }

        /// <summary>
        /// Rebuilds each category's collapsible group first, then the outer elements container.
        /// </summary>
        public void RebuildBannerContainer()
        {
            for (int i = 0; i < bannerSettings.Length; i++)
            {
                bannerSettings[i].RebuildLayout();
            }

            Helper.ForceRebuildLayout(bannerElementsContainer);
        }

        public void RebuildBannerContainerDelayed()
        {
            StartCoroutine(DelayedRebuild());
        }

        /// <summary>
        /// Waits to end of frame so changes made earlier in the frame are in place before the
        /// rebuild.
        /// </summary>
        private IEnumerator DelayedRebuild()
        {
            yield return new WaitForEndOfFrame();
            RebuildBannerContainer();
        }

        private IEnumerator DelayedColorRebuild()
        {
            yield return new WaitForEndOfFrame();
            CreateBannerColors();
        }

        /// <summary>
        /// Returns the first setting of the given type, or null when none is configured.
        /// </summary>
        private BannerSetting GetBannerSettingByType(PlayerConfig.PlayerBannerCategoryType type)
        {
            for (int i = 0; i < bannerSettings.Length; i++)
            {
                if (bannerSettings[i].Type == type)
                {
                    return bannerSettings[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first setting whose container is active, or null when none is.
        /// </summary>
        private BannerSetting GetActiveBannerSetting()
        {
            for (int i = 0; i < bannerSettings.Length; i++)
            {
                if (bannerSettings[i].IsActive)
                {
                    return bannerSettings[i];
                }
            }

            return null;
        }

        /// <summary>
        /// The type must have a configured banner setting, since the lookup result is used without
        /// a check.
        /// </summary>
        public void AddOnDeselect(PlayerConfig.PlayerBannerCategoryType type, System.Action action)
        {
            BannerSetting setting = GetBannerSettingByType(type);
            setting.OnDeselect += action;
        }

        public void RemoveOnDeselect(PlayerConfig.PlayerBannerCategoryType type, System.Action action)
        {
            BannerSetting setting = GetBannerSettingByType(type);
            setting.OnDeselect -= action;
        }

        /// <summary>
        /// Stores the element, lets the category's listeners react through OnDeselect, then redraws
        /// every banner view.
        /// </summary>
        public void SetBannerElement(string id, PlayerConfig.PlayerBannerCategoryType type)
        {
            PlayerData.SetPlayerBannerElement(id, type);
            GetBannerSettingByType(type).OnDeselect?.Invoke();
            ApplyBanners();
        }

        /// <summary>
        /// Same as the overload above, but stores the color together with the element.
        /// </summary>
        public void SetBannerElement(string id, Color color, PlayerConfig.PlayerBannerCategoryType type)
        {
            PlayerData.SetPlayerBannerElement(id, color, type);
            GetBannerSettingByType(type).OnDeselect?.Invoke();
            ApplyBanners();
        }

        /// <summary>
        /// Changes only the color. The category's OnDeselect listeners are not invoked.
        /// </summary>
        public void SetBannerElementColor(Color color, PlayerConfig.PlayerBannerCategoryType type)
        {
            SelectedBannerColor = color;
            PlayerData.SetBannerElementColor(color, type);
            ApplyBanners();
        }

        /// <summary>
        /// Redraws the main, preview and small banners from player data.
        /// </summary>
        private void ApplyBanners()
        {
            playerBanner?.ApplyBannerData();
            playerBannerPreview?.ApplyBannerData();
            playerBannerSmall?.ApplyBannerData();
        }

        #endregion

        /// <summary>
        /// On activation, stores current experience as shown without animating, then redraws text,
        /// bars, level and rewards from it. Deactivation only runs the base behaviour.
        /// </summary>
        public override void ActivateContent(bool activate = true, System.Action callback = null, bool tryUseHook = true)
        {
            base.ActivateContent(activate, callback, tryUseHook);

            if (activate)
            {
                TempUpdateProgressImmediate();
                TempSetAllProgress();
            }
        }

        /// <summary>
        /// Acts only while an animation runs. Because the target was stored as last shown before
        /// the animation began, this jumps text, bars, level and rewards to the end state, releases
        /// the count sound and fires both end events.
        /// </summary>
        private void SetAllProgress()
        {
            if (IsUpdatingProgress)
            {
                int shownExperience = PlayerData.GetTheLastShownExperience(ThemeType.Default);
                PlayerData.SetProgressText(shownExperience, progressCurrentNumberField, progressTargetNumberField);

                maxLevelProgressbar.value = GetMaxLevelProgress(shownExperience);
                levelProgressbar.value = PlayerData.Progress(shownExperience);

                int level = PlayerData.GetLevel(shownExperience);
                SetLevelField(level);
                int levelCorrection = level;

                // Passes the final level to every reward element with the animation flag false,
                // unlike the per-level calls in the coroutines, which pass true.
                for (int i = 0; i < playerLevelRewards.Count; i++)
                {
                    playerLevelRewards[i].Unlock(levelCorrection, false);
                }

                if (expCountSource != null)
                {
                    AudioSystem.DespawnSource(expCountSource);
                }

                expCountSource = null;

                onLevelProgressEnd?.Invoke();
                onRewardProgressEnd?.Invoke();
                IsUpdatingProgress = false;
            }
        }

        /// <summary>
        /// Unconditional version of SetAllProgress's redraw. It does not touch audio, events or
        /// IsUpdatingProgress.
        /// </summary>
        private void TempSetAllProgress()
        {
            int shownExperience = PlayerData.GetTheLastShownExperience(ThemeType.Default);
            PlayerData.SetProgressText(shownExperience, progressCurrentNumberField, progressTargetNumberField);

            maxLevelProgressbar.value = GetMaxLevelProgress(shownExperience);
            levelProgressbar.value = PlayerData.Progress(shownExperience);

            int level = PlayerData.GetLevel(shownExperience);
            SetLevelField(level);
            int levelCorrection = level;

            for (int i = 0; i < playerLevelRewards.Count; i++)
            {
                playerLevelRewards[i].Unlock(levelCorrection, false);
            }
        }

        /// <summary>
        /// Flips the content between shown and hidden based on the inherited isActive.
        /// </summary>
        public void Toggle()
        {
            SetContentActive(!isActive);
        }

        /// <summary>
        /// An empty or null ID returns null. Otherwise the DisplayedObjective is taken from the
        /// prefab of the objective setting with that ID.
        /// </summary>
        public DisplayedObjective GetObjective(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            return Configurations._configs.objectives.GetSettingByID(id).GetPrefab.GetComponent<DisplayedObjective>();
        }

        #region BannerClasses

        /// <summary>
        /// Inspector-configured data for one banner category: its type, the tab button, the
        /// container for its elements and the groups whose layout is rebuilt.
        /// </summary>
        [System.Serializable]
        private class BannerSetting
        {
            [SerializeField]
            private string name = string.Empty;
            [SerializeField]
            private PlayerConfig.PlayerBannerCategoryType type;
            [SerializeField]
            private RectTransform collapsibleGroup;
            [SerializeField]
            private RectTransform container;
            [SerializeField]
            private ExtendedButton button;
            [SerializeField]
            private List<RectTransform> rebuildElements;

            public string Name { get => name; set => name = value; }
            public PlayerConfig.PlayerBannerCategoryType Type => type;
            public RectTransform Container => container;
            public RectTransform CollapsibleGroup => collapsibleGroup;
            public ExtendedButton Button => button;
            /// <summary>
            /// Assigned in CreateBannerElements from player data; it is null until then.
            /// </summary>
            public PlayerConfig.PlayerBannerCategory PlayerBannerCategory { get; set; }
            public System.Action OnDeselect { get; set; }
            /// <summary>
            /// A setting counts as active when its element container itself is active, regardless
            /// of its parents.
            /// </summary>
            public bool IsActive
            {
                get
                {
                    if (container.gameObject.activeSelf)
                    {
                        return true;
                    }

                    return false;
                }
            }

            public void RebuildLayout()
            {
                Helper.ForceRebuildLayout(collapsibleGroup);
            }
        }

        #endregion
    }
}
