/*
 * Turns the challenge panel into a start screen. After the base setup, it fills in the
 * description, the player's personal best and coins, the remaining-time label, a leaderboard
 * reader view and reward widgets for the bronze, silver and gold objectives. It overrides the
 * countdown to put the days in a separate field. It also widens the periodic refresh so the
 * leaderboard reader updates too. StartMap loads the challenge's map, and UpdateRewards asks every
 * created widget to try unlocking.
 */
using System.Collections.Generic;
using TerraScape.Leaderboards;
using TerraScape.Loca;
using TerraScape.Objectives;
using TerraScape.Utilities;
using MyBox;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class PeriodicChallengeStartPanel : PeriodicChallengePanel
    {
        [Header("Weekly Start Panel")]
        [SerializeField] TMPLocalization remainingTimeLocaField;
        [SerializeField] TMPro.TextMeshProUGUI daysField;
        [SerializeField] RectTransform timeContainer;
        [SerializeField] TMPLocalization descriptionLocaField;        
        [SerializeField] TMPro.TextMeshProUGUI personalBestScoreField;
        [SerializeField] GameObject[] coins;        
        [SerializeField] SteamLeaderboardReader steamLeaderboardReader;

        [Header("Reward")]
        [SerializeField] UiMetaReward rewardPrefab;
        [SerializeField] GameObject bronzeContainer;
        [SerializeField] Transform bronzeContent;
        [SerializeField] GameObject silverContainer;
        [SerializeField] Transform silverContent;
        [SerializeField] GameObject goldContainer;
        [SerializeField] Transform goldContent;
        [SerializeField] bool playRewardSfx;
        [SerializeField] bool selectableRewards;        
        /// <summary>
        /// Reward widgets made by CreateReward; kept so they can be destroyed on the next rebuild
        /// and unlocked by UpdateRewards.
        /// </summary>
        private List<UiMetaReward> metaRewards = new List<UiMetaReward>();

        protected override void OnEnable()
        {
            base.OnEnable();
            // On the first enable, periodicChallenge can still be null while initialization is
            // pending; UpdateLeaderboard skips that case.
            UpdateLeaderboard();
        }

        protected override void OnInitializationComplete()
        {
            base.OnInitializationComplete();
            SetDescription();
            SetCoinsAndPbs();
            SetRemainingTimeLocaID();
            UpdateLeaderboard();
            CreateRewards();
        }

        /// <summary>
        /// Reads the stored best score for this challenge id and shows one coin per ranking step;
        /// for example, a ranking that casts to 2 shows coins 0 and 1 and hides the rest.
        /// </summary>
        void SetCoinsAndPbs()
        {
            var personalBest = MetaProgression.GetData.PeriodicChallengeData.GetScore(periodicChallenge.ID);
            personalBestScoreField.text = personalBest.ToString();
            var mapRanking = periodicChallenge.GetMapRanking(personalBest);

            for (int i = 0; i < coins.Length; ++i)
            {
                coins[i].SetActive(i < (int)mapRanking);
            }
        }

        /// <summary>
        /// Refreshes both the top-player rows and the leaderboard reader.
        /// </summary>
        protected override void UpdateLeaderboardInfos()
        {
            base.UpdateLeaderboardInfos();
            UpdateLeaderboard();
        }

        private void UpdateLeaderboard()
        {
            if (periodicChallenge != null)
            {
                steamLeaderboardReader.UpdateElements(periodicChallenge.GetLeaderboardName());
            }
        }

        private void SetDescription()
        {
            // Weekly challenges use the shared weekly description. Special puzzles use their
            // custom description id when it is set, and the shared special-puzzle one otherwise.
            if (type == PeriodicChallengeType.Weekly)
            {
                descriptionLocaField.SetLoca(periodicChallengesData.WeeklyDescriptionLocaID_01);
            }
            else if (type == PeriodicChallengeType.SpecialPuzzle)
            {
                if (periodicChallenge is SpecialPuzzleChallenge)
                {
                    if (string.IsNullOrEmpty(((SpecialPuzzleChallenge)periodicChallenge).CustomDescription))
                    {
                        descriptionLocaField.SetLoca(periodicChallengesData.SpecialPuzzleDescriptionLocaID_01);
                    }
                    else
                    {
                        descriptionLocaField.SetLoca(((SpecialPuzzleChallenge)periodicChallenge).CustomDescription);
                    }
                }
            }
        }

        private void SetRemainingTimeLocaID()
        {
            remainingTimeLocaField.SetLoca(periodicChallengesData.RemainingTimeLocaID);
        }

        /// <summary>
        /// Because days is an int, this splits at the same point as the base. Two or more days put
        /// the days text and a comma in daysField and the clock part in countdownField. Fewer days
        /// hide daysField and show the full remaining time.
        /// </summary>
        protected override void SetCountdown()
        {
            periodicChallenge.SetCurrentDateTimeUTC(GlobalTime.GetTimeUTC().Value);

            if (updateCountdown)
            {
                var days = periodicChallenge.RemainingDaysUTC;

                if (days >= 2)
                {
                    daysField.text = periodicChallengesData.GetRemainingDaysText(days) + ",";
                    countdownField.text = periodicChallenge.RemainingTimeUTC;

                    if (!daysField.gameObject.activeSelf)
                    {
                        daysField.gameObject.SetActive(true);
                        timeContainer.ForceRebuildLayout(); //rebuild only needed first time
                    }
                }
                else
                {
                    countdownField.text = periodicChallenge.FullRemainingTimeUTC;

                    // The layout is rebuilt only when daysField switches between shown and hidden,
                    // not on every tick.
                    if (daysField.gameObject.activeSelf)
                    {
                        daysField.gameObject.SetActive(false);
                        timeContainer.ForceRebuildLayout();
                    }
                }
            }
        }

        public void StartMap()
        {
            periodicChallenge.LoadMap();
        }

        /// <summary>
        /// Widgets from an earlier initialization are destroyed first, because
        /// OnInitializationComplete runs again after a challenge expires. Only puzzle challenges
        /// get new rewards; any other type leaves the list empty.
        /// </summary>
        private void CreateRewards()
        {
            for (int i = metaRewards.Count - 1; i >= 0; --i)
            {
                Destroy(metaRewards[i].gameObject);
            }
            metaRewards.Clear();

            if (periodicChallenge is PuzzleChallenge)
            {
                var puzzleChallenge = (PuzzleChallenge)periodicChallenge;
                CreateReward(bronzeContainer, bronzeContent, puzzleChallenge.BronzeObjectiveId.ID);
                CreateReward(silverContainer, silverContent, puzzleChallenge.SilverObjectiveId.ID);
                CreateReward(goldContainer, goldContent, puzzleChallenge.GoldObjectiveId.ID);
            }
        }

        /// <summary>
        /// The container hides if the objective id is empty, no prefab is found for it, or the
        /// prefab has no ObjectiveReward components. Otherwise one widget is made per component, so
        /// a prefab with two rewards yields two widgets under content.
        /// </summary>
        private void CreateReward(GameObject container, Transform content, string objectiveID)
        {
            if (string.IsNullOrEmpty(objectiveID))
            {
                container.SetActive(false);
                return;
            }

            var prefab = GlobalObjectiveManager.GetObjectivePrefabByID(objectiveID);

            if (prefab == null)
            {
                container.SetActive(false);
                return;
            }

            var objectives = prefab.GetComponents<ObjectiveReward>();

            if (objectives == null || objectives.Length == 0)
            {
                container.SetActive(false);
                return;
            }

            if (!container.activeSelf)
            {
                container.SetActive(true);
            }

            for (int i = 0; i < objectives.Length; ++i)
            {
                var uiMetaReward = Instantiate<UiMetaReward>(rewardPrefab, content);
                var rect = uiMetaReward.GetComponent<RectTransform>();
                // Centre anchors with a zero offset place the widget at the middle of content.
                rect.anchorMax = new Vector2(0.5f, 0.5f);
                rect.anchorMin = new Vector2(0.5f, 0.5f);
                rect.anchoredPosition = new Vector2(0, 0);
                uiMetaReward.Initialize(objectiveID, objectives[i], playRewardSfx);
                uiMetaReward.EnableNavigation(selectableRewards);
                metaRewards.Add(uiMetaReward);
            }
        }

        /// <summary>
        /// Each widget created for the current challenge gets a TryUnlock call.
        /// </summary>
        public void UpdateRewards()
        {
            if (metaRewards == null)
                return;

            for (int i = 0; i < metaRewards.Count; ++i)
            {
                metaRewards[i].TryUnlock();
            }
        }
    }
}
