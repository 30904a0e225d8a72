/*
 * Fills one leaderboard row from a LeaderboardUserData record: name, rank, score and a set of
 * optional extra stat rows, shown bold in highlightColor when requested. The data overload of
 * Initialize runs the setters, then wires the button so a click calls
 * SteamLeaderboard.OpenLeaderboard. The int overload sets only the rank text and the button. Each
 * setter skips its field when that field is unassigned.
 */
using Steamworks;
using System;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Leaderboards
{
    public class UiLeaderboardEntry : MonoBehaviour
    {
        [Header("Rank Formatting")]
        [SerializeField] private string rankPrefix = "#";
        [SerializeField] private string noRank = "-";

        [SerializeField] private TMPro.TextMeshProUGUI nameField;
        [SerializeField] private TMPro.TextMeshProUGUI rankField;
        [SerializeField] private TMPro.TextMeshProUGUI scoreField;
        [SerializeField] private Button button;

        [SerializeField] private Color highlightColor = Color.white;

        /// <summary>
        /// Extra stat rows, matched by index both to the stats array and to the details entries
        /// from position 28 on; when null, all of them are skipped.
        /// </summary>
        [SerializeField] private AdditionalUserData[] additionalUserData;

        /// <summary>
        /// Stored by the data overload of Initialize before the setters run, since each setter
        /// reads it; the int overload leaves it unchanged.
        /// </summary>
        private bool highlight;

        public string GetUserName => nameField.text;

        public void Initialize(LeaderboardUserData userData, bool highlight = false)
        {
            this.highlight = highlight;

            SetName(userData);
            SetRank(userData);
            SetScore(userData);
            SetAdditionalUserdata(userData);

            SetButton();
        }

        private void SetButton()
        {
            if (button != null)
            {
                // Clearing listeners first stops repeated Initialize calls on a reused row from
                // stacking several click handlers.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {
                    SteamLeaderboard.OpenLeaderboard();
                });
            }
        }

        private void SetName(LeaderboardUserData userData)
        {
            if (nameField != null)
            {
                nameField.text = userData.username;
                // Highlighting only applies bold and the color; these setters never switch either
                // back, so a reused row keeps a style set by an earlier call.
                if (highlight)
                {
                    nameField.fontStyle = TMPro.FontStyles.Bold;
                    nameField.color = highlightColor;
                }
            }
        }

        private void SetScore(LeaderboardUserData userData)
        {
            if (scoreField != null)
            {
                scoreField.text = userData.score.ToString();
                if (highlight)
                {
                    scoreField.fontStyle = TMPro.FontStyles.Bold;
                    scoreField.color = highlightColor;
                }
            }
        }
        private void SetRank(LeaderboardUserData userData)
        {
            if (rankField != null)
            {
                // A rank of zero or below shows noRank instead. With the defaults, rank 3 gives
                // "#3" and rank 0 gives "-".
                if (userData.rank > 0)
                    rankField.text = $"{rankPrefix}{userData.rank}";
                else
                    rankField.text = noRank;

                if (highlight)
                {
                    rankField.fontStyle = TMPro.FontStyles.Bold;
                    rankField.color = highlightColor;
                }
            }
        }

        private void SetAdditionalUserdata(LeaderboardUserData userData)
        {
            if (additionalUserData == null)
                return;

            LeaderboardStat[] stats = GameStatsHelper.GetLeaderboardStats();
            // the details hold the version, the date and the time, then the banner's 25 numbers, then the stats
            const int statsStart = 28;

            for (int i = 0; i < additionalUserData.Length; i++)
            {
                // Row i reads details[28 + i]. With 30 details, rows 0 and 1 show and row 2 onward
                // is hidden. stats[i] uses the same index, so stats needs an entry for every row
                // that shows.
                if (statsStart + i < userData.details.Length)
                {
                    additionalUserData[i].SetState(true);
                    additionalUserData[i].SetValues(stats[i].LocaID(), userData.details[statsStart + i].ToString());
                }
                else
                    additionalUserData[i].SetState(false);
            }
        }

        /// <summary>
        /// Touches only the rank text and the button, leaving the name, score, highlight state and
        /// extra rows as they were.
        /// </summary>
        public void Initialize(int rank)
        {
            if (rankField != null)
            {
                if (rank > 0)
                    rankField.text = $"{rankPrefix}{rank}";
                else
                    rankField.text = noRank;
            }

            if (button != null)
            {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {
                    SteamLeaderboard.OpenLeaderboard();
                });
            }
        }

        [Serializable]
        private sealed class AdditionalUserData
        {
            [SerializeField] private GameObject container;
            [SerializeField] private TMPLocalization textField;
            [SerializeField] private TMPro.TextMeshProUGUI valueField;

            public void SetValues(string locaID, string value)
            {
                textField.SetLoca(locaID);
                valueField.text = value;
            }

            public void SetState(bool state)
            {
                // Checking activeSelf first skips the SetActive call when the container is already
                // in the requested state.
                if (container.activeSelf != state)
                    container.SetActive(state);
            }
        }
    }
}
