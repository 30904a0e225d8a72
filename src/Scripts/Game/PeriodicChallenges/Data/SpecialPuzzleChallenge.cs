/*
 * Adds a puzzle challenge with display text, colours and an optional fixed leaderboard name. When
 * that name is set it replaces the numbered leaderboard name, while the display name keeps the
 * numbered prefix and appends the custom name.
 */
using System;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [Serializable]
    public class SpecialPuzzleChallenge : PuzzleChallenge
    {
        [SerializeField] private string customChallengeName = string.Empty;
        [SerializeField] private string customDescription = string.Empty;
        [SerializeField] private string customLeaderboardName = string.Empty;

        [SerializeField, Tooltip("Note: Alpha is ignored")] private Color customColor = new(79f, 153f, 202f, 255f);
        [SerializeField, Tooltip("Note: Alpha is ignored")] private Color customColor2 = new(79f, 153f, 202f, 255f);
        [SerializeField] private Color customColorText = new(79f, 153f, 202f, 255f);

        public string CustomChallengeName => customChallengeName;
        public string CustomDescription => customDescription;
        public Color CustomColor => customColor;
        public Color CustomColor2 => customColor2;
        public Color CustomColorText => customColorText;

        /// <summary>
        /// Static, so every instance shares this one prefix.
        /// </summary>
        private static string dynamicLeaderboardName = "Special Puzzle #";
        public override string GetLeaderboardName()
        {
            if (!String.IsNullOrEmpty(customLeaderboardName))
                return customLeaderboardName;

            return dynamicLeaderboardName + Number;
        }
        public override void UpdateName()
        {
            // With Number 2 and custom name X this gives 'Special Puzzle #2 | X - ' followed by
            // the end string, and leaderboardName becomes X.
            name = dynamicLeaderboardName + Number + (!String.IsNullOrEmpty(customLeaderboardName) ? " | " + customLeaderboardName : "") + " - " + endDateTime;

            leaderboardName = GetLeaderboardName();
        }

    }
}
