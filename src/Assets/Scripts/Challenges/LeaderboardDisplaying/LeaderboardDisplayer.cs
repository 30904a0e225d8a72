/*
 * Shows the local player's Steam leaderboard rank and score in two text fields, and hides the
 * container or shows placeholder text when no valid entry exists. Initialization subscribes to
 * game-over events and, optionally, to leaderboard-upload events, then queues a Steam request
 * whose callback feeds SetPlayerRankAndScore. On game over the component can submit the highscore
 * and refresh either by a new request or by waiting for the upload event, which arrives through
 * UpdateData. hasValidValue latches after the first positive rank and score, so later empty
 * results leave the shown values in place.
 */
using UnityEngine;
using TMPro;
using MyBox;

using Steamworks;

using Terrascape.Steamworks;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.TickSystem;
using TerraScape.Leaderboards;
using TerraScape.UI;

namespace TerraScape.Objectives
{
    public class LeaderboardDisplayer : MonoBehaviour
    {
        #region Fields

        [Header("Content")]
        [SerializeField] private GameObject container;
        [SerializeField] private TextMeshProUGUI rankTextField;
        [SerializeField] private TextMeshProUGUI scoreTextField;

        [Header("Formatting")]
        [SerializeField] private string rankPrefix = "#";
        [SerializeField] private string scorePrefix = "(";
        [SerializeField] private string scoreSuffix = ")";
        [SerializeField] private string noValue = "-";
        [SerializeField] private bool updateLeaderboardOnAwake = true;
        [SerializeField] private bool disableOnNoRank = true;

        [Header("Settings: Make sure it is on an active root due to global events.")]
        [SerializeField] private bool autoInitialize = false;
        [SerializeField] private bool sendScoreOnGameOver = true;
        /// <summary>
        /// These two attributes make each toggle depend on the value of the other.
        /// </summary>
        [SerializeField, ConditionalField(nameof(updateOnRankChanged), true)] private bool updateOnGameOver = true;
        [SerializeField, ConditionalField(nameof(updateOnGameOver), true)] private bool updateOnRankChanged = false;

        private bool initialized = false;
        /// <summary>
        /// Resolved lazily and cached. Outside Challenge mode it uses the current map's
        /// leaderboard. A periodic challenge uses that challenge's name and also sets
        /// isPeriodicChallenge. Any other challenge stays empty and is resolved again on the next
        /// read. isPeriodicChallenge is set only here, so later branches depend on this getter
        /// having run.
        /// </summary>
        public string LeaderboardName
        {
            get
            {
                if (string.IsNullOrEmpty(leaderboardName))
                {
                    if (GameData.loadedData.gameMode != GameMode.Challenge)
                    {
                        leaderboardName = Game.currentGame.currentMapInfo.LeaderboardName;
                        return leaderboardName;
                     }
                    else if(GameData.loadedData.IsPeriodicChallenge)
                    {
                        isPeriodicChallenge = true;
                        leaderboardName = GameData.loadedData.periodicChallengeData.PeriodicChallenge.GetLeaderboardName();
                        return leaderboardName;

                    }
                    
                }

                return leaderboardName;
            }
        }
        private bool isPeriodicChallenge = false;

        private bool hasValidValue = false;
        private bool isOnLeaderboardUpdate = false;
        private string leaderboardName = string.Empty;

        #endregion

        private void Awake()
        {
            if(autoInitialize)
            {
                // While a game exists but its map info is not yet set, Initialize is deferred to
                // the initialization-complete event, and the awake update below is skipped.
                if(Game.currentGame != null && Game.currentGame.currentMapInfo == null)
                {
                    Game.currentGame.onGameInitializationComplete += Initialize;
                    return;
                }

                else
                {
                    Initialize();
                }
            }

            // Runs only when initialization happened during this Awake.
            if(initialized && updateLeaderboardOnAwake)
            {
                UpdateLeaderboard();
            }
        }

        private void OnDestroy()
        {
            RemoveOnGameOverListener();
            RemoveOnLeaderboardUpdateListener();
        }

        private void Initialize()
        {
            if (initialized) return;

            if (updateOnRankChanged)
                AddOnLeaderboardUpdatedListener();

            AddOnGameOverListener();

            initialized = true;
            // Rank and score of 0 take the disabled branch, so the container is hidden or
            // placeholders are shown until real data arrives.
            SetPlayerRankAndScore(0, 0);

            RequestLeaderboardData();

        }

        public void RequestLeaderboardData()
        {
            if (!SteamManager.IsSteamProject)
            {
                SetDisabledState();
                return;
            }

            // Initialize sets the flag and calls back into this method, so returning here avoids a
            // second request.
            if (!initialized)
            {
                Initialize();
                return;
            }


            // Clears the display while the request is pending; this has no effect once a valid
            // value has been shown.
            SetDisabledState();
            SteamLeaderboard.AddRequest(() =>
            {
                SteamLeaderboard.GetPlayerRankAndScore(LeaderboardName, SetPlayerRankAndScore);
            });
        }

        private void SetDisabledState()
        {
            // Once a real rank has been displayed, it is never replaced by the empty state.
            if (hasValidValue) return;

            if (!disableOnNoRank)
            {
                SetRank(noValue);
                SetScore(string.Format("{0}{1}{2}", scorePrefix, noValue, scoreSuffix));
            }
            else
            {
                SetContainerState(false);
            }
        }

        private void OnGameOver(GameOverState state)
        {
            // Only finished states count, and only Steam builds act on them.
            if (state == GameOverState.running) return;
            if (!SteamManager.IsSteamProject) return;

            if (updateOnGameOver)
            {
                // When the score is about to be sent and no permanent upload listener exists,
                // subscribe so the upload result refreshes the display; otherwise query the
                // leaderboard directly.
                if (sendScoreOnGameOver && !updateOnRankChanged)
                {
                    AddOnLeaderboardUpdatedListener();
                }
                else
                {
                    RequestLeaderboardData();
                }
            }

            if (sendScoreOnGameOver)
            {
                // Periodic challenges save to their own leaderboard; other games record the
                // current highscore.
                if(isPeriodicChallenge)
                {
                    GameManager.highscores.SaveCurrentPeriodicChallengeHighscoreToSteamLeaderboards();
                }

                else
                {
                    GameManager.highscores.AddCurrentHighscoreData(true);
                }
            }
        }

        private void UpdateLeaderboard()
        {
            // Acts only after the game has ended.
            if (Game.currentGame == null || Game.currentGame.localPlayer.GetGameOverState() == GameOverState.running) return;

            // Only periodic challenges resubmit here, and the display then waits for the upload
            // event.
            if(isPeriodicChallenge)
            {
                if (!updateOnRankChanged)
                {
                    AddOnLeaderboardUpdatedListener();
                }

                GameManager.highscores.SaveCurrentPeriodicChallengeHighscoreToSteamLeaderboards();
            }   
        }

        private void UpdateData(bool success, bool changed, int rank, int score)
        {
            // Failed uploads and uploads that left the entry unchanged are ignored.
            if(success && changed)
            { 
                SetPlayerRankAndScore(rank, score);
            }
        }

        private void SetPlayerRankAndScore(int rank, int score)
        {
            // Both values must be positive; with the default formatting, rank 5 and score 1200
            // show "#5" and "(1200)".
            if(rank > 0 && score > 0)
            {
                SetRank(string.Format("{0}{1}", rankPrefix, rank));
                SetScore(string.Format("{0}{1}{2}", scorePrefix, score, scoreSuffix));

                SetContainerState(true);
                hasValidValue = true;
            }
            else
            {
                SetDisabledState();
            }
        }


        private void SetRank(string rank)
        {
            if (rankTextField == null) return;
            rankTextField.text = rank;
        }

        private void SetScore(string score)
        {
            if (scoreTextField == null) return;
            scoreTextField.text = score;
        }

        private void SetContainerState(bool state)
        {
            if (container != null && container.activeSelf != state)
                container.SetActive(state);
        }

        private void AddOnLeaderboardUpdatedListener()
        {
            // The flag keeps UpdateData from being subscribed twice when both game over and
            // UpdateLeaderboard add it.
            if (isOnLeaderboardUpdate) return;

            SteamLeaderboard.onLeaderboardUploaded += UpdateData;
            isOnLeaderboardUpdate = true;
        }

        private void RemoveOnLeaderboardUpdateListener()
        {
            if (!isOnLeaderboardUpdate) return;

            SteamLeaderboard.onLeaderboardUploaded -= UpdateData;
            isOnLeaderboardUpdate = false;
        }

        private void AddOnGameOverListener()
        {
            // The same condition guards removal, so unsubscribing matches subscribing as long as
            // these flags stay unchanged.
            if (updateOnGameOver || sendScoreOnGameOver)
            {
                GameOver.onGameOverCallback += OnGameOver;
            }
        }

        private void RemoveOnGameOverListener()
        {
            if (updateOnGameOver || sendScoreOnGameOver)
            {
                GameOver.onGameOverCallback -= OnGameOver;
            }
        }
    }
}
