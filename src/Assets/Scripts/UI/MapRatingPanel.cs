/*
 * Shows the local player's points against a target, a rating or tier banner, game statistics and
 * game-over buttons, with each part branching on the current GameMode (Free, Challenge,
 * MultiplayerVS, MultiplayerCoop, Sandbox). Init hooks LateInit to the game's late-start event,
 * and LateInit runs the setup steps in a fixed order before it listens for point changes. Each
 * point change goes through TryUpdateRatingAndOpenPanel, which recomputes the rating in
 * UpdateMapRating and may open the panel. The shared fields currentMapRating and highestMapRating
 * decide whether a rating counts as newly reached. Nested MapRating, GameOverCondition and
 * StatisticsContainer hold the per-rating, per-state and per-statistics-block settings from the
 * inspector.
 */
using LumenWorks.Framework.IO.Csv;
using MyBox;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TMPro;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Map;
using TerraScape.Objectives;
using TerraScape.PlayerProfile;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class MapRatingPanel : Panel, IUiPanelState
    {
        [Header("Map Points")]
        [SerializeField] private GameObject scoreContainerGameObject;
        [SerializeField] private GameObject scoreGameObject;
        [SerializeField] private TextMeshProUGUI currentPointsTextfield;
        [SerializeField] private TextMeshProUGUI targetPointsTextfield;

        [Header("Map Rating Settings")]
        [SerializeField][Tooltip("The default rating settings used when the lowest tier was not reached.")] private MapRating defaultMapRating;
        [SerializeField][Tooltip("The map tiers in multiplayer - we only have none or gold here.")] private MapRating multiplayerMapRating;
        /// <summary>
        /// InitializeTargetPoints writes a challenge ranking into index (ranking value - 1), so the
        /// list must be ordered by MapRanking value starting at 1. GetMapCurrentRanking takes the
        /// last entry whose threshold is reached, so the thresholds must also ascend along the
        /// list.
        /// </summary>
        [SerializeField][Tooltip("The map tiers, should match the settings.")] private List<MapRating> mapRatings = new List<MapRating>();
        [SerializeField] private TextMeshProUGUI bannerTextfield;
        [SerializeField] private TMPLocalization bannerLoca;
        [SerializeField] private TMPLocalization descriptionLoca;
        /// <summary>
        /// When false, TryUpdateRatingAndOpenPanel still records the new rating and raises its
        /// events, but does not open the panel.
        /// </summary>
        [SerializeField] private bool openPanelOnRatingReached = true;

        [Header("Tiers")]
        [SerializeField] private GameObject tierContainer;
        [SerializeField] private Image tierImage;
        [SerializeField] private Image tierBackground;

        [Header("Statistics")]
        [SerializeField] private GameObject statisticsPanel;
        /// <summary>
        /// Selects which of StatisticsToggleFull, StatisticsToggleAdditional and
        /// StatisticsToggleStepwise acts when ToggleStatistics runs; the other two return without
        /// doing anything.
        /// </summary>
        [SerializeField] private StatisticsMode statisticsMode;
        [SerializeField] private List<StatisticsContainer> statisticsContainers = new List<StatisticsContainer>();
        /// <summary>
        /// Duration in seconds of the height animation in AnimateContainer. With zero the loop body
        /// never runs, so the container is shown or hidden without changing its height.
        /// </summary>
        [SerializeField] private float statisticsAnimationTime = 0.5f;

        [Header("Custom Markers")]
        [SerializeField] private RectTransform markerContainer;
        [SerializeField] private ProgressBarMarker markerPrefab;
        /// <summary>
        /// InitMarker places the bronze and silver markers only in Challenge mode, at their share
        /// of the three-star points.
        /// </summary>
        [SerializeField] private ProgressBarMarker markerBronze;
        [SerializeField] private ProgressBarMarker markerSilver;
        [SerializeField][Tooltip("Used for width to place markers.")] private RectTransform mapPointsContainer;
        [SerializeField][Tooltip("The left-right values are used to calculate an offset")] private RectTransform progressbarContainer;

        [Header("Progressbar Marker")]
        [SerializeField][Tooltip("Whether you want progress markers or not. With the current systemt Gold is always the Max Valuewhich means it should be disabled")] private bool showMarker = true;

        [Header("Game Over Conditions")]
        [SerializeField] private GameOverCondition[] gameOverConditions;
        [SerializeField] private Button nextChallengeButton;
        [SerializeField] private Button finishGameButton;
        /// <summary>
        /// DisableAllGameOverElements hides these objects, and DisableButtons makes the ones that
        /// carry a Button component non-interactable.
        /// </summary>
        [SerializeField] private List<GameObject> allGameOverButtons = new List<GameObject>();
        /// <summary>
        /// Shown in Challenge mode while the game is still running, after
        /// DisableAllGameOverElements has hidden the game-over buttons.
        /// </summary>
        [SerializeField] private List<GameObject> activatedChallengeNoRatingElements = new List<GameObject>();
        /// <summary>
        /// Counterpart of the challenge list, used for both MultiplayerVS and MultiplayerCoop.
        /// </summary>
        [SerializeField] private List<GameObject> activatedMultiplayerNoRatingElements = new List<GameObject>();

        [Header("Notifications")]
        [SerializeField] private bool pauseNotificationsOnOpen = true;

        [Header("Locas")]
        [SerializeField] private string multiplayerBannerLocaId = "ui_multiplayer";
        [SerializeField] private string sandboxBannerLocaId = "ui_creative_mode";

        [Header("Camera Mask")]
        [SerializeField] private CameraLockMask cameraLockMask;

        [Header("Events")]
        [SerializeField] private bool showEvents = true;
        [ConditionalField(nameof(showEvents))] public UnityEvent onRatingReached;
        [ConditionalField(nameof(showEvents))] public UnityEvent onOpenPanel;
        [ConditionalField(nameof(showEvents))] public UnityEvent onClosePanel;
        [ConditionalField(nameof(showEvents))] public UnityEvent onOpenStatistics;
        [ConditionalField(nameof(showEvents))] public UnityEvent onCloseStatistics;
        [ConditionalField(nameof(showEvents))] public UnityEvent onOpenGameOver;

        /// <summary>
        /// Highest tier reached so far, used in Free and Coop modes. InitTier and UpdateTier set
        /// it, and SetTierMarker reads it to list the earlier tiers, so it must be set before
        /// markers are built.
        /// </summary>
        private TierType currentReachedTier;
        /// <summary>
        /// Markers instantiated by CreateCustomMarker. SetTierMarker destroys and clears them
        /// before each rebuild, so markers never pile up across tier changes.
        /// </summary>
        private List<ProgressBarMarker> currentCustomMarkers = new List<ProgressBarMarker>();
        /// <summary>
        /// Rating that matches the current points; it drives the banner colour and texts and the
        /// activated elements in SetDetails.
        /// </summary>
        private MapRating currentMapRating;
        /// <summary>
        /// Best rating counted so far. A new rating is reported only when its point threshold
        /// exceeds this one's.
        /// </summary>
        private MapRating highestMapRating;
        /// <summary>
        /// Reads highestMapRating, which is only assigned once LateInit has run InitMapRating.
        /// </summary>
        public MapRanking HighestMapRanking { get { return highestMapRating.mapRanking; } }
        /// <summary>
        /// Shown as the MultiplayerVS target when no positive map goal is set.
        /// </summary>
        private static string endlessSign = "∞";
        /// <summary>
        /// Set to true in InitMapRating when the highest rating is Diamond; no other code in this
        /// class sets it.
        /// </summary>
        public bool ShownGameOverPanel { get; set; } = false;

        /// <summary>
        /// Runs Start first, then either defers rating setup to LateInit or, with rating disabled,
        /// hides each rating's marker.
        /// </summary>
        public void Init(bool enableRating = true)
        {
            Start();

            if (enableRating)
            {
                // Removing the handler before adding it keeps a single LateInit subscription when
                // Init runs more than once.
                Game.currentGame.onLateStartLocalGame -= LateInit;
                Game.currentGame.onLateStartLocalGame += LateInit;
            }
            else
            {
                foreach (var rating in mapRatings)
                {
                    rating.marker.gameObject.SetActive(false);
                }
            }
        }

        protected override void OnDestroy()
        {
            // Drops the handlers added by Init and InitTier; removing a handler that was never
            // added leaves a C# event unchanged.
            Game.currentGame.onLateStartLocalGame -= LateInit;
            PointsManager.onTargetTierChanged -= UpdateTier;
            UiManager.RemoveActivePanel(gameObject);

            base.OnDestroy();
        }

        /// <summary>
        /// The order matters. InitializeTargetPoints writes the challenge thresholds before
        /// InitMapRating and InitMarker read them. InitTier sets currentReachedTier before
        /// SetTierMarker uses it. Point-change listening starts last, so no rating update runs on
        /// half-initialised state.
        /// </summary>
        private void LateInit()
        {
            CacheReferences();
            InitializeTargetPoints();
            InitMapRating();
            InitDisableGameOverElements();
            InitTier();
            InitMarker();
            InitStatistics();
            InitPointsChange();
        }
        private void CacheReferences()
        {
        }

        private void InitPointsChange()
        {
            // Returns early when no game exists, so no listener is added in that case.
            if (Game.currentGame == null) return;
            Game.currentGame.gameMenu.PointsManager.onMapPointsChange.AddListener(OnPointsChanged);
        }

        private void InitDisableGameOverElements()
        {
            // Free mode shows the running-state game-over content. The other rating modes hide
            // every game-over button and show their mode's no-rating elements instead. Sandbox
            // matches none of the branches.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
            {
                SetContentOnConditionChange(GameOverState.running);
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                DisableAllGameOverElements();
                activatedChallengeNoRatingElements.ForEach(x => x.SetActive(true));
                SetNextChallengeButton();
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
            {
                DisableAllGameOverElements();
                activatedMultiplayerNoRatingElements.ForEach(x => x.SetActive(true));
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                DisableAllGameOverElements();
                activatedMultiplayerNoRatingElements.ForEach(x => x.SetActive(true));
            }

            // Outside Free mode SetFinishGameButton hides the finish button in every case.
            SetFinishGameButton(Game.currentGame.localPlayer.GetGameOverState());
        }

        private void DisableAllGameOverElements()
        {
            for (int i = 0; i < allGameOverButtons.Count; i++)
            {
                // SetActive is called only on objects that are currently active.
                if(allGameOverButtons[i].activeSelf)
                    allGameOverButtons[i].SetActive(false);
            }
        }

        private void InitMapRating()
        {
            // While a winning requirement for the map is active, the points-based rating is
            // skipped, and currentMapRating falls back to the default below when still unset.
            if (!GlobalObjectiveManager.HasActiveWinMapRequirementsData())
            {
                currentMapRating = GetMapCurrentRanking();
            }

            // On the first LateInit, highestMapRating is still unset here, so this check only
            // matters on later calls.
            if(highestMapRating != null)
            {
                if(highestMapRating.mapRanking == MapRanking.Diamond)
                {
                    ShownGameOverPanel = true;
                }
            }

            if (currentMapRating == null)
            {
                // Both fields start on the default rating, so ReachedNewRankingFirstTimeInSession
                // compares against the default threshold.
                currentMapRating = defaultMapRating;
                highestMapRating = defaultMapRating;
            }

            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                // prevents map rating menu from openening again when loading a higher challenge star score than the current session setup.
                if ((int)currentMapRating.mapRanking > Game.currentGame.localPlayer.GetGameStats().highestMedalValue)
                {
                    // The stored medal value is compared as the integer value of MapRanking.
                    highestMapRating = currentMapRating;
                }
                else
                {
                    // Takes the rating matching the medal already stored for the player as the
                    // highest. Example: stored value 2 while the points give ranking 1 makes the
                    // ranking-2 entry the highest, so reaching ranking 2 again is not reported,
                    // but reaching 3 is. If no entry matches, highestMapRating keeps its previous
                    // value.
                    MapRanking apiRating = (MapRanking)Game.currentGame.localPlayer.GetGameStats().highestMedalValue;
                    for (int i = 0; i < mapRatings.Count; i++)
                    {
                        if(mapRatings[i].mapRanking == apiRating)
                        {
                            highestMapRating = mapRatings[i];
                        }
                    }
                }
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
            {
                // Counts the multiplayer rating as already reached when the loaded points meet the
                // map goal, so reaching it is not announced a second time.
                if (Game.currentGame.localPlayer.GetCurrentPoints() >= GameOver.multiplayerMapGoal)
                {
                    highestMapRating = multiplayerMapRating;
                }
            }
            else if(GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
            {
                scoreContainerGameObject.SetActive(false);
            }
        }

        private void InitTier()
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                // The reached tier is derived from the current points with the default speed
                // multiplier, not the loaded game's multiplier.
                currentReachedTier = Game.currentGame.currentMapInfo.GetCurrentReachedTierFromPoints(Game.currentGame.localPlayer.GetCurrentPoints(), GameData.defaultGameSpeedPointsMultiplier).tierType;
                SetTierData(currentReachedTier);
                // Only Free and Coop modes follow tier changes; OnDestroy removes this handler.
                PointsManager.onTargetTierChanged += UpdateTier;
            }
        }

        /// <summary>
        /// Sets the tier icon and background for any mode, but changes the banner text only in Free
        /// and Coop. With TierType.None the tier container keeps its current visibility and only
        /// the banner switches to the no-tier text.
        /// </summary>
        public void SetTierData(TierType currentTier)
        {
            if (currentTier != TierType.None)
            {
                Tier tier = Configurations._configs.tiers.GetTierByType(currentTier);

                if (tierImage != null)
                {
                    tierImage.sprite = tier.Icon;
                }
                if (tierBackground != null)
                {
                    tierBackground.color = tier.BackgroundColor;
                }
                tierContainer.SetActive(true);

                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
                {
                    bannerLoca.SetLoca(tier.TierLoca);
                }
                else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
                {
                    bannerLoca.SetLoca(tier.TierLoca);
                }
            }
            else
            {
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
                {
                    bannerLoca.SetLoca(Configurations._configs.tiers.NoTierLoca);
                }
                else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
                {
                    bannerLoca.SetLoca(Configurations._configs.tiers.NoTierLoca);
                }
            }
        }

        private void InitMarker()
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
            {
                // SetMarker with false hides each rating marker; Free mode uses tier markers
                // instead.
                mapRatings.ForEach(x => x.SetMarker(false, 0));
                MapTier currentTargetTier = GameHelper.GetCurrentTargetTierFromPoints(Game.currentGame.localPlayer.GetCurrentPoints(), GameData.defaultGameSpeedPointsMultiplier);
                SetTierMarker(currentTargetTier);
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                // The marker width is the sum of both containers' sizeDelta.x. SetMarker adds the
                // marker parent's width to it before scaling by the threshold share.
                mapRatings.ForEach(x => x.SetMarker(showMarker, mapPointsContainer.sizeDelta.x + progressbarContainer.sizeDelta.x));

                if (markerBronze)
                {
                    // Share of the three-star points, for example 1000 / 3000 gives about 0.333
                    // for the radial fill.
                    float radialValue = (float)GameOver.oneStarMapRankingPoints / (float)GameOver.threeStarMapRankingPoints;

                    markerBronze.SetRadialPercentage(radialValue);
                    LocaTagStyle[] locaTagStyles = new LocaTagStyle[] 
                    {
                        new LocaTagStyle()
                        {
                            // The point value goes into the tooltip as the loca parameter, tagged
                            // as points.
                            locaID = GameOver.oneStarMapRankingPoints.ToString(), locaTagType = LocaTagType.Points
                        }
                    };
                    markerBronze.tooltipTrigger.OverrideLocaParams(locaTagStyles);
                }

                if (markerSilver)
                {
                    float radialValue = (float)GameOver.twoStarMapRankingPoints / (float)GameOver.threeStarMapRankingPoints;
                    markerSilver.SetRadialPercentage(radialValue);

                    LocaTagStyle[] locaTagStyles = new LocaTagStyle[]
                    {
                        new LocaTagStyle()
                        {
                            locaID = GameOver.twoStarMapRankingPoints.ToString(), locaTagType = LocaTagType.Points
                        }
                    };
                    markerSilver.tooltipTrigger.OverrideLocaParams(locaTagStyles);
                }
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
            {
                mapRatings.ForEach(x => x.SetMarker(false, 0));
                // In MultiplayerVS only the single multiplayer rating marker is placed; the
                // regular rating markers stay hidden.
                multiplayerMapRating.SetMarker(showMarker, mapPointsContainer.sizeDelta.x + progressbarContainer.sizeDelta.x);
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                mapRatings.ForEach(x => x.SetMarker(false, 0));
                MapTier currentTargetTier = GameHelper.GetCurrentTargetTierFromPoints(Game.currentGame.localPlayer.GetCurrentPoints(), GameData.defaultGameSpeedPointsMultiplier);
                SetTierMarker(currentTargetTier);
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
            {
                mapRatings.ForEach(x => x.SetMarker(false, 0));
            }
        }

        /// <summary>
        /// Returns the marker of the first rating with that ranking, or null when the list has
        /// none.
        /// </summary>
        public ProgressBarMarker GetMedalMarker(MapRanking ranking)
        {
            for (int i = 0; i < mapRatings.Count; i++)
            {
                if (mapRatings[i].mapRanking == ranking)
                    return mapRatings[i].marker;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds all tier markers from scratch. It adds the target tier's marker, one for each
        /// earlier reached tier except None, and one for each keep-upgrade step with a positive
        /// player level within the target tier's range. Tier markers use the default speed
        /// multiplier, while keep-upgrade markers use the loaded game's multiplier.
        /// </summary>
        private void SetTierMarker(MapTier currentTargetTier)
        {
            for (int i = 0; i < currentCustomMarkers.Count; i++)
            {
                if (currentCustomMarkers[i] != null)
                {
                    Destroy(currentCustomMarkers[i].gameObject);
                }
            }
            currentCustomMarkers.Clear();

            Tier tier = Configurations._configs.tiers.GetTierByType(currentTargetTier.tierType);

            if (tier != null)
            {
                CreateCustomMarker(tier.IconSmall,
                    tier.BackgroundColor,
                    tier.TierLoca,
                    currentTargetTier.playerLevel,
                    GameData.defaultGameSpeedPointsMultiplier,
                    mapPointsContainer.sizeDelta.x + progressbarContainer.sizeDelta.x);
            }

            // Reads the field currentReachedTier, so callers set it before this runs, as InitTier
            // and UpdateTier do.
            List<MapTier> allTierBefore = GameHelper.GetAllReachedMapTiersFromCurrentTier(currentReachedTier);
            for (int i = 0; i < allTierBefore.Count; i++)
            {
                if(allTierBefore[i].tierType != TierType.None)
                {
                    Tier currentBeforeTier = Configurations._configs.tiers.GetTierByType(allTierBefore[i].tierType);

                    if (currentBeforeTier != null)
                    {
                        CreateCustomMarker(currentBeforeTier.IconSmall,
                        currentBeforeTier.BackgroundColor,
                        currentBeforeTier.TierLoca,
                        allTierBefore[i].playerLevel,
                        GameData.defaultGameSpeedPointsMultiplier,
                        mapPointsContainer.sizeDelta.x + progressbarContainer.sizeDelta.x);
                    }
                }
            }

            List<KeepUpgradeStep> currentKeepUpgradeStep = GameHelper.GetKeepUpgradeStepsWihtinCurrentTierRange(currentTargetTier.tierType);
            for (int i = 0; i < currentKeepUpgradeStep.Count; i++)
            {
                if (currentKeepUpgradeStep[i].playerLevel > 0)
                {
                    CreateCustomMarker(Configurations._configs.tiers.KeepUpgradeIcon,
                        Color.white,
                        Configurations._configs.tiers.KeepUpgradeLoca,
                        currentKeepUpgradeStep[i].playerLevel,
                        GameData.loadedData.gameSpeedPointsMultiplier,
                    mapPointsContainer.sizeDelta.x + progressbarContainer.sizeDelta.x);
                }
            }
        }

        /// <summary>
        /// The previous target tier is the one just reached, so it becomes the new reached tier.
        /// The sound, highscore save, marker rebuild and banner update run only when it differs
        /// from the stored tier, but the tier notice is shown on every call.
        /// </summary>
        private void UpdateTier(TierType previousTargetTier, TierType currentTargetTier)
        {
            // This local shadows the field of the same name; the field is updated explicitly
            // inside the if.
            TierType currentReachedTier = previousTargetTier;
            MapTier newTargetTier = GameHelper.GetMapTierByType(currentTargetTier);

            if (currentReachedTier != this.currentReachedTier)
            {
                this.currentReachedTier = currentReachedTier;

                AudioClip clipOnReachingTier = Configurations._configs.tiers.GetTierReachedClip(out float volume);
                AudioSystem.Spawn2DSourceOneShot(clipOnReachingTier, volume, AudioChannel.UI);

                GameManager.AddCurrentHighscoreAndSave();
                SetTierMarker(newTargetTier);
                SetTierData(currentReachedTier);
            }

            Game.currentGame.gameMenu.ShowTierNotice(currentReachedTier);
        }

        /// <summary>
        /// Places a marker at the share of the target map points that the level's threshold
        /// represents. Example: widths 800 + 200 and threshold 1500 of 6000 give x = 1000 * 0.25 =
        /// 250. A threshold equal to the target first subtracts half the marker width from the
        /// parent width, so a 40-wide marker in a 200-wide parent ends at 980 instead of 1000.
        /// </summary>
        private void CreateCustomMarker(Sprite icon, Color backgroundColor, string locaId, int playerLevel, float gameSpeedPointsMultiplier, float progressBarWidth)
        {
            int threshold = GameHelper.GetDeckThreshholdForLevel(playerLevel, gameSpeedPointsMultiplier);

            ProgressBarMarker progressBarMarker = Instantiate(markerPrefab, markerContainer);
            progressBarMarker.SetImageSprite(icon);
            progressBarMarker.SetBackgroundColor(backgroundColor);
            // The width of the marker's parent, which is markerContainer since the marker was just
            // instantiated there.
            float parentXAxis = progressBarMarker.rectTransform.parent.GetComponent<RectTransform>().sizeDelta.x;

            if (threshold == PointsManager.TargetMapPoints)
            {
                parentXAxis -= progressBarMarker.rectTransform.sizeDelta.x / 2;
            }

            Vector2 currentPos = progressBarMarker.rectTransform.anchoredPosition;
            float percentOnWholeProgressbar = (float)threshold / (float)PointsManager.TargetMapPoints;
            float x = (progressBarWidth + parentXAxis) * percentOnWholeProgressbar;
            progressBarMarker.rectTransform.anchoredPosition = new Vector2(x, currentPos.y);

            progressBarMarker.tooltipTrigger.OverrideLocaId(locaId);
            progressBarMarker.tooltipTrigger.OverridePoints(threshold);

            // Tracked so that the next SetTierMarker call can destroy it.
            currentCustomMarkers.Add(progressBarMarker);
        }

        private void SetNextChallengeButton()
        {
            // The button appears only in non-periodic challenges that have a following playable
            // challenge, and it stays non-interactable until that challenge is unlocked.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge && !GameData.loadedData.IsPeriodicChallenge
                && GameManager.HasNextPlayableChallenge(GameData.loadedData.challengeData.challengeId))
            {
                if (!nextChallengeButton.gameObject.activeSelf)
                {
                    nextChallengeButton.gameObject.SetActive(true);
                }
                bool hasNextUnlocked = GameManager.HasNextUnlockedChallenge(GameData.loadedData.challengeData.challengeId);
                nextChallengeButton.interactable = hasNextUnlocked;
            }
            else
            {
                if (nextChallengeButton.gameObject.activeSelf)
                {
                    nextChallengeButton.gameObject.SetActive(false);
                }
            }
        }

        private void SetFinishGameButton(GameOverState gameOverState)
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
            {
                // In Free mode the finish button stays available while running or after any of
                // these win states.
                if (gameOverState == GameOverState.running || gameOverState == GameOverState.SPWon || gameOverState == GameOverState.SPMapFullWon || gameOverState == GameOverState.ScenarioJustWon)
                {
                    finishGameButton.gameObject.SetActive(true);
                }
                else if (gameOverState == GameOverState.SPCannotBuildWon && Game.currentGame.localPlayer.HasCurrentSelectableCards())
                {
                    finishGameButton.gameObject.SetActive(true);
                }
                else
                {
                    finishGameButton.gameObject.SetActive(false);
                }
            }
            else
            {
                finishGameButton.gameObject.SetActive(false);
            }
        }

        #region PanelLogic

        public void ShowPanel(bool show = true)
        {
            if(show)
            {
                OpenPanel();
            }
            else
            {
                ClosePanel();
            }
        }

        /// <summary>
        /// isActive comes from the base panel; OpenPanelGameOver clears it after opening, which
        /// makes the next toggle take the open branch.
        /// </summary>
        public void TogglePanel()
        {
            if (isActive)
            {
                ClosePanel();
            }
            else
            {
                OpenPanel();
            }
        }
        public void DisableScore()
        {
            scoreGameObject.SetActive(false);
        }

        /// <summary>
        /// Refreshes the rating, points and details before activating the content, so the panel
        /// shows the latest state when it opens. UpdateMapRating can award medals and save the
        /// highscore, so opening the panel has those effects too.
        /// </summary>
        public void OpenPanel()
        {
            if (!CanOpen())
            {
                return;
            }

            if(Game.currentGame.currentMapInfo != null)
            {
                if(Game.currentGame.currentMapInfo.IsScenarioTerra)
                {
                    // For scenario maps this overrides whatever SetFinishGameButton chose: the
                    // finish button shows only after a scenario or SP win.
                    bool showFinishButtons = Game.currentGame.localPlayer.GetGameOverState() == GameOverState.ScenarioJustWon || Game.currentGame.localPlayer.GetGameOverState() == GameOverState.SPWon;
                    finishGameButton.gameObject.SetActive(showFinishButtons);
                }
            }

            if (pauseNotificationsOnOpen)
            {
                // ClosePanel resumes notifications under the same flag, keeping pause and resume
                // paired.
                Game.currentGame.gameMenu.PauseNotifications(true);
            }

            if (isActive) // if was opened this frame, replace selection at end of next frame
            {
                StartCoroutine(DeselectNextFrame());
            }
            else
            {
                Game.currentGame.DeselectCurrentPreview();
            }

            onOpenPanel?.Invoke();
            UpdateMapRating();
            UpdatePoints();
            SetDetails();

            ActivateContent(true);

            // Forces the layouts to rebuild in the same frame, so the new texts and the activated
            // elements are laid out before they are drawn.
            Helper.ForceRebuildLayouts(forcedRebuildTransforms);
        }

        public void ClosePanel()
        {
            // Turns a just-won scenario into a regular SP win on close, then refreshes the
            // game-over content for the new state.
            if (Game.currentGame.localPlayer.GetGameOverState() == GameOverState.ScenarioJustWon)
            {
                Game.currentGame.HandleGameOver(GameOverState.SPWon, true);
                SetContentOnConditionChange(Game.currentGame.localPlayer.GetGameOverState());
            }

            if (pauseNotificationsOnOpen)
            {
                Game.currentGame.gameMenu.PauseNotifications(false);
            }

            onClosePanel?.Invoke();

            ActivateContent(false);
        }

        /// <summary>
        /// Deactivation runs before activation, so an object listed in both of a rating's lists
        /// ends up active.
        /// </summary>
        private void SetDetails()
        {
            currentMapRating.DeactivateElements();
            currentMapRating.ActivateElements();

            SetLoca();
            SetStatisticsOnOpenPanel();
        }

        /// <summary>
        /// Returns true only when no winning requirement is active and the points now match a
        /// different, non-null rating. The comparison uses MapRating's default Equals, which is
        /// reference identity because MapRating does not override it.
        /// </summary>
        private bool UpdateMapRating()
        {
            MapRating newMapRating = GetMapCurrentRanking();

            if (currentMapRating == null) currentMapRating = defaultMapRating;

            if (GlobalObjectiveManager.HasActiveWinningRequirement())
            {
                return false;
            }

            if (newMapRating != null && !currentMapRating.Equals(newMapRating))
            {
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
                {
                    SetNextChallengeButton();
                }

                // Number of medals gained, as the difference of the ranking values. Example:
                // moving from ranking 1 to ranking 3 adds 2.
                int isUpgraded = (int)newMapRating.mapRankingPoints.mapRanking - (int)currentMapRating.mapRankingPoints.mapRanking;
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
                {
                    if (!GameData.loadedData.IsPeriodicChallenge)
                    {
                        // add progression only if its not a periodic challenge
                        GameManager.AddNewMedals(isUpgraded);
                    }

                    // this will add a reward if the map points are higher than the current one, otherwise nothing. just stats will be updated on api
                    GameOver.TryAddRewardForNewChallengeHighscore(Game.currentGame.localPlayer.GetCurrentPoints(), ThemeType.Default);
                    if (ReachedNewRankingFirstTimeInSession())
                    {
                        highestMapRating = newMapRating;
                    }
                }
                else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
                {
                    if (Game.currentGame.localPlayer.GetGameOverState() == GameOverState.MPWon)
                    {
                        highestMapRating = multiplayerMapRating;
                    }
                }

                // Saves the highscore on every rating change in any mode.
                GameManager.AddCurrentHighscoreAndSave();

                // Assigned only after the mode-specific steps, which still see the previous rating
                // in currentMapRating.
                currentMapRating = newMapRating;

                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
                {
                    // display star gained
                    Game.currentGame.gameMenu.ShowMedalNotice(currentMapRating.mapRanking);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The banner colour always comes from the current rating. Free and Coop show the reached
        /// tier's text, Challenge shows the rating's texts, and Sandbox shows the creative-mode
        /// text with the description cleared.
        /// </summary>
        private void SetLoca()
        {
            bannerTextfield.color = currentMapRating.bannerColor;

            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
            {
                if(currentReachedTier != TierType.None)
                {
                    var tier = Configurations._configs.tiers.GetTierByType(currentReachedTier);
                    bannerLoca.SetLoca(tier.TierLoca);
                }
                else
                {
                    bannerLoca.SetLoca(Configurations._configs.tiers.NoTierLoca);
                }
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                bannerLoca.SetLoca(currentMapRating.bannerLocaId);
                descriptionLoca.SetLoca(currentMapRating.descriptionLocaId);
            }
            else if(GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
            {
                bannerLoca.SetLoca(multiplayerBannerLocaId);
                // Before a win the description comes from the current rating. After a win the
                // banner switches to the multiplayer rating's banner and the description keeps its
                // previous text.
                if(Game.currentGame.localPlayer.GetGameOverState() != GameOverState.MPWon)
                {
                    descriptionLoca.SetLoca(currentMapRating.descriptionLocaId);
                }
                else
                {
                    bannerLoca.SetLoca(multiplayerMapRating.bannerLocaId);
                }
            }
            else if(GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                if (currentReachedTier != TierType.None)
                {
                    var tier = Configurations._configs.tiers.GetTierByType(currentReachedTier);
                    bannerLoca.SetLoca(tier.TierLoca);
                }
                else
                {
                    bannerLoca.SetLoca(Configurations._configs.tiers.NoTierLoca);
                }
            }
            else if(GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
            {
                bannerLoca.SetLoca(sandboxBannerLocaId);
                descriptionLoca.SetLoca(null);
            }
        }

        /// <summary>
        /// Called on every point change. After a rating change that beats the highest rating, it
        /// records the new rating, adds a notification and raises both events. The panel opens only
        /// when opening is enabled, the rating is shown in this mode, it is not Diamond, and the
        /// game is still running.
        /// </summary>
        public void TryUpdateRatingAndOpenPanel()
        {
            if (UpdateMapRating())
            {
                if (ReachedNewRankingFirstTimeInSession())
                {
                    highestMapRating = currentMapRating;

                    currentMapRating.CreateNotificationEntry();

                    onRatingReached?.Invoke();
                    highestMapRating.onRatingReached?.Invoke();

                    if (openPanelOnRatingReached)
                    {
                        if(highestMapRating.IsRatingShownInMode())
                        {
                            if(highestMapRating.mapRanking != MapRanking.Diamond)
                            {
                                if(Game.currentGame.localPlayer.GetGameOverState() == GameOverState.running)
                                {
                                    highestMapRating.PlayAudio();
                                    OpenPanel();
                                }
                            }
                        }
                    }
                }
            }
        }

        private void OnPointsChanged()
        {
            TryUpdateRatingAndOpenPanel();
        }

        /// <summary>
        /// Waits one frame before deselecting, used when the panel was already active as it
        /// reopened.
        /// </summary>
        private IEnumerator DeselectNextFrame() 
        {
            yield return null; 
            Game.currentGame.DeselectCurrentPreview();
        }

        /// <summary>
        /// Strictly greater, so a threshold equal to the highest one does not count: 2000 against
        /// 2000 gives false.
        /// </summary>
        private bool ReachedNewRankingFirstTimeInSession()
        {
            if (currentMapRating.mapRankingPoints.points > highestMapRating.mapRankingPoints.points)
                return true;

            return false;
        }

        private void InitializeTargetPoints()
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
            {
                targetPointsTextfield.text = PointsManager.TargetMapPoints.ToString();
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                // Copies each challenge ranking into the rating at index ranking value - 1.
                // Example: ranking value 1 fills mapRatings[0]. The list needs at least as many
                // entries as the largest ranking value.
                var challengeRankings = GameData.loadedData.challengeData.GetChallengeRankings();
                foreach (ChallengeRanking challengeRanking in challengeRankings)
                {
                    int index = (int)challengeRanking.mapRanking - 1;
                    mapRatings[index].mapRanking = challengeRanking.mapRanking;
                    mapRatings[index].mapRankingPoints = new MapRankingPoints()
                    {
                        mapRanking = challengeRanking.mapRanking,
                        points = challengeRanking.points
                    };
                }
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
            {
                if (GameData.loadedData.GetMultiplayerMapGoal() > 0)
                {
                    multiplayerMapRating.mapRankingPoints = new MapRankingPoints()
                    {
                        mapRanking = MapRanking.Diamond,
                        points = GameData.loadedData.GetMultiplayerMapGoal()
                    };
                }
                else
                {
                    // With no positive goal the threshold is int.MaxValue, so GetMapCurrentRanking
                    // effectively never returns the multiplayer rating.
                    multiplayerMapRating.mapRankingPoints = new MapRankingPoints()
                    {
                        mapRanking = MapRanking.Diamond,
                        points = int.MaxValue
                    };
                }
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                targetPointsTextfield.text = PointsManager.TargetMapPoints.ToString();
            }
        }

        /// <summary>
        /// Writes the current points in every mode; the target text changes only in the listed
        /// modes, so Sandbox keeps its existing target text.
        /// </summary>
        private void UpdatePoints()
        {
            currentPointsTextfield.text = Game.currentGame.localPlayer.GetCurrentPoints().ToString();

            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
            {
                targetPointsTextfield.text = PointsManager.TargetMapPoints.ToString();
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                // Challenge shows the three-star points as the target, the same value that marker
                // positions are scaled against.
                targetPointsTextfield.text = GameOver.threeStarMapRankingPoints.ToString();
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
            {
                if (GameOver.multiplayerMapGoal > 0)
                {
                    targetPointsTextfield.text = GameOver.multiplayerMapGoal.ToString();
                }
                else
                {
                    // A goal of zero or less shows the endless sign instead of a number.
                    targetPointsTextfield.text = endlessSign;
                }
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                targetPointsTextfield.text = PointsManager.TargetMapPoints.ToString();
            }
        }

        /// <summary>
        /// Only Challenge and MultiplayerVS can return a rating; Free, Coop and Sandbox return
        /// null.
        /// </summary>
        private MapRating GetMapCurrentRanking()
        {
            int currentPoints = Game.currentGame.localPlayer.GetCurrentPoints();

            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
            {
                return null;
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                // Takes the last rating whose threshold is at or below the points. Example:
                // thresholds 1000, 2000 and 3000 with 2500 points give the 2000 entry; below 1000
                // the result is null.
                return mapRatings.LastOrDefault(x => currentPoints >= x.mapRankingPoints.points);
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
            {
                if(currentPoints < multiplayerMapRating.mapRankingPoints.points)
                {
                    return null;
                }
                else
                {
                    return multiplayerMapRating;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The new state is the inverse of the statistics panel's visibility. All three toggle
        /// methods are called, but only the one matching statisticsMode acts, and stepwise mode
        /// ignores the state.
        /// </summary>
        public void ToggleStatistics()
        {
            bool state = !statisticsPanel.activeSelf;
            if (state)
            {
                onOpenStatistics?.Invoke();
            }
            else
            {
                onCloseStatistics?.Invoke();
            }

            StatisticsToggleFull(state);
            StatisticsToggleAdditional(state);
            StatisticsToggleStepwise(state);

            Helper.ForceRebuildLayouts(forcedRebuildTransforms);
        }

        private void InitStatistics()
        {
            // Each call instantiates another set of entries, so this runs once, from LateInit.
            statisticsContainers.ForEach(x => x.Initialze());
        }

        private void SetStatisticsOnOpenPanel()
        {
            // In additional mode the panel is always visible on open; it refreshes the main block
            // and the first additional block that is active.
            if(statisticsMode == StatisticsMode.ToggleAdditional)
            {
                if(!statisticsPanel.activeSelf)
                {
                    statisticsPanel.SetActive(true);
                }
                StatisticsContainer mainStats = statisticsContainers.Find(x => x.isMainContent);
                mainStats?.SetStats();

                StatisticsContainer additionalStats = statisticsContainers.Find(x => !x.isMainContent && x.IsActive());
                additionalStats?.SetStats();
            }
            else
            {
                statisticsContainers.ForEach(x => x.SetStats());
            }
        }

        private void StatisticsToggleFull(bool state)
        {
            if (statisticsMode == StatisticsMode.ToggleFull)
            {
                statisticsPanel.SetActive(state);

                if (state)
                {
                    statisticsContainers.ForEach(x => x.SetStats());
                }
                else
                {
                    statisticsContainers.ForEach(x => x.HideStats());
                }
            }
        }

        private void StatisticsToggleAdditional(bool state)
        {
            if (statisticsMode == StatisticsMode.ToggleAdditional)
            {
                for (int i = 0; i < statisticsContainers.Count; i++)
                {
                    // Additional blocks that are not mid-animation get animated; main blocks and
                    // animating blocks go through ToggleAdditional, which refreshes a main block
                    // instead of hiding it.
                    if (!statisticsContainers[i].isMainContent && !statisticsContainers[i].isAnimating)
                    {
                        StartCoroutine(AnimateContainer(statisticsContainers[i], statisticsAnimationTime));
                    }
                    else
                    {
                        statisticsContainers[i].ToggleAdditional();
                    }
                }
            }
        }

        private void StatisticsToggleStepwise(bool state)
        {
            if (statisticsMode == StatisticsMode.ToggleStepwise)
            {
                // The first press shows the panel with only the main block.
                if (!statisticsPanel.activeSelf)
                {
                    statisticsPanel.SetActive(true);
                    statisticsContainers.Find(x => x.isMainContent).SetStats();
                }
                else if (statisticsPanel.activeSelf)
                {
                    // IsActiveBinary summed over all blocks counts the visible ones. When all are
                    // visible, HideStats deactivates the main blocks and then the whole panel is
                    // closed. Otherwise the first hidden block gets its values filled.
                    if (statisticsContainers.Sum(x => x.IsActiveBinary()) == statisticsContainers.Count)
                    {
                        statisticsContainers.ForEach(x => x.HideStats());
                        statisticsPanel.SetActive(false);
                    }
                    else
                    {
                        statisticsContainers.FirstOrDefault(x => !x.IsActive()).SetStats();
                    }
                }
            }
        }

        /// <summary>
        /// Animates the scroll view's height between 0 and its default height recorded in
        /// Initialze. The direction depends on whether the container is visible. Lerp clamps the
        /// factor at 1, so the last frame lands exactly on the target. Example: 0.5 s, height 300,
        /// 0.1 s frames give 60, 120 and so on. isAnimating stops StatisticsToggleAdditional from
        /// starting another run on the same block.
        /// </summary>
        private IEnumerator AnimateContainer(StatisticsContainer statisticsContainer, float time)
        {
            statisticsContainer.isAnimating = true;

            RectTransform container = statisticsContainer.scrollviewRoot;
            bool state = !statisticsContainer.IsActive();
            float height = statisticsContainer.ScrollviewDefaultHeight;
            float target = state ? height : 0;
            float start = state ? 0 : height;
            float width = container.sizeDelta.x;
            float timer = 0;

            if (state)
            {
                // When opening, the values are filled and the container is shown before it grows.
                statisticsContainer.SetStats();
                statisticsContainer.container.gameObject.SetActive(state);
            }

            while (timer < time)
            {
                timer += Time.deltaTime;

                float newHeight = Mathf.Lerp(start, target, (timer / time));
                container.sizeDelta = new Vector2(width, newHeight);

                Helper.ForceRebuildLayouts(forcedRebuildTransforms);

                yield return null;

            }

            // When closing, the container is hidden only after it has shrunk to zero.
            if (!state) statisticsContainer.container.gameObject.SetActive(state);

            statisticsContainer.isAnimating = false;
        }

        #endregion

        #region GameOverLogic

        /// <summary>
        /// After game over ViewMap runs first, which continues the game; the panel is closed in
        /// either case.
        /// </summary>
        public void TryContinueAndClose()
        {
            if (Game.currentGame.localPlayer.GetGameOverState() != GameOverState.running)
            {
                ViewMap();
            }
            ClosePanel();
        }

        /// <summary>
        /// A just-won scenario is turned into an SP win first. A scenario map in Free mode then
        /// closes and continues; every other case goes through ViewMap.
        /// </summary>
        public void ContinueScenario()
        {
            if (Game.currentGame.localPlayer.GetGameOverState() == GameOverState.ScenarioJustWon)
            {
                Game.currentGame.HandleGameOver(GameOverState.SPWon, true);
                SetContentOnConditionChange(Game.currentGame.localPlayer.GetGameOverState());
            }


            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free && Game.currentGame.currentMapInfo.IsScenarioTerra)
            {
                ClosePanel();
                GameManager.Continue();
            }
            else
            {
                ViewMap();
            }
        }

        /// <summary>
        /// Every mode ends with GameManager.Continue. Free mode leaves the panel open and resets
        /// its game-over elements after a delay, while the other listed modes close the panel.
        /// </summary>
        public void ViewMap()
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
            {
                // The task is discarded, so ViewMap returns before the delay ends.
                _ = DisableAfterWait(); // just call
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                ClosePanel();
            }
            else if(GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
            {
                ClosePanel();
            }
            else if(GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                ClosePanel();
            }

            GameManager.Continue();
        }

        /// <summary>
        /// Waits for the delay named DoTweenMaxAnimationTime, so the reset of the game-over
        /// elements runs after those animations.
        /// </summary>
        async Task DisableAfterWait()
        {
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(DoTweenMaxAnimationTime));
            InitDisableGameOverElements();
        }

        public void Retry()
        {
            // DisableButtons is passed to the escape menu as a callback, so the game-over buttons
            // are locked once the retry is chosen there.
            EscMenuPanel.Instance.SelectRetry(DisableButtons);
        }

        public void NextChallenge()
        {
            // The buttons are locked before the next challenge starts loading.
            DisableButtons();
            GameManager.NextChallenge();
        }

        public void FinishGame()
        {
            ShowPanel(false);
            Game.currentGame.gameMenu.SelectFinishGame();
        }

        public void MainMenu()
        {
            EscMenuPanel.Instance.SelectMainMenu(DisableButtons);
        }

        /// <summary>
        /// Entries without a Button component are skipped.
        /// </summary>
        private void DisableButtons()
        {
            for (int i = 0; i < allGameOverButtons.Count; i++)
            {
                var button = allGameOverButtons[i].GetComponent<Button>();

                if (button != null)
                {
                    button.interactable = false;
                }
            }
        }

        /// <summary>
        /// Hides all game-over buttons first, then shows only what the state needs in this mode.
        /// MultiplayerVS applies a condition for every state except MPGameOver, Coop applies one
        /// only for MPGameOver, and Sandbox gets nothing beyond the hidden finish button.
        /// </summary>
        public void SetContentOnConditionChange(GameOverState gameOverState)
        {
            DisableAllGameOverElements();

            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
            {
                GameOverCondition gameOverCondition = GetGameOverConditionByState(gameOverState);
                gameOverCondition.SetContent(descriptionLoca);
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                if (gameOverState == GameOverState.running)
                {
                    activatedChallengeNoRatingElements.ForEach(x => x.SetActive(true));
                }
                GameOverCondition gameOverCondition = GetGameOverConditionByState(gameOverState);
                gameOverCondition.SetContent(descriptionLoca);
                SetNextChallengeButton();
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
            {
                if(gameOverState == GameOverState.running)
                {
                    activatedMultiplayerNoRatingElements.ForEach(x => x.SetActive(true));
                }
                if (gameOverState != GameOverState.MPGameOver)
                {
                    GameOverCondition gameOverCondition = GetGameOverConditionByState(gameOverState);
                    gameOverCondition.SetContent(descriptionLoca);
                }
            }
            else if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                if (gameOverState == GameOverState.running)
                {
                    activatedMultiplayerNoRatingElements.ForEach(x => x.SetActive(true));
                }
                if (gameOverState == GameOverState.MPGameOver)
                {
                    GameOverCondition gameOverCondition = GetGameOverConditionByState(gameOverState);
                    gameOverCondition.SetContent(descriptionLoca);
                }
            }

            SetFinishGameButton(gameOverState);
        }

        /// <summary>
        /// Linear search that returns the first condition with that state, or null when none
        /// matches.
        /// </summary>
        private GameOverCondition GetGameOverConditionByState(GameOverState gameOverState)
        {
            for (int i = 0; i < gameOverConditions.Length; i++)
            {
                if (gameOverConditions[i].gameOverState == gameOverState)
                {
                    return gameOverConditions[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Opens the panel for a scenario map or when the highest rating is shown in this mode,
        /// then plays that rating's sound. isActive is cleared after OpenPanel, so a later
        /// TogglePanel takes the open branch.
        /// </summary>
        public void OpenPanelGameOver()
        {
            SetContentOnConditionChange(Game.currentGame.localPlayer.GetGameOverState());

            if ((Game.currentGame.currentMapInfo != null && Game.currentGame.currentMapInfo.IsScenarioTerra) || (highestMapRating.IsRatingShownInMode()))
            {
                onOpenGameOver?.Invoke();
                SetPanelInteractable(true);
                OpenPanel();
                highestMapRating.PlayAudio();
                isActive = false;
            }
        }

        /// <summary>
        /// Same as OpenPanelGameOver, but only for scenario maps and without raising
        /// onOpenGameOver.
        /// </summary>
        public void ShowScenarioMapRatingPanel()
        {
            SetContentOnConditionChange(Game.currentGame.localPlayer.GetGameOverState());

            if (Game.currentGame.currentMapInfo != null && Game.currentGame.currentMapInfo.IsScenarioTerra)
            {
                SetPanelInteractable(true);
                OpenPanel();
                highestMapRating.PlayAudio();
                isActive = false;
            }
        }

        #endregion

        /// <summary>
        /// Settings for one rating level. mapRankingPoints.points is the threshold read by
        /// GetMapCurrentRanking, SetMarker and ReachedNewRankingFirstTimeInSession. UpdateMapRating
        /// computes medal counts from mapRankingPoints.mapRanking rather than from mapRanking.
        /// </summary>
        [Serializable]
        protected class MapRating
        {
            public string name = "";
            public MapRanking mapRanking;
            public MapRankingPoints mapRankingPoints;
            public List<GameObject> activatedElements = new List<GameObject>();
            public List<GameObject> deActivatedElements = new List<GameObject>();
            public AudioClip clipOnReachingRating;
            public string bannerLocaId = string.Empty;
            public Color bannerColor = Color.white;
            public string descriptionLocaId = string.Empty;
            [Header("On Rating Reached")]
            public UnityEvent onRatingReached;
            public float volume = 1f;
            public bool deselectOnRatingReached = true;
            public ActiveInGameMode ratingShownInMode;
            [Header("Marker")]
            public ProgressBarMarker marker;
            public bool keepMarkerPosition;

            /// <summary>
            /// Free mode returns true for All or Scape, or for any state other than SPWon.
            /// MultiplayerVS does the same with Multiplayer and MPWon. Challenge needs All or
            /// Challenge, or one of three cannot-build or lost states. Any other mode returns
            /// false.
            /// </summary>
            public bool IsRatingShownInMode()
            {
                GameOverState gameOverState = Game.currentGame.localPlayer.GetGameOverState();
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free)
                {
                    if (ratingShownInMode == ActiveInGameMode.All || ratingShownInMode == ActiveInGameMode.Scape || gameOverState != GameOverState.SPWon)
                    {
                        return true;
                    }
                }

                if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
                {
                    if (ratingShownInMode == ActiveInGameMode.All || ratingShownInMode == ActiveInGameMode.Multiplayer || gameOverState != GameOverState.MPWon)
                    {
                        return true;
                    }
                }

                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
                {
                    if (ratingShownInMode == ActiveInGameMode.All || ratingShownInMode == ActiveInGameMode.Challenge || gameOverState == GameOverState.ChallengeCannotBuildWon || gameOverState == GameOverState.ChallengeLost || gameOverState == GameOverState.SPLost)
                    {
                        return true;
                    }
                }
                return false;
            }

            public void ActivateElements()
            {
                activatedElements.ForEach(x => x.SetActive(true));
            }

            public void DeactivateElements()
            {
                deActivatedElements.ForEach(x => x.SetActive(false));
            }

            /// <summary>
            /// Does nothing when no clip is set; otherwise plays the clip once at this rating's
            /// volume.
            /// </summary>
            public void PlayAudio()
            {
                if (clipOnReachingRating == null) return;

                AudioSystem.Spawn2DSourceOneShot(clipOnReachingRating, volume);
            }

            /// <summary>
            /// With false the marker is hidden. With true it is coloured, placed and given its
            /// tooltip points, but not activated. Example: a 2000 threshold of 3000 three-star
            /// points with width 800 and a 200-wide parent gives x of about 666.7. The share is
            /// always taken of the three-star points, including for the multiplayer rating.
            /// </summary>
            public void SetMarker(bool state, float width)
            {
                if (marker == null) return;
                if (state)
                {
                    marker.SetImageColor(bannerColor);

                    if (!keepMarkerPosition)
                    {
                        float parentXAxis = marker.rectTransform.parent.GetComponent<RectTransform>().sizeDelta.x;
                        Vector2 currentPos = marker.rectTransform.anchoredPosition;

                        float percentOnWholeProgressbar = mapRankingPoints.points / (float)GameOver.threeStarMapRankingPoints;
                        float xPos = (width + parentXAxis) * percentOnWholeProgressbar;

                        marker.rectTransform.anchoredPosition = new Vector2(xPos, currentPos.y);
                    }

                    marker.tooltipTrigger.OverridePoints(mapRankingPoints.points);
                }
                else
                {
                    marker.gameObject.SetActive(false);
                }
            }

            /// <summary>
            /// Adds a general notification that shows this rating's banner text.
            /// </summary>
            public void CreateNotificationEntry()
            {
                Game.currentGame.gameMenu.AddNotificationEntry(NotificationType.General, bannerLocaId, null);
            }
        }

        /// <summary>
        /// Content shown for one game-over state: its text ids, its sound and the objects it
        /// activates.
        /// </summary>
        [Serializable]
        public class GameOverCondition
        {
            public string name = string.Empty;
            public GameOverState gameOverState = GameOverState.SPLost;
            public string locaID = string.Empty;
            public string tierLocaID = string.Empty;
            public float volume = 1f;
            public AudioClip audioClip;
            public List<GameObject> activatedElements = new List<GameObject>();

            /// <summary>
            /// Sets locaID, activates and deactivates the given lists, and plays the sound.
            /// </summary>
            public void SetContent(TMPLocalization textLoca, ref List<GameObject> activatedElements, ref List<GameObject> deactivatedElements)
            {
                textLoca.SetLoca(locaID);
                activatedElements.ForEach(x => x.SetActive(true));
                deactivatedElements.ForEach(x => x.SetActive(false));
                PlaySound();
            }

            /// <summary>
            /// Uses tierLocaID, and only while a current map info exists, leaving the text
            /// unchanged otherwise. It only activates its elements; hiding the others is left to
            /// the caller, as SetContentOnConditionChange does first.
            /// </summary>
            public void SetContent(TMPLocalization textLoca)
            {
                if (Game.currentGame.currentMapInfo != null)
                {
                    textLoca.SetLoca(tierLocaID);
                }

                for (int i = 0; i < activatedElements.Count; i++)
                {
                    if (!activatedElements[i].activeSelf)
                    {
                        activatedElements[i].SetActive(true);
                    }
                }
                PlaySound();
            }

            public void PlaySound()
            {
                if(audioClip == null) return;

                AudioSystem.Spawn2DSourceOneShot(audioClip, volume);
            }
        }

        /// <summary>
        /// One block of statistics. entries[i] displays gameStats[i], so the stat list must be
        /// final before the entries are instantiated.
        /// </summary>
        [Serializable]
        public class StatisticsContainer
        {
            [Header("Base")]
            public bool isMainContent;
            public RectTransform container;
            public GameObject entryPrefab;
            private List<StatisticEntry> entries = new List<StatisticEntry>();
            /// <summary>
            /// Recorded in Initialze and used by AnimateContainer as the open height.
            /// </summary>
            public float ScrollviewDefaultHeight { get; private set; }

            [Header("Stats")]
            public List<GameStatType> gameStats = new List<GameStatType>();
            public LocaTagStyle[] styleTags;
            public bool showTooltips = false;

            [Header("Scroll View")]
            public bool useScrollview;
            public RectTransform scrollviewRoot;
            public RectTransform scrollviewContainer;
            public bool isAnimating;

            [Header("Locas")]
            public string bronzeRatingLocaID = string.Empty;
            public string silverRatingLocaID = string.Empty;
            public string goldRatingLocaID = string.Empty;
            public string diamondRatingLocaID = string.Empty;

            /// <summary>
            /// Stats dropped in Challenge mode before the entries are created.
            /// </summary>
            private List<GameStatType> nonValidChallengeStats = new List<GameStatType> { GameStatType.DeckDrawnTotal, GameStatType.MostDrawnDeck, GameStatType.KeepLevl };

            public void Initialze()
            {
                if (scrollviewRoot != null)
                {
                    // The scroll view is shown only when this block uses it, and its height is
                    // recorded before any animation changes it.
                    scrollviewRoot.gameObject.SetActive(useScrollview);
                    ScrollviewDefaultHeight = scrollviewRoot.sizeDelta.y;
                }

                // Runs before instantiation so that entries and stats keep matching indexes.
                RemoveChallengeStats();

                for (int i = 0; i < gameStats.Count; i++)
                {
                    Transform parentContainer = useScrollview ? scrollviewContainer : container;
                    StatisticEntry entry = Instantiate(entryPrefab, parentContainer).GetComponent<StatisticEntry>();
                    entry.SetTooltip(gameStats[i].ToTooltipLocaId(), showTooltips);
                    entries.Add(entry);
                }
            }

            private void RemoveChallengeStats()
            {
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
                {
                    for (int i = 0; i < nonValidChallengeStats.Count; i++)
                    {
                        if (gameStats.Contains(nonValidChallengeStats[i]))
                        {
                            // List.Remove drops only the first occurrence of each stat.
                            gameStats.Remove(nonValidChallengeStats[i]);
                        }
                    }
                }
            }

            /// <summary>
            /// Only main blocks are hidden here; additional blocks stay as they are.
            /// </summary>
            public void HideStats()
            {
                if (isMainContent)
                    container.gameObject.SetActive(false);
            }

            /// <summary>
            /// Hides an additional block that is visible; any other block is refreshed through
            /// SetStats.
            /// </summary>
            public void ToggleAdditional()
            {
                if (container.gameObject.activeSelf && !isMainContent)
                {
                    HideStats();
                }
                else
                {
                    SetStats();
                }
            }

            public bool IsActive()
            {
                return container.gameObject.activeSelf;
            }

            /// <summary>
            /// 1 when visible, 0 otherwise, so StatisticsToggleStepwise can sum the visible blocks.
            /// </summary>
            public int IsActiveBinary()
            {
                if (!container.gameObject.activeSelf)
                    return 0;
                else
                    return 1;
            }

            /// <summary>
            /// Shows a main block, then formats each configured stat into its entry. A stat type
            /// without a case gets an empty value string.
            /// </summary>
            public void SetStats()
            {
                if (isMainContent)
                    container.gameObject.SetActive(true);

                GameStats gameStats = Game.currentGame.localPlayer.GetGameStats();

                for (int i = 0; i < this.gameStats.Count; i++)
                {
                    string statCountText = string.Empty;
                    switch (this.gameStats[i])
                    {
                        case GameStatType.PlayTime:
                            statCountText = GetTime((int)gameStats.playTime);
                            break;
                        case GameStatType.KeepLevl:
                            statCountText = GetKeepLevel();
                            break;
                        case GameStatType.BuildingsBuiltTotal:
                            statCountText = GetBuiltBuildingsCount(gameStats.GetStatByType(GameStatType.BuildingsBuiltTotal));
                            break;
                        case GameStatType.MostPointsBuilding:
                            statCountText = GetMostPointsBuilding(gameStats);
                            break;
                        case GameStatType.DeckDrawnTotal:
                            statCountText = GetDecksDrawnTotal(gameStats.GetStatByType(GameStatType.DeckDrawnTotal));
                            break;
                        case GameStatType.MostDrawnDeck:
                            statCountText = GetMostDrawnDeck(gameStats);
                            break;
                        case GameStatType.MostPointsDeck:
                            statCountText = GetMostPointsDeck(gameStats);
                            break;
                        case GameStatType.MergedBuildingsTotal:
                            statCountText = GetMergedBuidingsCount(gameStats.GetStatByType(GameStatType.MergedBuildingsTotal));
                            break;
                        case GameStatType.BuildingRating:
                            statCountText = GetBuildingRating(gameStats);
                            break;
                        case GameStatType.BuildingQualityBronzeCount:
                            var bronzeQualityCount = GetBuildingQualityByPointsQuality(gameStats, PointsQuality.Bronze);
                            statCountText = bronzeQualityCount.count.ToString();
                            break;
                        case GameStatType.BuildingQualitySilverCount:
                            var silverQualityCount = GetBuildingQualityByPointsQuality(gameStats, PointsQuality.Silver);
                            statCountText = silverQualityCount.count.ToString();
                            break;
                        case GameStatType.BuildingQualityGoldCount:
                            var goldQualityCount = GetBuildingQualityByPointsQuality(gameStats, PointsQuality.Gold);
                            statCountText = goldQualityCount.count.ToString();
                            break;
                        case GameStatType.BuildingQualityDiamondCount:
                            var diamondQualityCount = GetBuildingQualityByPointsQuality(gameStats, PointsQuality.Diamond);
                            statCountText = diamondQualityCount.count.ToString();
                            break;
                        case GameStatType.Coverage:
                            statCountText = Game.currentGame.GetCoverage().ToString("0.00");
                            break;
                        case GameStatType.BuildingAverageRating:
                            statCountText = GetAverageBuildingRating(gameStats);
                            break;
                        case GameStatType.MostPointsBuildingType:
                            statCountText = GetMostPointsBuildingType(gameStats);
                            break;
                        case GameStatType.DecksInDeckManager:
                            statCountText = GetExtrasCardCount(gameStats.GetStatByType(GameStatType.DecksInDeckManager));
                            break;
                        case GameStatType.MostBuiltBuilding:
                            statCountText = GetMostBuiltBuilding(gameStats);
                            break;
                    }
                    string locaId = this.gameStats[i].ToLocaId();
                    StatisticEntry entry = entries[i];
                    entry.SetValues(locaId, statCountText, styleTags);
                }
            }

            private string GetExtrasCardCount(int count)
            {
                return count.ToString();
            }
            private string GetBuiltBuildingsCount(int count)
            {
                return count.ToString();
            }

            private string GetMergedBuidingsCount(int count)
            {
                return count.ToString();
            }

            /// <summary>
            /// Formats seconds as hours:minutes:seconds, each padded to two digits. Example: 3725
            /// gives 01:02:05. Hours above 99 use more digits.
            /// </summary>
            private string GetTime(int secs)
            {
                int hours = secs / 3600;
                int min = (secs % 3600) / (60);
                secs %= 60;
                return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, min, secs);
            }

            private string GetKeepLevel()
            {
                // Formatted as "current / max", with the maximum taken from the map's highest
                // keep-upgrade step.
                int currentLevel = Game.currentGame.localPlayer.GetCurrentKeepUpgradeStep().keepLevel;
                int maxLevel = Game.currentGame.currentMapInfo.GetHighestKeepUpgradeStep().keepLevel;
                return string.Format("{0} / {1}", currentLevel, maxLevel);
            }

            /// <summary>
            /// Picks the non-Keep deck with the strictly highest draw count, so on a tie the
            /// earlier entry stays. It returns "-" when the list is empty or the chosen type is
            /// None.
            /// </summary>
            private string GetMostDrawnDeck(GameStats gameStats)
            {
                if(gameStats.drawnDecks.Count > 0)
                {
                    DeckCount deckCount = new DeckCount();
                    for (int i = 0; i < gameStats.drawnDecks.Count; i++)
                    {
                        if(gameStats.drawnDecks[i].deckType != DeckType.Keep && deckCount.count < gameStats.drawnDecks[i].count)
                        {
                            deckCount = gameStats.drawnDecks[i];
                        }
                    }
                    if (deckCount.deckType != DeckType.None)
                    {
                        Deck deck = Configurations._configs.decks.GetDeckByType(deckCount.deckType);
                        return LocaDB.Get(deck.DeckLoca, Settings.CurrentSettings.currentLanguage);
                    }
                }
                return "-";
            }

            private string GetDecksDrawnTotal(int count)
            {
                // Counts of zero or below are shown as "0".
                if (count > 0)
                {
                    return count.ToString();
                }
                return "0";
            }

            /// <summary>
            /// Picks the non-Keep building with the strictly highest single score and shows its
            /// name with that score in parentheses, for example "Name (120)".
            /// </summary>
            private string GetMostPointsBuilding(GameStats gameStats)
            {
                if (gameStats.builtBuildings.Count > 0)
                {
                    BuildingCount buildingCount = new BuildingCount();
                    for (int i = 0; i < gameStats.builtBuildings.Count; i++)
                    {
                        if(gameStats.builtBuildings[i].buildingType != BuildingType.Keep && gameStats.builtBuildings[i].highestPoints > buildingCount.highestPoints)
                        {
                            buildingCount = gameStats.builtBuildings[i];
                        }
                    }
                    if (buildingCount.buildingType != BuildingType.None)
                    {
                        Building building = Configurations._configs.buildings.GetBuildingByType(buildingCount.buildingType);
                        return LocaDB.Get(building.BuildingLoca, Settings.CurrentSettings.currentLanguage) + " (" + buildingCount.highestPoints.ToString() + ")";
                    }
                }
                return "-";
            }

            /// <summary>
            /// Same selection as for the most drawn deck, but by overall points, which are appended
            /// in parentheses.
            /// </summary>
            private string GetMostPointsDeck(GameStats gameStats)
            {
                if (gameStats.drawnDecks.Count > 0)
                {
                    DeckCount deckCount = new DeckCount();
                    for (int i = 0; i < gameStats.drawnDecks.Count; i++)
                    {
                        if (gameStats.drawnDecks[i].deckType != DeckType.Keep && gameStats.drawnDecks[i].overallPoints > deckCount.overallPoints)
                        {
                            deckCount = gameStats.drawnDecks[i];
                        }
                    }
                    if (deckCount.deckType != DeckType.None)
                    {
                        Deck deck = Configurations._configs.decks.GetDeckByType(deckCount.deckType);
                        return LocaDB.Get(deck.DeckLoca, Settings.CurrentSettings.currentLanguage) + " (" + deckCount.overallPoints.ToString() + ")";
                    }
                }
                return "-";
            }

            /// <summary>
            /// Picks the non-Keep building built most often and shows only its name.
            /// </summary>
            private string GetMostBuiltBuilding(GameStats gameStats)
            {
                if (gameStats.builtBuildings.Count > 0)
                {
                    BuildingCount buildingCount = new BuildingCount();
                    for (int i = 0; i < gameStats.builtBuildings.Count; i++)
                    {
                        if (gameStats.builtBuildings[i].buildingType != BuildingType.Keep && gameStats.builtBuildings[i].count > buildingCount.count)
                        {
                            buildingCount = gameStats.builtBuildings[i];
                        }
                    }
                    if (buildingCount.buildingType != BuildingType.None)
                    {
                        Building building = Configurations._configs.buildings.GetBuildingByType(buildingCount.buildingType);
                        return LocaDB.Get(building.BuildingLoca, Settings.CurrentSettings.currentLanguage);
                    }
                }
                return "-";
            }

            /// <summary>
            /// Picks the non-Keep building with the highest overall points and shows its name with
            /// those points.
            /// </summary>
            private string GetMostPointsBuildingType(GameStats gameStats)
            {
                if (gameStats.builtBuildings.Count > 0)
                {
                    BuildingCount buildingCount = new BuildingCount();
                    for (int i = 0; i < gameStats.builtBuildings.Count; i++)
                    {
                        if (gameStats.builtBuildings[i].buildingType != BuildingType.Keep && gameStats.builtBuildings[i].overallPoints > buildingCount.overallPoints)
                        {
                            buildingCount = gameStats.builtBuildings[i];
                        }
                    }
                    if (buildingCount.buildingType != BuildingType.None)
                    {
                        Building building = Configurations._configs.buildings.GetBuildingByType(buildingCount.buildingType);
                        return LocaDB.Get(building.BuildingLoca, Settings.CurrentSettings.currentLanguage) + " (" + buildingCount.overallPoints.ToString() + ")";
                    }
                }
                return "-";
            }

            /// <summary>
            /// Average points per building built, excluding Keep buildings. Example: 450 points
            /// over 6 buildings gives "75.0". It shows "0" when nothing counts.
            /// </summary>
            private string GetAverageBuildingRating(GameStats gameStats)
            {
                if (gameStats.builtBuildings.Count > 0)
                {
                    float total = 0;
                    float points = 0;
                    for (int i = 0; i < gameStats.builtBuildings.Count; i++)
                    {
                        if (gameStats.builtBuildings[i].buildingType != BuildingType.Keep)
                        {
                            total += gameStats.builtBuildings[i].count;
                            points += gameStats.builtBuildings[i].overallPoints;
                        }
                    }
                    if (total > 0)
                    {
                        return (points / total).ToString("0.0");
                    }
                }
                return "0";
            }

            /// <summary>
            /// Two lines: bronze and silver counts, then gold and diamond counts, each followed by
            /// its localized label, for example "3 Bronze / 1 Silver" over "0 Gold / 0 Diamond".
            /// </summary>
            private string GetBuildingRating(GameStats gameStats)
            {
                int bronzeCount = GetBuildingQualityByPointsQuality(gameStats, PointsQuality.Bronze).count;
                int silverCount = GetBuildingQualityByPointsQuality(gameStats, PointsQuality.Silver).count;
                int goldCount = GetBuildingQualityByPointsQuality(gameStats, PointsQuality.Gold).count;
                int diamondCount = GetBuildingQualityByPointsQuality(gameStats, PointsQuality.Diamond).count;

                string diamondRating = LocaDB.Get(diamondRatingLocaID, Settings.CurrentSettings.currentLanguage);
                string goldRating = LocaDB.Get(goldRatingLocaID, Settings.CurrentSettings.currentLanguage);
                string silverRating = LocaDB.Get(silverRatingLocaID, Settings.CurrentSettings.currentLanguage);
                string bronzeRating = LocaDB.Get(bronzeRatingLocaID, Settings.CurrentSettings.currentLanguage);

                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(bronzeCount);
                stringBuilder.Append(" ");
                stringBuilder.Append(bronzeRating);
                stringBuilder.Append(" / ");
                stringBuilder.Append(silverCount);
                stringBuilder.Append(" ");
                stringBuilder.Append(silverRating);
                stringBuilder.Append("\n");
                stringBuilder.Append(goldCount);
                stringBuilder.Append(" ");
                stringBuilder.Append(goldRating);
                stringBuilder.Append(" / ");
                stringBuilder.Append(diamondCount);
                stringBuilder.Append(" ");
                stringBuilder.Append(diamondRating);
                return stringBuilder.ToString();
            }

            /// <summary>
            /// Single-quality form that gives "count label" for the chosen quality.
            /// </summary>
            private string GetBuildingRating(GameStats gameStats, PointsQuality pointsQuality)
            {
                int ratingCount = GetBuildingQualityByPointsQuality(gameStats, pointsQuality).count;
                string ratingLoca = string.Empty;
                switch (pointsQuality)
                {
                    case PointsQuality.Bronze:
                        ratingLoca = bronzeRatingLocaID;
                        break;
                    case PointsQuality.Silver:
                        ratingLoca = silverRatingLocaID;
                        break;
                    case PointsQuality.Gold:
                        ratingLoca = goldRatingLocaID;
                        break;
                    case PointsQuality.Diamond:
                        ratingLoca = diamondRatingLocaID;
                        break;
                }

                string localizedRating = LocaDB.Get(ratingLoca, Settings.CurrentSettings.currentLanguage);

                return string.Format("{0} {1}", ratingCount, localizedRating);
            }

            /// <summary>
            /// Returns the first entry with that quality, or a new BuildingQuality when none
            /// matches, whose count is then used.
            /// </summary>
            private BuildingQuality GetBuildingQualityByPointsQuality(GameStats gameStats, PointsQuality pointsQuality)
            {
                for (int i = 0; i < gameStats.buildingQualities.Count; i++)
                {
                    if (gameStats.buildingQualities[i].quality == pointsQuality)
                    {
                        return gameStats.buildingQualities[i];
                    }
                }
                return new BuildingQuality();
            }
        }

        /// <summary>
        /// Compared in MapRating.IsRatingShownInMode; All is 99 and passes in every mode that
        /// method checks.
        /// </summary>
        public enum ActiveInGameMode
        {
            None = 0, Scape = 1, Challenge = 2, Multiplayer = 3, All = 99
        }

        public enum StatisticsMode
        {
            ToggleFull, ToggleAdditional, ToggleStepwise
        }
        /// <summary>
        /// Called when this panel's UI state becomes active. It locks the camera only for gamepad
        /// input and starts following input-device changes until OnstateExit.
        /// </summary>
        public void OnStateEnter()
        {
            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.LockCamera(cameraLockMask);
            }

            PlayerInput.onControlsChanged += OnControlsChangedWhileActive;
        }

        public void OnStateUpdate()
        {
            
        }

        /// <summary>
        /// Reverses OnStateEnter: unlocks the camera when using a gamepad and stops following
        /// device changes.
        /// </summary>
        public void OnstateExit()
        {
            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.UnlockCamera();
            }

            PlayerInput.onControlsChanged -= OnControlsChangedWhileActive;
        }

        /// <summary>
        /// Keeps the camera lock in line with the input device while the panel is active: locked
        /// for a gamepad, unlocked otherwise.
        /// </summary>
        private void OnControlsChangedWhileActive(string device)
        {
            if (PlayerInput.IsGamepad)
            {
                HexMapCamera._hexMapCamera.LockCamera(cameraLockMask);
            }
            else
            {
                HexMapCamera._hexMapCamera.UnlockCamera();
            }
        }
    }
}
