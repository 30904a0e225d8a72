/*
 * Exposes public methods that forward leaderboard requests to the SteamLeaderboard wrapper and log
 * results through Debug.Log; fetched entry lists are only stored in leaderboardUserDatas.
 * GetPlayerRankNoRequest chains Steam call results instead. It finds the leaderboard, then asks
 * for the player's rank by its handle, then reads the first downloaded entry straight from
 * SteamUserStats. Each step starts from the previous step's callback.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

namespace TerraScape.Leaderboards {
    public class LeaderboardDebugger : MonoBehaviour {
        public List<int> scoreDetails = new List<int>();

        /// <summary>
        /// Returns the same list as the public field, not a copy.
        /// </summary>
        public List<int> ScoreDetails {
            get {
                return scoreDetails;
            }
        }

        private List<LeaderboardUserData> leaderboardUserDatas = new List<LeaderboardUserData>();

        public void AddTestLeaderboard(string leaderboardName) {
            SteamLeaderboard.FindOrCreateLeaderboard(leaderboardName, null);
        }

        public void SetLeaderboardScore(string leaderboardName, int score, int scoreLimit) {
            SteamLeaderboard.SetValidatedScore(leaderboardName, score, scoreLimit, null);
        }

        public void SetLeaderboardScoreAndDetails(string leaderboardName, int score, int scoreLimit, int[] scoreDetails) {
            // Missing or empty details fall back to the plain score call, which passes null
            // details.
            if (scoreDetails == null || scoreDetails.Length == 0) {
                SetLeaderboardScore(leaderboardName, score, scoreLimit);
                return;
            }

            SteamLeaderboard.SetValidatedScore(leaderboardName, score, scoreLimit, scoreDetails);
        }

        public void GetLeaderboardRank(string leaderboardName) {
            SteamLeaderboard.GetPlayerRank(leaderboardName, OnLeaderboardGetPlayerRank);
        }

        public void GetLeaderboardScore(string leaderboardName) {
            // Score and entry requests use the same call with one callback left null: one callback
            // gets just the score, the other the full entry and its detail values.
            SteamLeaderboard.GetPlayerScore(leaderboardName, OnLeaderboardGetPlayerScore, null);
        }

        public void GetLeaderboardPlayerEntry(string leaderboardName) {
            SteamLeaderboard.GetPlayerScore(leaderboardName, null, OnLeaderboardGetPlayerEntry);
        }

        public void GetLeaderboardGlobalEntries(string leaderboardName, int entries) {
            SteamLeaderboard.GetLeaderboardGlobalEntries(leaderboardName, entries, GetEntries);
        }

        public void GetLeaderboardEntriesAroundPlayer(string leaderboardName, int entries) {
            SteamLeaderboard.GetLeaderboardLocalEntries(leaderboardName, entries, GetEntries);
        }

        public void GetLeaderboardFriendsAroundPlayer(string leaderboardName, int entries) {
            SteamLeaderboard.GetLeaderboardFriendEntries(leaderboardName, entries, GetEntries);
        }

        public void OpenLeaderboard() {
            SteamLeaderboard.OpenLeaderboard();
        }

        private void OnLeaderboardGetPlayerRank(int rank) {
            Debug.Log($"Recieved User Rank: {rank}");
        }

        private void OnLeaderboardGetPlayerScore(int score) {
            Debug.Log($"Recieved User Score: {score}");
        }

        private void OnLeaderboardGetPlayerEntry(LeaderboardUserData entry, int[] details) {
            string s = $"Recieved User Score: {entry.score} {details} {entry.details}";

            for (int i = 0; i < details.Length; i++) {
                // Detail values are appended with no separator, so {3, 7} adds "37".
                s += details[i];
            }

            Debug.Log(s);
        }

        private void GetEntries(List<LeaderboardUserData> userDatas) {
            // Keeps the received list itself, replacing any earlier result.
            leaderboardUserDatas = userDatas;
        }

        public void GetPlayerRankNoRequest(string leaderboardName) {
            SteamLeaderboard.FindOrCreateLeaderboard(leaderboardName, OnFindLeaderboardPlayerRank);
        }

        private void OnFindLeaderboardPlayerRank(LeaderboardFindResult_t callResult, bool failure) {
            // The two overloads are told apart by call-result type. This one runs after the find
            // and passes the found handle on to the rank request.
            SteamLeaderboard.GetPlayerRank(callResult.m_hSteamLeaderboard, OnFindLeaderboardPlayerRank);
        }

        private void OnFindLeaderboardPlayerRank(LeaderboardScoresDownloaded_t callResult, bool failure) {
            // Reads only index 0 of the downloaded entries and no detail values, since the details
            // buffer is null with size 0.
            SteamUserStats.GetDownloadedLeaderboardEntry(callResult.m_hSteamLeaderboardEntries, 0, out LeaderboardEntry_t lb, null, 0);
            Debug.Log("Independent Player Rank Call: " + lb.m_nGlobalRank);
        }

    }
}
