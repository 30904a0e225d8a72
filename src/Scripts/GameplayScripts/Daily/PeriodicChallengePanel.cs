/*
 * Drives a UI panel for the current weekly or special-puzzle challenge. Once the game manager has
 * finished initializing, either through its event or when the panel is enabled, the panel checks
 * connectivity and global time and picks the challenge of the configured type that is active now.
 * If any step fails, it deactivates its own GameObject. After a successful setup, Update ticks a
 * once-per-second countdown and a periodic leaderboard refresh. When the countdown reaches zero,
 * initialization runs again so that the next challenge is picked. Subclasses extend the panel
 * through the virtual OnInitializationComplete, SetCountdown and UpdateLeaderboardInfos.
 */
using System.Collections.Generic;
using TerraScape.Connection;
using TerraScape.Leaderboards;
using TerraScape.Loca;
using TerraScape.PlayerProfile;
using TerraScape.UI;
using MyBox;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Gameplay
{
    public class PeriodicChallengePanel : MonoBehaviour
    {
        #region Serializable Classes

        /// <summary>
        /// One leaderboard row slot set up in the inspector; SetTopPlayers fills slot i with the
        /// (i+1)-th returned entry.
        /// </summary>
        [System.Serializable]
        public class TopPlayersConfig
        {
            [SerializeField] PlayerBanner2D banner;
            [SerializeField] TMPro.TextMeshProUGUI nameField;
            [SerializeField] TMPro.TextMeshProUGUI scoreField;

            public void Set(string name, string score)
            {
                // Set always hides the banner first, so a slot reset to dashes keeps no stale
                // banner; SetBannerData, called after Set, shows it again when there is data.
                banner?.gameObject.SetActive(false);

                nameField.text = name;
                scoreField.text = score;
            }

            /// <summary>
            /// The banner is shown only when the slot has one and the list is non-empty; null or
            /// empty data hides it.
            /// </summary>
            public void SetBannerData(List<MetaBannerElementData> bannerData)
            {
                if (banner != null)
                {
                    if (bannerData != null && bannerData.Count > 0)
                    {
                        banner.SetBannerData(bannerData);
                        banner.gameObject.SetActive(true);
                    }
                    else
                    {
                        banner.gameObject.SetActive(false);
                    }
                }
            }

            /// <summary>
            /// Only logs the timestamp; nothing is written to the slot's text fields.
            /// </summary>
            public void SetTimestamp(System.DateTime leaderboardEntryTimestamp)
            {
                Debug.LogFormat("%%%%% Leaderboard timestamp: {0}", leaderboardEntryTimestamp);
            }
        }

        #endregion

        [Header("Periodic Challenge Panel")]
        [SerializeField] protected PeriodicChallengeType type;
        [SerializeField] protected TMPro.TextMeshProUGUI titleTextField;
        [SerializeField] protected TMPro.TextMeshProUGUI countdownField;
        [SerializeField] protected Image screenshot;

        [SerializeField] bool showBannersForTopPlayers = true;
        [SerializeField] private bool showLeaderboardTimestamps = true;
        [SerializeField] private bool autoRefreshLeaderboard = true;
        /// <summary>
        /// Seconds between leaderboard refreshes, counted by AutoRefreshTimer.
        /// </summary>
        [SerializeField, ConditionalField("autoRefreshLeaderboard")]
        private float autoRefreshLeaderboardTime = 30.0f;
        [SerializeField] TopPlayersConfig[] topPlayersConfigs;

        [SerializeField] bool useCustomColors;
        [SerializeField, ConditionalField("useCustomColors")] Image[] customColoredImages;
        [SerializeField, ConditionalField("useCustomColors")] Image[] customColoredImages2;
        [SerializeField, ConditionalField("useCustomColors")] TMPro.TextMeshProUGUI[] customColoredTexts;

        /// <summary>
        /// Optional Panel on the same object; when one is present, auto refresh runs only while it
        /// is active.
        /// </summary>
        Panel panel;
        /// <summary>
        /// Seconds since the last auto refresh check fired.
        /// </summary>
        float autoRefreshTimer;

        protected PeriodicChallenges periodicChallengesData;
        protected PeriodicChallenge periodicChallenge;
        /// <summary>
        /// Carries the fraction of a second between countdown ticks.
        /// </summary>
        float timer;
        /// <summary>
        /// False until InitializeAsync has chosen a challenge; Update does nothing while it is
        /// false, and TryInitialize clears it before each re-run.
        /// </summary>
        protected bool initialized;
        /// <summary>
        /// Cleared when the challenge expires, so SetCountdown stops writing text for a finished
        /// challenge while a new one is looked up.
        /// </summary>
        protected bool updateCountdown;

        #region Init/Enable/Disable

        protected virtual void Awake()
        {
            // Subscribing in Awake lets a panel created before the game manager is ready still
            // initialize when it becomes ready; Initialize removes the handler, so this path fires
            // once.
            GameManager.onInitializationComplete += Initialize;
        }

        protected virtual void OnEnable()
        {
            Settings.CurrentSettings.languageChangeEvent += OnLanguageChange;
            // Covers panels that are enabled after the manager already exists, when the event has
            // already fired.
            TryInitialize();
        }

        protected virtual void OnDisable()
        {
            Settings.CurrentSettings.languageChangeEvent -= OnLanguageChange;
        }

        /// <summary>
        /// Initializes at once only if a game manager instance exists; otherwise the Awake
        /// subscription starts initialization later.
        /// </summary>
        private void TryInitialize()
        {
            if (GameManager._gameManager != null)
            {
                initialized = false;
                Initialize(GameManager._gameManager);
            }
        }

        protected virtual void Initialize(GameManager gameManager)
        {
            GameManager.onInitializationComplete -= Initialize;
            // The task is not awaited: Initialize returns at the first await inside
            // InitializeAsync, and the rest of the setup finishes afterwards.
            InitializeAsync();
        }

        /// <summary>
        /// Each failed check deactivates the GameObject and leaves initialized false, so the
        /// countdown and the refresh stay stopped.
        /// </summary>
        private async Task InitializeAsync()
        {
            // No periodic challenges in the test build
            if (GameManager.IsTestBuild())
            {
                SetState(false);
                return;
            }

            // Check online status
            var onlineStatusConnection = await Connectivity.CheckForInternetConnectionAsync();
            var onlineStatusPlatform = Connectivity.PlatformConnectivity();

            // Both the internet check and the platform check must pass.
            if (!onlineStatusConnection || !onlineStatusPlatform)
            {
                SetState(false);
                return;
            }

            // Global time is needed because the active challenge is chosen from its UTC value; if
            // it still has no value after waiting, the panel hides.
            if (!GlobalTime.Initialized)
                await GlobalTime.WaitForInitalization();

            if (!GlobalTime.HasValue)
            {
                SetState(false);
                return;
            }

            panel = GetComponent<Panel>();
            periodicChallengesData = GameManager.GetPeriodicChallengesData();

            if (periodicChallengesData.DebugChallenge)
            {
                PeriodicChallenge debugChallenge = null;

                if (type == PeriodicChallengeType.Weekly)
                    debugChallenge = periodicChallengesData.GetPeriodicChallenge(periodicChallengesData.DebugWeeklyChallengeId);
                else if (type == PeriodicChallengeType.SpecialPuzzle)
                    debugChallenge = periodicChallengesData.GetPeriodicChallenge(periodicChallengesData.DebugSpecialPuzzleChallengeId);

                // A debug id that matches no challenge falls back to the normal UTC lookup.
                if (debugChallenge != null)
                    periodicChallenge = debugChallenge;
                else
                    periodicChallenge = periodicChallengesData.GetCurrentActiveChallengeUTC(GlobalTime.GetTimeUTC().Value, type);
            }
            else
            {
                periodicChallenge = periodicChallengesData.GetCurrentActiveChallengeUTC(GlobalTime.GetTimeUTC().Value, type);
            }

            // No challenge of this type is active at the current UTC time, so the panel hides.
            if (periodicChallenge == null)
            {
                SetState(false);
                return;
            }

            // The object is activated before the UI is filled, and initialized is set last, so
            // Update only starts ticking once everything is in place.
            SetState(true);

            OnInitializationComplete();

            initialized = true;
        }

        /// <summary>
        /// Requests the top-player rows, which arrive later through SetTopPlayers, then writes the
        /// title, screenshot and countdown, and applies custom colors.
        /// </summary>
        protected virtual void OnInitializationComplete()
        {
            RequestAndUpdateTopPlayers();
            SetTitle();
            SetScreenshot();
            SetCountdown();
            updateCountdown = true;
            SetCustomColors();
            SetState(true);
        }

        #endregion

        /// <summary>
        /// Nothing ticks until initialization has succeeded.
        /// </summary>
        protected virtual void Update()
        {
            if (!initialized)
            {
                return;
            }

            UpdateCountdown();
            AutoRefreshTimer();
        }

        /// <summary>
        /// Only the title is rebuilt on a language change.
        /// </summary>
        protected void OnLanguageChange()
        {
            SetTitle();
        }

        /// <summary>
        /// Weekly challenges use the weekly title template with the challenge number. Special
        /// puzzles use their custom name, localized, when it is set, and the special-puzzle
        /// template otherwise. Any other challenge type shows a placeholder.
        /// </summary>
        protected void SetTitle()
        {
            if (periodicChallenge == null || periodicChallengesData == null)
            {
                return;
            }

            if (periodicChallenge is WeeklyChallenge)
            {
                titleTextField.text = periodicChallengesData.GetWeeklyTitleText(periodicChallenge.Number);
            }
            else if (periodicChallenge is SpecialPuzzleChallenge)
            {
                if (string.IsNullOrEmpty(((SpecialPuzzleChallenge)periodicChallenge).CustomChallengeName))
                {
                    titleTextField.text = periodicChallengesData.GetSpecialPuzzleTitleText(periodicChallenge.Number);
                }
                else
                {
                    titleTextField.text = LocaDB.Get(((SpecialPuzzleChallenge)periodicChallenge).CustomChallengeName, Settings.CurrentSettings.currentLanguage);
                }
            }
            else
            {
                titleTextField.text = "MISSING NAME/LOCA";
            }
        }

        protected void SetScreenshot()
        {
            // The screenshot image is optional.
            if (screenshot != null)
            {
                screenshot.sprite = periodicChallenge.Screenshot;
            }
        }

        /// <summary>
        /// Applies only when useCustomColors is set and the challenge is a special puzzle; other
        /// challenge types keep the colors authored in the scene.
        /// </summary>
        protected void SetCustomColors()
        {
            if (useCustomColors)
            {
                if (periodicChallenge is SpecialPuzzleChallenge)
                {
                    if (customColoredImages != null)
                    {
                        Color colour = ((SpecialPuzzleChallenge)periodicChallenge).CustomColor;

                        for (int i = 0; i < customColoredImages.Length; ++i)
                        {
                            // Keeps each image's own alpha and replaces only the RGB; for example,
                            // an image at alpha 0.5 stays at 0.5 with the new hue.
                            colour.a = customColoredImages[i].color.a;
                            customColoredImages[i].color = colour;
                        }
                    }

                    if (customColoredImages2 != null)
                    {
                        Color colour = ((SpecialPuzzleChallenge)periodicChallenge).CustomColor2;

                        for (int i = 0; i < customColoredImages2.Length; ++i)
                        {
                            colour.a = customColoredImages2[i].color.a;
                            customColoredImages2[i].color = colour;
                        }
                    }

                    if (customColoredTexts != null)
                    {
                        Color colour = ((SpecialPuzzleChallenge)periodicChallenge).CustomColorText;

                        for (int i = 0; i < customColoredTexts.Length; ++i)
                        {
                            // Texts with a vertex gradient keep their top two corners and get the
                            // custom color on the bottom two; plain texts take it as their whole
                            // color, alpha included.
                            if (customColoredTexts[i].enableVertexGradient == true)
                            {
                                customColoredTexts[i].colorGradient = new TMPro.VertexGradient(customColoredTexts[i].colorGradient.topLeft,
                                    customColoredTexts[i].colorGradient.topRight, colour, colour);
                            }
                            else
                            {
                                customColoredTexts[i].color = colour;
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Deactivating the GameObject also stops Update and triggers OnDisable, which unsubscribes
        /// the language handler.
        /// </summary>
        protected void SetState(bool state)
        {
            gameObject.SetActive(state);
        }

        /// <summary>
        /// Ticks once per whole second of accumulated frame time. Subtracting 1 instead of
        /// resetting keeps the remainder; for example, 1.03 s leaves 0.03 s toward the next tick.
        /// </summary>
        protected void UpdateCountdown()
        {
            timer += Time.deltaTime;

            if (timer >= 1.0f)
            {
                timer -= 1;
                CountDownDone();
                SetCountdown();
            }
        }

        /// <summary>
        /// Gives the challenge the current UTC time so it can compute what remains. More than one
        /// day left, for example 3, shows the localized days text; one day or less shows the full
        /// time string.
        /// </summary>
        protected virtual void SetCountdown()
        {
            periodicChallenge.SetCurrentDateTimeUTC(GlobalTime.GetTimeUTC().Value);

            if (updateCountdown)
            {
                if (periodicChallenge.RemainingDaysUTC > 1)
                {
                    countdownField.text = periodicChallengesData.GetRemainingDaysText(periodicChallenge.RemainingDaysUTC);
                }
                else
                {
                    countdownField.text = periodicChallenge.FullRemainingTimeUTC;
                }
            }
        }

        /// <summary>
        /// When the remaining days, hours, minutes and seconds are all zero or below, countdown
        /// text stops and initialization runs again. That re-run sets initialized to false and
        /// picks the challenge active now, or hides the panel if there is none.
        /// </summary>
        void CountDownDone()
        {
            if (periodicChallengesData.DebugChallenge)
            {
                return;
            }

            if (periodicChallenge.RemainingDaysUTC <= 0 && periodicChallenge.RemainingHoursUTC <= 0 &&
                periodicChallenge.RemainingMinutesUTC <= 0 && periodicChallenge.RemainingSecondsUTC <= 0)
            {
                updateCountdown = false;
                TryInitialize();
            }
        }

        /// <summary>
        /// Every configured slot is filled. Slot i takes entry i as "rank. name" plus its score, so
        /// index 0 gives "1. name". Slots beyond the returned entries show "n.  - " and " - ", so a
        /// short leaderboard clears old rows.
        /// </summary>
        void SetTopPlayers(List<LeaderboardUserData> leaderboardUsers)
        {
            for (int i = 0; i < topPlayersConfigs.Length; ++i)
            {
                if (i < leaderboardUsers.Count)
                {
                    var config = topPlayersConfigs[i];
                    var rank = (i + 1).ToString() + ". " + leaderboardUsers[i].username;
                    var score = leaderboardUsers[i].score.ToString();

                    config.Set(rank, score);

                    if (showBannersForTopPlayers)
                    {
                        // Banner data is read from the entry's details and applied after Set has
                        // hidden the banner.
                        topPlayersConfigs[i].SetBannerData(MetaBannerData.GetBannerDataFromLeaderboardDetails(leaderboardUsers[i].details));
                    }

                    if (showLeaderboardTimestamps)
                    {
                        topPlayersConfigs[i].SetTimestamp(SteamLeaderboard.GetDatetimeInfoFromLeaderboardDetails(leaderboardUsers[i].details));
                    }
                }
                else
                {
                    topPlayersConfigs[i].Set((i + 1).ToString() + ".  - ", " - ");
                }
            }
        }

        /// <summary>
        /// Queues the request through SteamLeaderboard.AddRequest. It asks this challenge's
        /// leaderboard for as many global entries as there are slots, and SetTopPlayers receives
        /// the list.
        /// </summary>
        protected void RequestAndUpdateTopPlayers()
        {
            SteamLeaderboard.AddRequest(() => SteamLeaderboard.GetLeaderboardGlobalEntries(periodicChallenge.GetLeaderboardName(),
                topPlayersConfigs.Length, SetTopPlayers, true));
        }

        /// <summary>
        /// Time is counted only while initialized. At each interval the leaderboard refreshes if
        /// the object is active in the hierarchy and either has no Panel or its Panel is active.
        /// The timer resets either way, so a skipped refresh waits for the next full interval.
        /// </summary>
        void AutoRefreshTimer()
        {
            if (autoRefreshLeaderboard && initialized)
            {
                autoRefreshTimer += Time.deltaTime;

                if (autoRefreshTimer >= autoRefreshLeaderboardTime)
                {
                    if (gameObject.activeInHierarchy)
                    {
                        if (panel != null)
                        {
                            if (panel.isActive)
                            {
                                UpdateLeaderboardInfos();
                            }
                        }
                        else
                        {
                            UpdateLeaderboardInfos();
                        }
                    }

                    autoRefreshTimer = 0.0f;
                }
            }
        }

        /// <summary>
        /// Virtual so that subclasses can refresh extra leaderboard views together with the
        /// top-player rows.
        /// </summary>
        protected virtual void UpdateLeaderboardInfos()
        {
            RequestAndUpdateTopPlayers();
        }
    }
}
