// Stand-in for Steamworks.NET's SteamUserStats (Steamworks.NET): achievements in a file per user, leaderboards in a file per board.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    internal sealed class SteamLeaderboardRow
    {
        public ulong steamID;
        public string name;
        public int score;
        public int[] details = new int[0];
        public long time;
    }

    internal sealed class SteamLeaderboardFile
    {
        public string name;
        public ELeaderboardSortMethod sortMethod = ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending;
        public ELeaderboardDisplayType displayType = ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric;
        public List<SteamLeaderboardRow> entries = new List<SteamLeaderboardRow>();
    }

    internal sealed class SteamStatsFile
    {
        public Dictionary<string, long> achievements = new Dictionary<string, long>();
    }

    public static class SteamUserStats
    {
        private const int MaxDetails = 64;
        private static readonly Dictionary<ulong, string> boards = new Dictionary<ulong, string>();
        private static readonly Dictionary<ulong, List<KeyValuePair<int, SteamLeaderboardRow>>> downloads = new Dictionary<ulong, List<KeyValuePair<int, SteamLeaderboardRow>>>();
        private static ulong lastHandle;
        private static SteamStatsFile stats;

        private static SteamStatsFile Stats
        {
            get
            {
                if (stats == null)
                {
                    RequestCurrentStats();
                }
                return stats;
            }
        }

        public static bool RequestCurrentStats()
        {
            stats = SteamStore.Read<SteamStatsFile>(StatsPath()) ?? new SteamStatsFile();
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = !string.IsNullOrEmpty(pchName) && Stats.achievements.ContainsKey(pchName);
            return !string.IsNullOrEmpty(pchName);
        }

        public static bool SetAchievement(string pchName)
        {
            if (string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            if (!Stats.achievements.ContainsKey(pchName))
            {
                Stats.achievements[pchName] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            if (string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            Stats.achievements.Remove(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            using (SteamStore.Lock())
            {
                SteamStore.Write(StatsPath(), Stats);
            }
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (bAchievementsToo)
            {
                Stats.achievements.Clear();
            }
            return StoreStats();
        }

        public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
        {
            if (string.IsNullOrEmpty(pchLeaderboardName) || pchLeaderboardName.Length > 128)
            {
                return SteamDispatcher.PostCallResult(new LeaderboardFindResult_t());
            }
            using (SteamStore.Lock())
            {
                if (ReadBoard(pchLeaderboardName) == null)
                {
                    SteamStore.Write(BoardPath(pchLeaderboardName), new SteamLeaderboardFile { name = pchLeaderboardName, sortMethod = eLeaderboardSortMethod, displayType = eLeaderboardDisplayType });
                }
            }
            return SteamDispatcher.PostCallResult(new LeaderboardFindResult_t { m_hSteamLeaderboard = HandleOf(pchLeaderboardName), m_bLeaderboardFound = 1 });
        }

        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            if (string.IsNullOrEmpty(pchLeaderboardName) || ReadBoard(pchLeaderboardName) == null)
            {
                return SteamDispatcher.PostCallResult(new LeaderboardFindResult_t());
            }
            return SteamDispatcher.PostCallResult(new LeaderboardFindResult_t { m_hSteamLeaderboard = HandleOf(pchLeaderboardName), m_bLeaderboardFound = 1 });
        }

        public static int GetLeaderboardEntryCount(SteamLeaderboard_t hSteamLeaderboard)
        {
            SteamLeaderboardFile board = boards.TryGetValue(hSteamLeaderboard.m_SteamLeaderboard, out string name) ? ReadBoard(name) : null;
            return board == null ? 0 : board.entries.Count;
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            LeaderboardScoreUploaded_t result = new LeaderboardScoreUploaded_t { m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore };
            if (!boards.TryGetValue(hSteamLeaderboard.m_SteamLeaderboard, out string name))
            {
                return SteamDispatcher.PostCallResult(result);
            }
            int count = pScoreDetails == null ? 0 : Math.Min(pScoreDetails.Length, Math.Clamp(cScoreDetailsCount, 0, MaxDetails));
            int[] details = pScoreDetails == null ? new int[0] : pScoreDetails.Take(count).ToArray();
            ulong self = SteamStore.LocalUser.m_SteamID;
            using (SteamStore.Lock())
            {
                SteamLeaderboardFile board = ReadBoard(name) ?? new SteamLeaderboardFile { name = name };
                List<SteamLeaderboardRow> rows = Sorted(board);
                SteamLeaderboardRow row = rows.FirstOrDefault(r => r.steamID == self);
                result.m_nGlobalRankPrevious = row == null ? 0 : rows.IndexOf(row) + 1;
                bool descending = board.sortMethod != ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending;
                if (row == null)
                {
                    row = new SteamLeaderboardRow { steamID = self };
                    board.entries.Add(row);
                }
                bool better = result.m_nGlobalRankPrevious == 0 || (descending ? nScore > row.score : nScore < row.score);
                bool force = eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate;
                bool changed = result.m_nGlobalRankPrevious == 0 || row.score != nScore;
                if (better || force)
                {
                    if (changed)
                    {
                        row.time = DateTime.UtcNow.Ticks;
                    }
                    row.score = nScore;
                    row.details = details;
                    result.m_bScoreChanged = (byte)(changed ? 1 : 0);
                }
                row.name = SteamStore.LocalName;
                SteamStore.Write(BoardPath(name), board);
                result.m_nGlobalRankNew = Sorted(board).FindIndex(r => r.steamID == self) + 1;
                result.m_bSuccess = 1;
            }
            return SteamDispatcher.PostCallResult(result);
        }

        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            LeaderboardScoresDownloaded_t result = new LeaderboardScoresDownloaded_t { m_hSteamLeaderboard = hSteamLeaderboard };
            SteamLeaderboardFile board = boards.TryGetValue(hSteamLeaderboard.m_SteamLeaderboard, out string name) ? ReadBoard(name) : null;
            if (board == null)
            {
                return SteamDispatcher.PostCallResult(result);
            }
            List<SteamLeaderboardRow> rows = Sorted(board);
            ulong self = SteamStore.LocalUser.m_SteamID;
            int from = 0;
            int to = -1;
            List<SteamLeaderboardRow> picked;
            switch (eLeaderboardDataRequest)
            {
                case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
                    from = Math.Max(1, nRangeStart) - 1;
                    to = Math.Min(rows.Count, nRangeEnd) - 1;
                    break;
                case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
                    int own = rows.FindIndex(r => r.steamID == self);
                    if (own >= 0)
                    {
                        from = own + Math.Min(nRangeStart, nRangeEnd);
                        to = own + Math.Max(nRangeStart, nRangeEnd);
                        int shift = from < 0 ? -from : (to >= rows.Count ? rows.Count - 1 - to : 0);
                        from = Math.Max(0, from + shift);
                        to = Math.Min(rows.Count - 1, to + shift);
                    }
                    break;
            }
            if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends)
            {
                picked = rows.Where(r => r.steamID == self || SteamStore.ReadUser(new CSteamID(r.steamID)) != null).ToList();
            }
            else
            {
                picked = to >= from ? rows.GetRange(from, to - from + 1) : new List<SteamLeaderboardRow>();
            }
            ulong handle = ++lastHandle;
            downloads[handle] = picked.Select(r => new KeyValuePair<int, SteamLeaderboardRow>(rows.IndexOf(r) + 1, r)).ToList();
            result.m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(handle);
            result.m_cEntryCount = picked.Count;
            return SteamDispatcher.PostCallResult(result);
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = new LeaderboardEntry_t();
            if (!downloads.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out List<KeyValuePair<int, SteamLeaderboardRow>> rows) || index < 0 || index >= rows.Count)
            {
                return false;
            }
            SteamLeaderboardRow row = rows[index].Value;
            pLeaderboardEntry.m_steamIDUser = new CSteamID(row.steamID);
            pLeaderboardEntry.m_nGlobalRank = rows[index].Key;
            pLeaderboardEntry.m_nScore = row.score;
            pLeaderboardEntry.m_cDetails = row.details.Length;
            if (pDetails != null)
            {
                Array.Copy(row.details, pDetails, Math.Min(row.details.Length, Math.Min(pDetails.Length, Math.Max(0, cDetailsMax))));
            }
            return true;
        }

        internal static void Reset()
        {
            boards.Clear();
            downloads.Clear();
            stats = null;
        }

        private static SteamLeaderboard_t HandleOf(string name)
        {
            foreach (KeyValuePair<ulong, string> pair in boards)
            {
                if (pair.Value == name)
                {
                    return new SteamLeaderboard_t(pair.Key);
                }
            }
            ulong handle = ++lastHandle;
            boards[handle] = name;
            return new SteamLeaderboard_t(handle);
        }

        private static List<SteamLeaderboardRow> Sorted(SteamLeaderboardFile board)
        {
            bool descending = board.sortMethod != ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending;
            return board.entries.OrderBy(r => descending ? -(long)r.score : r.score).ThenBy(r => r.time).ToList();
        }

        private static SteamLeaderboardFile ReadBoard(string name)
        {
            return SteamStore.Read<SteamLeaderboardFile>(BoardPath(name));
        }

        private static string BoardPath(string name)
        {
            return SteamStore.PathOf("leaderboards", Uri.EscapeDataString(name));
        }

        private static string StatsPath()
        {
            return SteamStore.PathOf("stats", SteamStore.LocalUser.m_SteamID.ToString());
        }
    }
}
