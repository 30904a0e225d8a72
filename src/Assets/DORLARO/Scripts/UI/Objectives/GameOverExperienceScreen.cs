/*
 * Builds and animates the end-of-game results panel for the local player: name and level, a level
 * progress bar, the score, total experience, the merged-buildings reward and a tier, medal or
 * versus reward line. Awake hooks SetGeneralElements to the game's initialization event, which
 * lays out the panel for the current game mode and, in Free, MultiplayerCoop and Challenge,
 * subscribes OnGameOver to GameOver.onHandleRewardsCallback. ShowMultiplayerScreen and
 * ShowVersusScreen call OnGameOver directly. OnGameOver resets the fields to zero and starts
 * several CounterRoutine coroutines that interpolate from a start to a target value and push each
 * frame's value into text fields and sliders. The score counter stores its animated value in
 * currentScore, which the tier and medal callbacks read, and showEndScreen keeps OnGameOver from
 * running twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Networking;
using TerraScape.PlayerProfile;
using TerraScape.UI;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TerraScape.Objectives
{
    public class GameOverExperienceScreen : MonoBehaviour
    {
        /// <summary>
        /// Optional. In Free and MultiplayerCoop its score display is disabled, and opening it
        /// refreshes the live points through UpdateGeneralElements.
        /// </summary>
        [Header("Map Rating Panel")]
        [SerializeField] private MapRatingPanel optionalMapRatingPanel;

        /// <summary>
        /// endGameContainer, fullBackground and decorationContainer are only toggled through
        /// null-checked helpers, but xpRewardContainer.SetActive is called directly, so that field
        /// has to be assigned.
        /// </summary>
        [Header("Panel Elements")]
        [SerializeField] private GameObject endGameContainer;
        [SerializeField] private GameObject xpRewardContainer;
        [SerializeField] private GameObject fullBackground;
        [SerializeField] private GameObject decorationContainer;
        [SerializeField] private TMPLocalization bannerLocaField;

        [Header("Player")]
        [SerializeField] private TextMeshProUGUI playerNameField;
        [SerializeField] private TextMeshProUGUI playerLevelField;
        [SerializeField] private TMPLocalization playerTitleLocaField;
        /// <summary>
        /// Initialize is called on this without a null check in SetPlayerData, so it has to be
        /// assigned as well.
        /// </summary>
        [SerializeField] private PlayerBanner2D playerBanner2D;
        /// <summary>
        /// SetVersusPosition activates this entry and fills it with the local player's data and
        /// placement.
        /// </summary>
        [SerializeField] private MPVSPlayerEntry playerMPVSPlayerEntry;

        [Header("Points")]
        [SerializeField] private GameObject tierPointsGameObject;
        [SerializeField] private TextMeshProUGUI topPointsField;
        /// <summary>
        /// Fires each time the tier or challenge ranking shown during counting changes.
        /// onReachingTargetCount fires when the tier, medal or versus reward count finishes.
        /// </summary>
        [SerializeField] private UnityEvent onReachedMilestoneOnCounting;
        [SerializeField] private UnityEvent onReachingTargetCount;

        [Header("Tier")]
        [SerializeField] private GameObject tierContainer;
        [SerializeField] private Image tierImage;
        [SerializeField] private Image tierBackground;

        [Header("Progress")]
        [SerializeField] private Slider progressbar;
        [SerializeField] private Slider highlightedProgressbar;
        [SerializeField] private TextMeshProUGUI progressCurrentNumberField;
        [SerializeField] private TextMeshProUGUI progressTargetNumberField;
        /// <summary>
        /// Order while XP is counted: onLevelProgressStart once, then onLevelUp and
        /// onLevelUpWithValue for each detected level change, then onLevelProgressEnd once.
        /// </summary>
        [SerializeField] private UnityEvent onLevelProgressStart;
        [SerializeField] private UnityEvent onLevelUp;
        [SerializeField] private UnityEvent<int> onLevelUpWithValue;
        [SerializeField] private UnityEvent onLevelProgressEnd;

        [Header("Experience")]
        [SerializeField] private TextMeshProUGUI overallExpField;

        /// <summary>
        /// Shows the tier or ranking name. FormerlySerializedAs keeps values that were saved under
        /// the old field name.
        /// </summary>
        [FormerlySerializedAs("milestoneLocaField")]
        [SerializeField] private TMPLocalization mapRewardLocaField;

        [FormerlySerializedAs("milestoneExpField")]
        [SerializeField] private TextMeshProUGUI mapRewardExpField;
        [SerializeField] private TMPLocalization mergedBuildingsLocaField;
        [SerializeField] private TextMeshProUGUI mergedBuildingsCountField;
        [SerializeField] private TextMeshProUGUI mergedBuildingsExpField;
        /// <summary>
        /// In Challenge mode this id, followed by a space, is placed in front of the ranking's loca
        /// id before it is passed to mapRewardLocaField.
        /// </summary>
        [SerializeField] private string firstTimeLocaID;

        /// <summary>
        /// Set inside OnGameOver before any counter starts, so a second call from the reward
        /// callback or the Show methods returns early.
        /// </summary>
        private bool showEndScreen;

        /// <summary>
        /// Written every frame by OnScoreUpdate. OnUpdateTierCount and OnUpdateMedalCount read it,
        /// so the tier or ranking shown follows the animated score rather than the final score.
        /// </summary>
        private float currentScore;
        /// <summary>
        /// Last tier passed to SetTierData. It is compared each frame so tier visuals and the
        /// milestone event change only when the tier changes.
        /// </summary>
        private TierType currentTier;

        /// <summary>
        /// Looping sources that are spawned in a counter's onStart callback and despawned in its
        /// onComplete callback.
        /// </summary>
        private AudioSource scoreCountAudiosource;
        private AudioSource expCountAudiosource;

        /// <summary>
        /// Level currently displayed. It is reset from the starting XP by StartProgressCounter and
        /// raised in OnUpdateProgress whenever the animated XP reaches a higher level.
        /// </summary>
        private int shownLevel;
        /// <summary>
        /// Last ranking shown during Challenge medal counting. It is compared so that
        /// UpdateMapRating and the milestone event run only on a change.
        /// </summary>
        private MapRanking lastMapRanking;

        /// <summary>
        /// The subscription happens only if a game already exists when this component wakes.
        /// Without it, SetGeneralElements does not run through this path.
        /// </summary>
        private void Awake()
        {
            if (Game.currentGame != null)
            {
                Game.currentGame.onGameInitializationComplete += SetGeneralElements;
            }
        }


        /// <summary>
        /// Stopping the coroutines keeps counter callbacks from touching destroyed UI. Removing the
        /// handler from the static GameOver event prevents later calls into this destroyed
        /// instance. The initialization handler is removed inside SetGeneralElements itself.
        /// </summary>
        private void OnDestroy()
        {
            StopAllCoroutines();
            GameOver.onHandleRewardsCallback -= OnGameOver;
        }

        /// <summary>
        /// Both public entry points go straight to OnGameOver, which is guarded by showEndScreen,
        /// so calling either one repeatedly has no further effect.
        /// </summary>
        public void ShowMultiplayerScreen()
        {
            OnGameOver();
        }

        public void ShowVersusScreen(List<NetworkPlayer> players)
        {
            OnGameOver();
        }

        /// <summary>
        /// Unsubscribing first makes this run once per subscription even if the initialization
        /// event is raised again. Every branch shows the end container, hides the XP reward
        /// container and sets both progress bars to the progress at GameOver.startXp, so they start
        /// out level.
        /// </summary>
        private void SetGeneralElements()
        {
            Game.currentGame.onGameInitializationComplete -= SetGeneralElements;

            var gameMode = GameData.loadedData.GetCurrentGameMode();

            // Free and MultiplayerCoop show the tier points object and wait for
            // GameOver.onHandleRewardsCallback. Kingdom Terra maps additionally hide the top
            // background and decorations here.
            if (gameMode == GameMode.Free || gameMode == GameMode.MultiplayerCoop)
            {
                if (optionalMapRatingPanel != null)
                {
                    optionalMapRatingPanel.DisableScore();
                    optionalMapRatingPanel.onOpenPanel.AddListener(UpdateGeneralElements);
                }
                if (tierPointsGameObject != null)
                {
                    tierPointsGameObject.SetActive(true);
                }

                if (Game.currentGame.currentMapInfo.IsKingdomTerra)
                {
                    SetTopBackground(false);
                    SetDecorations(false);
                }
                
                SetPlayerData();
                // Both bars get the same starting value. Later only the highlighted bar moves, so
                // the gap between them shows the XP gained.
                SetProgressbar(MetaProgression.GetPlayerProfileData().Progress(GameOver.startXp));
                SetHighlightedProgressbar(MetaProgression.GetPlayerProfileData().Progress(GameOver.startXp));
                SetEndGameContainer(true);
                xpRewardContainer.SetActive(false);

                GameOver.onHandleRewardsCallback += OnGameOver;
            }
            else if (gameMode == GameMode.Challenge)
            {
                SetPlayerData();
                SetProgressbar(MetaProgression.GetPlayerProfileData().Progress(GameOver.startXp));
                SetHighlightedProgressbar(MetaProgression.GetPlayerProfileData().Progress(GameOver.startXp));
                SetEndGameContainer(true);
                xpRewardContainer.SetActive(false);
                SetTopBackground(true);
                SetDecorations(true);
                GameOver.onHandleRewardsCallback += OnGameOver;
            }
            else if (gameMode == GameMode.MultiplayerVS)
            {
                SetPlayerData();
                SetProgressbar(MetaProgression.GetPlayerProfileData().Progress(GameOver.startXp));
                SetHighlightedProgressbar(MetaProgression.GetPlayerProfileData().Progress(GameOver.startXp));
                SetEndGameContainer(true);
                xpRewardContainer.SetActive(false);
                SetTopBackground(true);
                SetDecorations(true);
            }
            else
            {
                SetEndGameContainer(true);
                SetPlayerData();
                SetProgressbar(MetaProgression.GetPlayerProfileData().Progress(GameOver.startXp));
                SetHighlightedProgressbar(MetaProgression.GetPlayerProfileData().Progress(GameOver.startXp));
                xpRewardContainer.SetActive(false);
                SetTopBackground(false);
                SetDecorations(false);
            }

            SetLevelProgressText();
        }

        /// <summary>
        /// Runs when the map rating panel opens and writes the local player's current points in
        /// Free and MultiplayerCoop. It does nothing in other modes.
        /// </summary>
        private void UpdateGeneralElements()
        {
            var gameMode = GameData.loadedData.GetCurrentGameMode();
            if (gameMode == GameMode.Free || gameMode == GameMode.MultiplayerCoop)
            {
                SetPoints(Game.currentGame.localPlayer.GetCurrentPoints());
            }
        }

        /// <summary>
        /// Each mode branch first shows the starting state: points 0, level and bars at
        /// GameOver.startXp, merged buildings at zero and an empty or placeholder reward line. It
        /// then starts the shared counters plus one mode-specific reward counter that replaces
        /// those placeholders frame by frame.
        /// </summary>
        private void OnGameOver()
        {
            if (showEndScreen) return;

            var gameMode = GameData.loadedData.GetCurrentGameMode();

            if (gameMode == GameMode.Free || gameMode == GameMode.MultiplayerCoop)
            {
                int targetXp = GameOver.startXp;
                SetPoints(0);
                SetTopBackground(true);
                SetPlayerLevel(MetaProgression.GetPlayerProfileData().GetLevel((int)targetXp));
                SetProgressbar(MetaProgression.GetPlayerProfileData().Progress(targetXp));
                SetHighlightedProgressbar(MetaProgression.GetPlayerProfileData().Progress(targetXp));
                MetaProgression.GetPlayerProfileData().SetProgressText((int)targetXp, progressCurrentNumberField, progressTargetNumberField);
                UpdateMergedBuildingsExp(Helper.ToLocaId(GameStatType.BuildingsBuiltTotal), 0.ToString(), 0.ToString());
                SetEndGameContainer(true);
                xpRewardContainer.SetActive(true);
                SetDecorations(true);
                showEndScreen = true;
                // Until the tier counter reaches a tier, the reward line and banner show the
                // no-tier text with 0 XP.
                UpdateMapRating(Configurations._configs.tiers.NoTierLoca, 0.ToString());
                SetBannerLoca(Configurations._configs.tiers.NoTierLoca);

                // The standard counters animate score, total XP, merged buildings and level
                // progress. The tier counter adds the tier reward, and reads currentScore as the
                // score counter advances it.
                StartStandardCounter();
                StartTierCounter();
            }
            else if (gameMode == GameMode.Challenge)
            {
                showEndScreen = true;
                int targetXp = GameOver.startXp;
                SetEndGameContainer(true);
                xpRewardContainer.SetActive(true);
                SetPoints(0);
                UpdateMergedBuildingsExp(Helper.ToLocaId(GameStatType.BuildingsBuiltTotal), 0.ToString(), 0.ToString());
                SetPlayerLevel(MetaProgression.GetPlayerProfileData().GetLevel(targetXp));
                MetaProgression.GetPlayerProfileData().SetProgressText((int)targetXp, progressCurrentNumberField, progressTargetNumberField);
                SetProgressbar(MetaProgression.GetPlayerProfileData().Progress(targetXp));
                SetHighlightedProgressbar(MetaProgression.GetPlayerProfileData().Progress(targetXp));
                // Challenge starts from the None ranking. StartMedalCounter either animates the
                // medal XP or sets the final ranking at once.
                UpdateMapRating(Helper.ToLocaId(MapRanking.None), 0.ToString());

                StartStandardCounter();
                StartMedalCounter(gameMode);
            }
            else if (gameMode == GameMode.MultiplayerVS)
            {
                showEndScreen = true;
                int targetXp = GameOver.startXp;
                SetPoints(0);
                SetTopBackground(true);
                SetPlayerLevel(MetaProgression.GetPlayerProfileData().GetLevel(targetXp));
                SetProgressbar(MetaProgression.GetPlayerProfileData().Progress(targetXp));
                SetHighlightedProgressbar(MetaProgression.GetPlayerProfileData().Progress(targetXp));
                MetaProgression.GetPlayerProfileData().SetProgressText((int)targetXp, progressCurrentNumberField, progressTargetNumberField);
                UpdateMergedBuildingsExp(Helper.ToLocaId(GameStatType.BuildingsBuiltTotal), 0.ToString(), 0.ToString());
                SetEndGameContainer(true);
                xpRewardContainer.SetActive(true);
                SetDecorations(true);
                // An empty loca id clears the reward text until the versus counter starts writing
                // to it.
                UpdateMapRating(string.Empty, 0.ToString());

                StartStandardCounter();
                StartVersusCounter();
            }
        }

        /// <summary>
        /// Fills the current and target number fields from the profile for the XP held before this
        /// match's reward.
        /// </summary>
        private void SetLevelProgressText()
        {
            MetaProgression.GetPlayerProfileData().SetProgressText(GameOver.startXp, progressCurrentNumberField, progressTargetNumberField);
        }

        /// <summary>
        /// Scans from the last entry backwards and returns the first ranking whose points threshold
        /// is met. If the list is ordered by ascending points, this is the highest ranking reached.
        /// Example: thresholds 100, 500 and 1000 with 600 points fail at 1000 and return the 500
        /// entry. Below every threshold, or with an empty list, a new default ChallengeRanking is
        /// returned.
        /// </summary>
        private ChallengeRanking GetChallengeRanking(int currentPoints)
        {
            var rankings = GameData.loadedData.challengeData.rankings;

            for (int i = rankings.Count - 1; i >= 0; i--)
            {
                if (currentPoints >= rankings[i].points)
                {
                    return rankings[i];
                }
            }

            return new ChallengeRanking();
        }

        /// <summary>
        /// Computes a shared placement in which the index grows only when a player's points are
        /// lower than the previous player's, so equal points share a place. Example: points 900,
        /// 900 and 700 give 0, 0 and 1. The loop stops at the local player's entry. If that player
        /// is not in the list, the entry stays untouched.
        /// </summary>
        private void SetVersusPosition(List<NetworkPlayer> players)
        {
            int firstPlayerIndex = 0;

            for (int i = 0; i < players.Count; i++)
            {
                if (i > 0)
                {
                    var currentPlayer = players[i];
                    var previousPlayer = players[i - 1];

                    if (currentPlayer.GetPlayerPoints() < previousPlayer.GetPlayerPoints())
                    {
                        firstPlayerIndex++;
                    }
                }

                if (players[i].GetPlayerId() == Game.currentGame.localPlayer.GetPlayerId())
                {
                    playerMPVSPlayerEntry.gameObject.SetActive(true);
                    playerMPVSPlayerEntry.SetPlayerData(players[i].playerData, firstPlayerIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// With a real tier, shows its icon and background colour and, in Free and MultiplayerCoop
        /// only, its banner text. For TierType.None only the banner switches to the no-tier text,
        /// and the tier container keeps its current visibility.
        /// </summary>
        public void SetTierData(TierType currentTier)
        {
            if (currentTier != TierType.None)
            {
                var tierData = Configurations._configs.tiers.GetTierByType(currentTier);
                SetTierImageAndBackgroundColor(true, tierData.Icon, tierData.BackgroundColor);

                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
                {
                    SetBannerLoca(tierData.TierLoca);
                }
                else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
                {
                    SetBannerLoca(tierData.TierLoca);
                }
            }
            else
            {
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
                {
                    SetBannerLoca(Configurations._configs.tiers.NoTierLoca);
                }
                else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
                {
                    SetBannerLoca(Configurations._configs.tiers.NoTierLoca);
                }
            }
        }

        /// <summary>
        /// Asks the map which tier the given points reach, using the default game-speed points
        /// multiplier, and returns that tier's config. Returns null when no config exists for that
        /// tier type.
        /// </summary>
        private Tier GetTier(int points)
        {
            var tierType = Game.currentGame.currentMapInfo.GetCurrentReachedTierFromPoints(points, GameData.defaultGameSpeedPointsMultiplier).tierType;
            var tierConfig = Configurations._configs.tiers.GetTierByType(tierType);

            if (tierConfig == null)
            {
                return null;
            }

            return tierConfig;
        }

        /// <summary>
        /// Returns the reached tier's reward scaled by the map's tier reward multiplier, truncated
        /// to an int. Example: a reward of 150 with multiplier 1.25 gives 187.5, which becomes 187.
        /// Returns 0 when no tier config is found.
        /// </summary>
        private int GetTierExp(int points)
        {
            var tierType = Game.currentGame.currentMapInfo.GetCurrentReachedTierFromPoints(points, GameData.defaultGameSpeedPointsMultiplier).tierType;
            var tierConfig = Configurations._configs.tiers.GetTierByType(tierType);

            if (tierConfig == null)
            {
                return 0;
            }

            return (int)(tierConfig.Reward * Game.currentGame.currentMapInfo.MapTierRewardMultiplier);
        }

        /// <summary>
        /// All four counters run at the same time for pointsAnimationTime. The progress counter is
        /// delayed by that same time, so the level bar starts moving as the others finish.
        /// </summary>
        private void StartStandardCounter()
        {
            StartScoreCounter();
            StartOverallExpCounter();
            StartMergedBuildingsCounter();
            StartProgressCounter();
        }

        /// <summary>
        /// Two counters run side by side, one for the XP from built buildings and one for the
        /// building count. The initial call sets the loca text once, so the per-frame updates only
        /// need to replace the numbers.
        /// </summary>
        private void StartMergedBuildingsCounter()
        {
            int targetPoints = GetMergedBuildingsExperience(out RewardXP reward, out int count);
            string locaID = Helper.ToLocaId(GameStatType.BuildingsBuiltTotal);
            UpdateMergedBuildingsExp(locaID, 0.ToString(), count.ToString());

            StartCoroutine(CounterRoutine(0, targetPoints, pointsAnimationTime, null,
                (float value) => { UpdateMergedBuildingsExp(((int)value).ToString()); }, null));

            StartCoroutine(CounterRoutine(0, count, pointsAnimationTime, null,
                (float value) => { UpdateMergedBuildingsCount(((int)value).ToString()); }, null));
        }

        /// <summary>
        /// Counts the displayed score from 0 to the local player's final points. Looping count
        /// audio plays for the duration.
        /// </summary>
        private void StartScoreCounter()
        {
            int targetPointsScore = Game.currentGame.localPlayer.GetCurrentPoints();

            StartCoroutine(CounterRoutine(0, targetPointsScore, pointsAnimationTime, OnStartScoreCounter,
                OnScoreUpdate, OnCompleteScoreCounter));
        }

        private void OnStartScoreCounter()
        {
            scoreCountAudiosource = AudioSystem.Spawn2DSource(Configurations._configs.playerConfig.GetScoreCountClip(out var volume), volume);
            scoreCountAudiosource.loop = true;
            scoreCountAudiosource.Play();
        }

        /// <summary>
        /// Stores the animated value before displaying it, because the tier and medal callbacks
        /// read currentScore to decide what to show.
        /// </summary>
        private void OnScoreUpdate(float value)
        {
            currentScore = value;
            SetPoints((int)value);
        }

        private void OnCompleteScoreCounter()
        {
            AudioSystem.DespawnSource(scoreCountAudiosource);
        }

        /// <summary>
        /// Counts the tier's XP reward from zero. The tier shown is derived from the animated score
        /// in currentScore, not from this value.
        /// </summary>
        private void StartTierCounter()
        {
            int targetExperienceTier = GetTierExp(Game.currentGame.localPlayer.GetCurrentPoints());

            StartCoroutine(CounterRoutine(0, targetExperienceTier, pointsAnimationTime, null,
                OnUpdateTierCount, OnCompleteTierCount));
        }

        /// <summary>
        /// The points text follows the reward value every frame. Tier data, the rating text and the
        /// milestone event change only when the tier derived from currentScore differs from
        /// currentTier. If no tier config is found, only the points text is updated.
        /// </summary>
        private void OnUpdateTierCount(float value)
        {
            var tier = GetTier((int)currentScore);
            UpdateMapPoints(((int)value).ToString());

            if (tier != null)
            {
                if (currentTier != tier.TierType)
                {
                    SetTierData(tier.TierType);
                    UpdateMapRating(tier.TierLoca, ((int)value).ToString());
                    currentTier = tier.TierType;
                    onReachedMilestoneOnCounting?.Invoke();
                }
            }
        }

        private void OnCompleteTierCount()
        {
            onReachingTargetCount?.Invoke();
        }
        
        /// <summary>
        /// Animates from the starting XP to starting plus received XP, clamped to the total needed
        /// for the maximum level. Example: start 900, received 300 and a maximum of 1000 animate
        /// from 900 to 1000. At max level, or with no XP gained, no coroutine starts and the level
        /// progress events do not fire.
        /// </summary>
        private void StartProgressCounter()
        {
            float targetXp = GameOver.startXp;
            float receivedXp = GameOver.startXp + GameOver.receivedXp;
            int maxTotalExperience = MetaProgression.GetPlayerProfileData().GetMaxLevelTotalExperience();

            if (receivedXp > maxTotalExperience)
            {
                receivedXp = maxTotalExperience;
            }
            
            // Reset here so that OnUpdateProgress detects level-ups relative to the level held
            // before the reward.
            shownLevel = MetaProgression.GetPlayerProfileData().GetLevel((int)targetXp);

            if (shownLevel < MetaProgression.GetPlayerProfileData().GetMaxLevel())
            {
                if (GameOver.receivedXp > 0)
                {
                    StartCoroutine(CounterRoutine(targetXp, receivedXp, pointsAnimationTime, OnStartProgress,
                        OnUpdateProgress, OnCompleteProgress, pointsAnimationTime));
                }
            }
        }
        
        /// <summary>
        /// Runs after the delay, when the progress count actually begins. It starts the looping XP
        /// count sound and the progress start event.
        /// </summary>
        private void OnStartProgress()
        {
            expCountAudiosource = AudioSystem.Spawn2DSource(Configurations._configs.playerConfig.GetPlayerProgressExpCountClip(out var volume), volume);
            expCountAudiosource.loop = true;
            expCountAudiosource.Play();
            onLevelProgressStart?.Invoke();
        }

        /// <summary>
        /// Moves the highlighted bar by precise progress and refreshes the numbers from the
        /// truncated XP. On reaching a higher level, the base bar is hidden and the level label,
        /// sound and events update. If the XP crosses two levels in one frame, this reports only
        /// once, with the higher level.
        /// </summary>
        private void OnUpdateProgress(float value)
        {
            SetHighlightedProgressbar(MetaProgression.GetPlayerProfileData().ProgressPrecise(value));
            MetaProgression.GetPlayerProfileData().SetProgressText((int)value, progressCurrentNumberField, progressTargetNumberField);

            int level = MetaProgression.GetPlayerProfileData().GetLevel((int)value);

            if (level > shownLevel)
            {
                progressbar.gameObject.SetActive(false);
                
                AudioSystem.Spawn2DSourceOneShot(Configurations._configs.playerConfig.GetPlayerLevelUpClip(out var volume), volume);

                SetPlayerLevel(level);
                
                shownLevel = level;

                // The try block keeps an exception in an onLevelUp listener from skipping
                // onLevelUpWithValue and stopping the coroutine.
                try { onLevelUp?.Invoke();}
                catch (Exception e) { Debug.LogWarning(e); }
                onLevelUpWithValue?.Invoke(level);
            }
        }

        /// <summary>
        /// Plays the end sound, releases the looping source spawned in OnStartProgress and raises
        /// the progress end event.
        /// </summary>
        private void OnCompleteProgress()
        {
            AudioSystem.Spawn2DSourceOneShot(Configurations._configs.playerConfig.GetExpCountEndedClip(out var volume), volume);
            AudioSystem.DespawnSource(expCountAudiosource);
            onLevelProgressEnd?.Invoke();
        }
        
        /// <summary>
        /// Self-contained variant of the progress animation that drives progressbar itself over
        /// progressAnimationTime and keeps its own audio source and local shownLevel. With the loop
        /// condition &lt;=, the last pass can run with a ratio above 1, which Mathf.Lerp clamps to
        /// the target.
        /// </summary>
        private IEnumerator UpdateProgress()
        {
            float currentTime = 0f;
            float currentXp = 0f;
            
            int targetXp = GameOver.startXp;
            int shownLevel = MetaProgression.GetPlayerProfileData().GetLevel((int)targetXp);
            
            if (shownLevel < MetaProgression.GetPlayerProfileData().GetMaxLevel())
            {
                if (GameOver.receivedXp > 0)
                {
                    float receivedXp = GameOver.startXp + GameOver.receivedXp;
                    int maxTotalExperience = MetaProgression.GetPlayerProfileData().GetMaxLevelTotalExperience();

                    if (receivedXp > maxTotalExperience)
                    {
                        receivedXp = maxTotalExperience;
                    }
                    
                    AudioSource expCountAudiosource = AudioSystem.Spawn2DSource(Configurations._configs.playerConfig.GetPlayerProgressExpCountClip(out var volume), volume); 
                    expCountAudiosource.loop = true;
                    expCountAudiosource.Play();

                    onLevelProgressStart?.Invoke();

                    while (currentTime <= progressAnimationTime)
                    {
                        currentTime += Time.deltaTime;
                        currentXp = Mathf.Lerp(targetXp, receivedXp, currentTime / progressAnimationTime);
                        progressbar.value = MetaProgression.GetPlayerProfileData().ProgressPrecise(currentXp);
                        MetaProgression.GetPlayerProfileData().SetProgressText((int)currentXp, progressCurrentNumberField, progressTargetNumberField);

                        int level = MetaProgression.GetPlayerProfileData().GetLevel((int)currentXp);

                        if (level > shownLevel)
                        {
                            AudioSystem.Spawn2DSourceOneShot(Configurations._configs.playerConfig.GetPlayerLevelUpClip(out volume), volume);

                            SetPlayerLevel(level);
                            shownLevel = level;

                            try { onLevelUp?.Invoke();}
                            catch (Exception e) { Debug.LogWarning(e); }
                            onLevelUpWithValue?.Invoke(level);
                        }

                        yield return null;
                    }

                    AudioSystem.Spawn2DSourceOneShot(Configurations._configs.playerConfig.GetExpCountEndedClip(out volume), volume);
                    AudioSystem.DespawnSource(expCountAudiosource);
                    onLevelProgressEnd?.Invoke();
                }
            }
        }

        /// <summary>
        /// pointsAnimationTime is the duration of every CounterRoutine started by this class and
        /// the delay of the progress counter. progressAnimationTime is read only by UpdateProgress.
        /// </summary>
        [SerializeField] private float pointsAnimationTime = 3f;
        [SerializeField] private float additionalStatsPointsAnimationTime = 3f;
        [SerializeField] private float progressAnimationTime = 3f;

        /// <summary>
        /// Bundles one counter's range and callbacks with its latest value for the array-based
        /// CounterRoutine. The copying constructor keeps every field and replaces only
        /// currentValue, which is how each array element advances.
        /// </summary>
        private struct CounterInstance
        {
            public float startValue;
            public float targetValue;
            public Action onStart;
            public Action<float> onUpdate;
            public Action onComplete;

            public float currentValue;
            
            public CounterInstance(float startValue, float targetValue, Action onStart, Action<float> onUpdate, Action onComplete)
            {
                this.startValue = startValue;
                this.targetValue = targetValue;
                this.onStart = onStart;
                this.onUpdate = onUpdate;
                this.onComplete = onComplete;
                currentValue = 0f;
            }

            public CounterInstance(CounterInstance counterInstance, float value)
            {
                startValue = counterInstance.startValue;
                targetValue = counterInstance.targetValue;
                onStart = counterInstance.onStart;
                onUpdate = counterInstance.onUpdate;
                onComplete = counterInstance.onComplete;
                currentValue = value;
            }
        }

        /// <summary>
        /// Drives several counters on one shared clock: every onStart first, then each frame every
        /// element is rebuilt with its new interpolated value and reported, then every onComplete.
        /// The last frame's ratio is at least 1 and Lerp clamps it, so each counter ends on its
        /// target. With time 0 there are no updates, only the start and complete calls.
        /// </summary>
        private IEnumerator CounterRoutine(CounterInstance[] instances, float time)
        {
            float currentTime = 0f;
            
            for (int i = 0; i < instances.Length; i++)
            {
                instances[i].onStart?.Invoke();
            }
            
            while (currentTime < time)
            {
                currentTime += Time.deltaTime;
                
                for (int i = 0; i < instances.Length; i++)
                {
                    instances[i] = new CounterInstance(instances[i], Mathf.Lerp(instances[i].startValue, instances[i].targetValue, currentTime / time));
                    instances[i].onUpdate?.Invoke(instances[i].currentValue);
                }
                
                yield return null;
            }
            for (int i = 0; i < instances.Length; i++)
            {
                instances[i].onComplete?.Invoke();
            }
        }

        /// <summary>
        /// Counts the total XP awarded this match from zero up to GameOver.receivedXp.
        /// </summary>
        private void StartOverallExpCounter()
        {
            float targetExperience = GameOver.receivedXp;

            StartCoroutine(CounterRoutine(0, targetExperience, pointsAnimationTime, null, 
                OnUpdateOverallExpCount, null));
        }

        private void OnUpdateOverallExpCount(float value)
        {
            SetOverallExp((int)value);
        }

        /// <summary>
        /// Only Challenge mode takes a medal XP target. With a positive target, the medal counter
        /// animates it. Otherwise Challenge immediately shows the ranking for the final points with
        /// 0 XP, and in that case neither the milestone event nor onReachingTargetCount fires.
        /// </summary>
        private void StartMedalCounter(GameMode mode)
        {
            int targetExperienceMedal = 0;

            if (mode == GameMode.Challenge)
            {
                targetExperienceMedal = GameOver.receivedMedalXp;
            }

            if (targetExperienceMedal > 0)
            {
                StartCoroutine(CounterRoutine(0, targetExperienceMedal, pointsAnimationTime, null,
                    OnUpdateMedalCount, OnCompleteMedalCount));
            }
            else
            {
                if (mode == GameMode.Challenge)
                {
                    string locaText = mode == GameMode.Challenge ? firstTimeLocaID + " " : string.Empty;
                    UpdateMapRating(locaText + Helper.ToLocaId(GetChallengeRanking((int)Game.currentGame.localPlayer.GetCurrentPoints()).mapRanking), 0.ToString());
                }
            }
        }

        /// <summary>
        /// The ranking comes from the animated currentScore, so it can step up several times while
        /// the medal XP counts. The rating text and milestone event change only when the ranking
        /// differs from lastMapRanking.
        /// </summary>
        private void OnUpdateMedalCount(float value)
        {
            var mode = GameData.loadedData.GetCurrentGameMode();
            MapRanking currentMapRanking = MapRanking.None;

            if (mode == GameMode.Challenge)
            {
                currentMapRanking =  GetChallengeRanking((int)currentScore).mapRanking;
            }

            UpdateMapPoints(((int)value).ToString());

            if (lastMapRanking != currentMapRanking)
            {
                string locaText = mode == GameMode.Challenge ? firstTimeLocaID + " " : string.Empty;
                UpdateMapRating(locaText + Helper.ToLocaId(currentMapRanking), ((int)value).ToString());
                lastMapRanking = currentMapRanking;
                onReachedMilestoneOnCounting?.Invoke();
            }
        }

        private void OnCompleteMedalCount()
        {
            onReachingTargetCount?.Invoke();
        }
        
        /// <summary>
        /// The versus reward is computed from the local player's final points with the default
        /// theme.
        /// </summary>
        private void StartVersusCounter()
        {
            int targetExperienceMedal = GameOver.GetRewardForMultiplayerVS(Game.currentGame.localPlayer.GetCurrentPoints(), ThemeType.Default);

            StartCoroutine(CounterRoutine(0, targetExperienceMedal, pointsAnimationTime, null,
                OnUpdateVersusCount, OnCompleteVersusCount));
        }

        /// <summary>
        /// Each frame writes the current animated score to the rating field and the counted reward
        /// to the points field.
        /// </summary>
        private void OnUpdateVersusCount(float value)
        {
            UpdateMapRating(((int)currentScore).ToString(), ((int)value).ToString());
        }

        private void OnCompleteVersusCount()
        {
            onReachingTargetCount?.Invoke();
        }

        /// <summary>
        /// Combined score and versus reward animation in a single coroutine with its own audio.
        /// Nothing is animated when the reward is zero, but onComplete is still invoked.
        /// </summary>
        private IEnumerator CountVersusPoints(Action onComplete)
        {
            float currentScore = 0;
            int targetPointsScore = Game.currentGame.localPlayer.GetCurrentPoints();

            float currentExperience = 0;
            int targetExperienceTier = GameOver.GetRewardForMultiplayerVS(Game.currentGame.localPlayer.GetCurrentPoints(), ThemeType.Default);

            float currentTime = 0;

            if (targetExperienceTier > 0)
            {
                AudioSource scoreCountAudiosource = AudioSystem.Spawn2DSource(Configurations._configs.playerConfig.GetScoreCountClip(out var volume), volume);
                scoreCountAudiosource.loop = true;
                scoreCountAudiosource.Play();

                while (currentTime <= pointsAnimationTime)
                {
                    currentTime += Time.deltaTime;

                    currentScore = Mathf.Lerp(0, targetPointsScore, (currentTime / pointsAnimationTime));
                    currentExperience = Mathf.Lerp(0, targetExperienceTier, (currentTime / pointsAnimationTime));

                    SetPoints((int)currentScore);
                    UpdateMapRating(((int)currentScore).ToString(), ((int)currentExperience).ToString());
                    yield return null;
                }

                AudioSystem.DespawnSource(scoreCountAudiosource);
                onReachingTargetCount?.Invoke();
            }

            onComplete?.Invoke();
        }

        /// <summary>
        /// Combined score and medal animation. The local lastMapRanking starts at None, so the
        /// first ranking other than None triggers a rating update and the milestone event. With no
        /// medal XP, Challenge shows the final ranking at once.
        /// </summary>
        private IEnumerator CounterMedals(Action onComplete, GameMode mode)
        {
            float currentScore = 0;
            int targetPointsScore = Game.currentGame.localPlayer.GetCurrentPoints();

            float currentExperience = 0;
            int targetExperienceMedal = 0;

            if (mode == GameMode.Challenge)
            {
                targetExperienceMedal = GameOver.receivedMedalXp;
            }

            float currentTime = 0;
            MapRanking lastMapRanking = MapRanking.None;

            if (targetExperienceMedal > 0)
            {
                AudioSource scoreCountAudiosource = AudioSystem.Spawn2DSource(Configurations._configs.playerConfig.GetScoreCountClip(out var volume), volume);
                scoreCountAudiosource.loop = true;
                scoreCountAudiosource.Play();

                while (currentTime <= pointsAnimationTime)
                {
                    currentTime += Time.deltaTime;

                    currentScore = Mathf.Lerp(0, targetPointsScore, (currentTime / pointsAnimationTime));
                    currentExperience = Mathf.Lerp(0, targetExperienceMedal, (currentTime / pointsAnimationTime));

                    SetPoints((int)currentScore);
                    MapRanking currentMapRanking = MapRanking.None;

                    if (mode == GameMode.Challenge)
                    {
                        currentMapRanking = GetChallengeRanking((int)currentScore).mapRanking;
                    }

                    UpdateMapPoints(((int)currentExperience).ToString());

                    if (lastMapRanking != currentMapRanking)
                    {
                        string locaText = mode == GameMode.Challenge ? firstTimeLocaID + " " : string.Empty;
                        UpdateMapRating(locaText + Helper.ToLocaId(currentMapRanking), ((int)currentExperience).ToString());
                        lastMapRanking = currentMapRanking;
                        onReachedMilestoneOnCounting?.Invoke();
                    }

                    yield return null;
                }

                AudioSystem.DespawnSource(scoreCountAudiosource);
                onReachingTargetCount?.Invoke();
            }
            else
            {
                if (mode == GameMode.Challenge)
                {
                    string locaText = mode == GameMode.Challenge ? firstTimeLocaID + " " : string.Empty;
                    UpdateMapRating(locaText + Helper.ToLocaId(GetChallengeRanking((int)Game.currentGame.localPlayer.GetCurrentPoints()).mapRanking), 0.ToString());
                }
            }

            onComplete?.Invoke();
        }

        /// <summary>
        /// Combined score and tier animation. Unlike the medal and versus variants, it always
        /// spawns the count sound and runs for the full duration, even when the tier reward is
        /// zero.
        /// </summary>
        private IEnumerator CountTierPoints(Action onComplete)
        {
            float currentScore = 0;
            int targetPointsScore = Game.currentGame.localPlayer.GetCurrentPoints();

            float currentExperience = 0;
            int targetExperienceTier = GetTierExp(Game.currentGame.localPlayer.GetCurrentPoints());

            float currentTime = 0;

            TierType lastShownTier = TierType.None;

            AudioSource scoreCountAudiosource = AudioSystem.Spawn2DSource(Configurations._configs.playerConfig.GetScoreCountClip(out var volume), volume);
            scoreCountAudiosource.loop = true;
            scoreCountAudiosource.Play();
            
            while (currentTime <= pointsAnimationTime)
            {
                currentTime += Time.deltaTime;

                currentScore = Mathf.Lerp(0, targetPointsScore, (currentTime / pointsAnimationTime));
                currentExperience = Mathf.Lerp(0, targetExperienceTier, (currentTime / pointsAnimationTime));
                
                SetPoints((int)currentScore);

                Tier currentTier = GetTier((int)currentScore);
                UpdateMapPoints(((int)currentExperience).ToString());

                if (currentTier != null)
                {
                    if (lastShownTier != currentTier.TierType)
                    {
                        SetTierData(currentTier.TierType);
                        UpdateMapRating(currentTier.TierLoca, ((int)currentExperience).ToString());
                        lastShownTier = currentTier.TierType;
                        onReachedMilestoneOnCounting?.Invoke();
                    }
                }

                yield return null;
            }

            AudioSystem.DespawnSource(scoreCountAudiosource);
            onReachingTargetCount?.Invoke();
            onComplete?.Invoke();
        }

        /// <summary>
        /// Animates building count and building XP together, but only when at least one building
        /// was built. The loca text and final count are set first either way, and onComplete always
        /// runs.
        /// </summary>
        private IEnumerator ShowMergedBuildingsExperience(Action onComplete)
        {
            float currentPoints = 0;

            int targetPoints = GetMergedBuildingsExperience(out RewardXP reward, out int count);
            float currentCount = 0;
            string locaID = Helper.ToLocaId(GameStatType.BuildingsBuiltTotal);

            float currentTime = 0;
            UpdateMergedBuildingsExp(locaID, 0.ToString(), count.ToString());

            if (count > 0)
            {
                while (currentTime <= pointsAnimationTime)
                {
                    currentTime += Time.deltaTime;

                    currentCount = Mathf.Lerp(0, count, (currentTime / pointsAnimationTime));
                    currentPoints = Mathf.Lerp(0, targetPoints, (currentTime / pointsAnimationTime));
                    UpdateMergedBuildingsExp(locaID, ((int)currentPoints).ToString(), ((int)currentCount).ToString());
                    yield return null;
                }
            }

            onComplete?.Invoke();
        }

        /// <summary>
        /// XP equals the buildings-built stat times the configured XP per building. Example: 12
        /// buildings at 5 XP each give 60. The matching reward config is also returned through the
        /// out parameter and has to exist for this to work.
        /// </summary>
        private int GetMergedBuildingsExperience(out RewardXP reward, out int count)
        {
            count = Game.currentGame.localPlayer.GetGameStats().GetStatByType(GameStatType.BuildingsBuiltTotal);
            reward = Configurations._configs.rewardXPs.GetRewardByType(GameStatType.BuildingsBuiltTotal);

            return count * (reward.xp);
        }

        /// <summary>
        /// This setter and the ones after it skip their work when the serialized field is
        /// unassigned, so any of these UI elements can be left out of the prefab.
        /// </summary>
        private void SetOverallExp(int points)
        {
            if (overallExpField != null)
            {
                overallExpField.text = points.ToString();
            }
        }

        private void SetPoints(int points)
        {
            if (topPointsField != null)
            {
                topPointsField.text = points.ToString();
            }
        }

        private void SetTopBackground(bool state)
        {
            if (fullBackground != null)
            {
                fullBackground.SetActive(state);
            }
        }

        private void SetEndGameContainer(bool state)
        {
            if (endGameContainer != null)
            {
                endGameContainer.SetActive(state);
            }
        }

        private void SetDecorations(bool state)
        {
            if (decorationContainer != null)
            {
                decorationContainer.SetActive(state);
            }
        }

        private void SetBannerLoca(string locaID)
        {
            if (bannerLocaField != null)
            {
                bannerLocaField.SetLoca(locaID);
            }
        }

        /// <summary>
        /// Shows the profile's current OverallLevel. OnGameOver later replaces it with the level at
        /// the starting XP, so the level-up animation starts from the pre-reward level.
        /// </summary>
        private void SetPlayerData()
        {
            if (playerNameField != null)
            {
                playerNameField.text = GetSteamName();
            }

            if (playerTitleLocaField != null)
            {
                playerTitleLocaField.SetLoca(MetaProgression.GetPlayerProfileData().GetCurrentTitle().LocaID);
            }

            playerBanner2D.Initialize();
            SetPlayerLevel(MetaProgression.GetPlayerProfileData().OverallLevel);
        }

        private void SetPlayerLevel(int level)
        {
            if (playerLevelField != null)
            {
                playerLevelField.text = level.ToString();
            }
        }

        private void SetProgressbar(float progress)
        {
            if (progressbar != null)
            {
                progressbar.value = progress;
            }
        }

        private void SetHighlightedProgressbar(float progress)
        {
            if (highlightedProgressbar != null)
            {
                highlightedProgressbar.value = progress;
            }
        }

        /// <summary>
        /// Sets the reward line's loca text and its XP number together. UpdateMapPoints alone
        /// changes only the number.
        /// </summary>
        private void UpdateMapRating(string locaID, string experience)
        {
            if (mapRewardLocaField != null)
            {
                mapRewardLocaField.SetLoca(locaID);
            }

            UpdateMapPoints(experience);
        }

        private void UpdateMapPoints(string experience)
        {
            if (mapRewardExpField != null)
            {
                mapRewardExpField.text = experience;
            }
        }

        /// <summary>
        /// The three-argument overload sets loca, count and XP in one go. The single-argument
        /// overloads change one number each, so per-frame updates leave the loca text alone.
        /// </summary>
        private void UpdateMergedBuildingsExp(string locaID, string experience, string count)
        {
            if (mergedBuildingsCountField != null)
            {
                mergedBuildingsCountField.text = count;
            }

            if (mergedBuildingsLocaField != null)
            {
                mergedBuildingsLocaField.SetLoca(locaID);
            }

            if (mergedBuildingsExpField != null)
            {
                mergedBuildingsExpField.text = experience;
            }
        }

        private void UpdateMergedBuildingsExp(string experience)
        {
            if (mergedBuildingsExpField != null)
            {
                mergedBuildingsExpField.text = experience;
            }
        }

        private void UpdateMergedBuildingsCount(string count)
        {
            if (mergedBuildingsCountField != null)
            {
                mergedBuildingsCountField.text = count;
            }
        }

        /// <summary>
        /// Applies the tier sprite and background colour, then sets the container's visibility from
        /// state.
        /// </summary>
        private void SetTierImageAndBackgroundColor(bool state, Sprite sprite, Color color)
        {
            if (tierImage != null)
            {
                tierImage.sprite = sprite;
            }

            if (tierBackground != null)
            {
                tierBackground.color = color;
            }

            if (tierContainer != null)
            {
                tierContainer.SetActive(state);
            }
        }

        /// <summary>
        /// Returns the Steam persona name only when Steam is initialized, this is a Steam build and
        /// the name is neither empty nor "[unknown]". In every other case it returns "Player".
        /// </summary>
        private string GetSteamName()
        {
            if (Terrascape.Steamworks.SteamManager.Initialized)
            {
                if (Terrascape.Steamworks.SteamManager.IsSteamProject)
                {
                    string steamName = Steamworks.SteamFriends.GetPersonaName();

                    if (!string.IsNullOrEmpty(steamName) && !steamName.Equals("[unknown]"))
                    {
                        return steamName;
                    }
                }
            }

            return "Player";
        }
        
        /// <summary>
        /// Waits for the optional delay, calls onStart, then each frame advances elapsed time by
        /// Time.deltaTime and reports Lerp(start, target, elapsed / time) until the elapsed time
        /// reaches time, and finally calls onComplete. Example: time 3 with frames of 0.7 s reports
        /// at 0.7, 1.4, 2.1, 2.8 and 3.5 seconds, and the last report is clamped to the target.
        /// Without a delay, the first report happens during the StartCoroutine call.
        /// </summary>
        private IEnumerator CounterRoutine(float startValue, float targetValue, float time, 
            Action onStart, Action<float> onUpdate, Action onComplete, float delay = 0)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            
            float currentTime = 0;
            float currentValue = 0;

            onStart?.Invoke();

            while (currentTime < time)
            {
                currentTime += Time.deltaTime;
                currentValue = Mathf.Lerp(startValue, targetValue, currentTime / time);
                onUpdate?.Invoke(currentValue);
                yield return null;
            }

            onComplete?.Invoke();
        }
    }
}
