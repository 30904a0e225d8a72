/*
 * Asset holding the weekly and special-puzzle challenge lists, together with the localization ids
 * for their titles, descriptions and remaining-time texts. Callers find the active challenge of a
 * type by local time, by a given DateTime or UTC offset, or by network time from Connectivity.
 * Each of these lookups returns the first active match in list order, or null. Lookups by id use a
 * combined list built on first use. The text helpers insert a number into a localized template for
 * the current language.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TerraScape.Connection;
using TerraScape.Leaderboards;
using TerraScape.Loca;
using TerraScape.PlayerProfile;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TerraScape.Gameplay
{
    [CreateAssetMenu(fileName = "PeriodicChallenges", menuName = "TerraScape/Challenges/Periodic", order = 2)]
    public class PeriodicChallenges : ScriptableObject
    {
        [Header("Localization")]
        [SerializeField] private string remainingTimeLocaID = string.Empty;            
        [SerializeField] private string remainingDaysLocaID = string.Empty;            
        
        [SerializeField] private string weeklyTitleLocaID = string.Empty;
        [SerializeField] private string weeklyDescriptionLocaID_01 = string.Empty;     
        [SerializeField] private string weeklyDesciptionLocaID_02 = string.Empty;
        public string RemainingTimeLocaID {  get { return remainingTimeLocaID; } }
        public string WeeklyTitleLocaID { get { return weeklyTitleLocaID; } }
        public string WeeklyDescriptionLocaID_01 { get { return weeklyDescriptionLocaID_01; } }
        
        [SerializeField] private string specialPuzzleTitleLocaID = string.Empty;
        [SerializeField] private string specialPuzzleDescriptionLocaID_01 = string.Empty;
        
        [SerializeField] private string debugWeeklyChallengeId = string.Empty;
        [SerializeField] private string debugSpecialPuzzleChallengeId = string.Empty;
        
        public string SpecialPuzzleTitleLocaID { get { return specialPuzzleTitleLocaID; } }
        public string SpecialPuzzleDescriptionLocaID_01 { get { return specialPuzzleDescriptionLocaID_01; } }
        
        [Header("Challenges")]
        [SerializeField] private List<WeeklyChallenge> weeklyChallenges = new List<WeeklyChallenge>();
        [SerializeField] private List<SpecialPuzzleChallenge> specialPuzzleChallenges = new List<SpecialPuzzleChallenge>();

        [Header("Challenge Debug Mode")]
        [SerializeField] private bool debugChallenge;
        public bool DebugChallenge { get { return false; } }
        public string DebugWeeklyChallengeId { get { return string.Empty; } }
        public string DebugSpecialPuzzleChallengeId { get { return string.Empty; } }

        /// <summary>
        /// Holds the weekly challenges followed by the special puzzles. It is built once, on first
        /// use by GetPeriodicChallenge or GetPeriodicChallenges, so entries added to the source
        /// lists later are not included.
        /// </summary>
        private List<PeriodicChallenge> allChallenges = null;
       
        /// <summary>
        /// Uses each weekly challenge's own local-time check; the first active one in list order
        /// wins.
        /// </summary>
        public WeeklyChallenge GetCurrentWeeklyChallengeLocal()
        {
            for (int i = 0; i < weeklyChallenges.Count; ++i)
            {
                if (weeklyChallenges[i].IsActiveLocal())
                {
                    return weeklyChallenges[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Scans in list order, so if two challenges of the type overlap in time, the one earlier
        /// in the list is returned.
        /// </summary>
        public PeriodicChallenge GetCurrentActiveChallenge(DateTime currentDateTime, PeriodicChallengeType type)
        {
            var periodicChallenges = GetPeriodicChallengesByType(type);

            for (int i = 0; i < periodicChallenges.Count; ++i)
            {                
                if (periodicChallenges[i].IsActive(currentDateTime))
                {
                    return periodicChallenges[i];
                }
            }

            return null;
        }
        /// <summary>
        /// UTC variant, which the panels call with the global time value.
        /// </summary>
        public PeriodicChallenge GetCurrentActiveChallengeUTC(DateTimeOffset currentDateTime, PeriodicChallengeType type)
        {
            var periodicChallenges = GetPeriodicChallengesByType(type);

            for (int i = 0; i < periodicChallenges.Count; ++i)
            {                
                if (periodicChallenges[i].IsActiveUTC(currentDateTime))
                {
                    return periodicChallenges[i];
                }
            }

            return null;
        }

        /// <summary>
        /// If network time is unavailable, returns null without checking any challenge.
        /// </summary>
        public async Task<PeriodicChallenge> GetCurrentActiveChallengeAsync(PeriodicChallengeType type)
        {            
            DateTime? dateTime = await Connectivity.GetNistTimeAsync();
            var periodicChallenges = GetPeriodicChallengesByType(type);

            if (dateTime.HasValue)
            {
                for (int i = 0; i < periodicChallenges.Count; ++i)
                {
                    if (periodicChallenges[i].IsActive(dateTime.Value))
                    {
                        return periodicChallenges[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Each call builds a new list with the entries cast to the base type, so adding or
        /// removing items in it leaves the asset's lists unchanged. Any type other than the two
        /// handled returns null.
        /// </summary>
        public List<PeriodicChallenge> GetPeriodicChallengesByType(PeriodicChallengeType type)
        {
            switch (type)
            {
                case PeriodicChallengeType.Weekly:
                    return weeklyChallenges.ConvertAll(x => (PeriodicChallenge)x);
                case PeriodicChallengeType.SpecialPuzzle:
                    return specialPuzzleChallenges.ConvertAll(x => (PeriodicChallenge)x);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive ID; with duplicate IDs, the weekly entry is found
        /// before the special puzzle, and an unknown id gives null.
        /// </summary>
        public PeriodicChallenge GetPeriodicChallenge(string id)
        {
            if (allChallenges == null)
            {
                allChallenges = new List<PeriodicChallenge>();
                allChallenges.AddRange(weeklyChallenges);
                allChallenges.AddRange(specialPuzzleChallenges);
            }

            for (int i = 0; i < allChallenges.Count; ++i)
            {
                if (allChallenges[i].ID == id)
                {
                    return allChallenges[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the cached list itself, not a copy, so a caller's changes to it affect later
        /// GetPeriodicChallenge lookups.
        /// </summary>
        public List<PeriodicChallenge> GetPeriodicChallenges()
        {
            if (allChallenges == null)
            {
                allChallenges = new List<PeriodicChallenge>();
                allChallenges.AddRange(weeklyChallenges);
                allChallenges.AddRange(specialPuzzleChallenges);
            }

            return allChallenges;
        }

        /// <summary>
        /// Weekly-only form of GetCurrentActiveChallengeAsync, with the same null result when
        /// network time is missing.
        /// </summary>
        public async Task<WeeklyChallenge> GetCurrentWeeklyChallengeAsync()
        {
            DateTime? dateTime = await Connectivity.GetNistTimeAsync();

            if (dateTime.HasValue)
            {
                for (int i = 0; i < weeklyChallenges.Count; ++i)
                {
                    if (weeklyChallenges[i].IsActive(dateTime.Value))
                    {
                        return weeklyChallenges[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up the remaining-days template in the current language and replaces its custom tag
        /// with the number; for example, days 3 inserts "3".
        /// </summary>
        public string GetRemainingDaysText(int days)
        {
            return LocaTags.ReplaceWithCustomText(LocaDB.Get(remainingDaysLocaID, Settings.CurrentSettings.currentLanguage), days.ToString());
        }

        /// <summary>
        /// Same pattern with the challenge number; for example, challenge 12 inserts "12" into the
        /// weekly title.
        /// </summary>
        public string GetWeeklyTitleText(int number)
        {
            return LocaTags.ReplaceWithCustomText(LocaDB.Get(weeklyTitleLocaID, Settings.CurrentSettings.currentLanguage), number.ToString());
        }

        public string GetSpecialPuzzleTitleText(int number)
        {
            return LocaTags.ReplaceWithCustomText(LocaDB.Get(specialPuzzleTitleLocaID, Settings.CurrentSettings.currentLanguage), number.ToString());
        }
    }
}
