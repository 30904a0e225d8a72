/*
 * Describes a time-boxed challenge whose start and end come from two inspector strings parsed with
 * one fixed format. The strings are read either as unspecified-kind local values or relabelled as
 * UTC without shifting the clock time. Validate must succeed before any IsActive variant can
 * return true, since it is the only writer of isValid. Local counters measure against
 * currentDateTime, which IsActive, IsActiveLocal or the setters store, while UTC counters use
 * currentDateTimeUTC, which only SetCurrentDateTimeUTC writes. Subclasses supply map loading and
 * game data and may replace validation, leaderboard naming and ranking.
 */
using UnityEngine;
using System;
using System.Globalization;
using MyBox;
using System.Threading.Tasks;
using TerraScape.Objectives;
using TerraScape.Connection;
using TerraScape.Configs;
using Steamworks;

namespace TerraScape.Gameplay
{
    [Serializable]
    public abstract class PeriodicChallenge
    {
        [Header("Internal Data")]
        [SerializeField, ReadOnly] protected string name = string.Empty;
        /// <summary>
        /// Written only by GenerateUniqueID, which SetInitialData calls, so every re-initialisation
        /// replaces it with a fresh GUID string.
        /// </summary>
        [SerializeField, ReadOnly] private string id = string.Empty;
        /// <summary>
        /// Feeds GetLeaderboardName, which appends it after the '#', and through that the display
        /// name built by UpdateName.
        /// </summary>
        [SerializeField, ReadOnly] protected int number = 1;

        [Header("Universal Date Time")]
        [SerializeField] protected string startDateTime = "2023-10-27 00-00-00";
        [SerializeField] protected string endDateTime = "2023-10-31 23-59-59";
        /// <summary>
        /// The start, end and custom leaderboard strings must match this pattern exactly under
        /// invariant culture, or ParseExact throws FormatException; the time part uses hyphens, not
        /// colons.
        /// </summary>
        [SerializeField, ReadOnly] private string format = "yyyy-MM-dd HH-mm-ss";

        /// <summary>
        /// Read only by LeaderboardValidationEndDateTimeUTC, and only while the flag below is set.
        /// </summary>
        [SerializeField, ConditionalField(new[] { nameof(useCustomLeaderboardEndDateTime) }), Tooltip("This is only used for time verification of the leaderboard entries when calling steam api")]
        protected string customLeaderboardEndDateTime = "";

        [Header("Leaderboard")]
        [SerializeField, ReadOnly] protected string leaderboardName = string.Empty;
        [SerializeField] private int scoreLimit = 100000;
        /// <summary>
        /// Written only by Validate, so it stays false until Validate succeeds, and every IsActive
        /// variant returns false while it is false.
        /// </summary>
        [SerializeField, ReadOnly] private bool isValid = false;

        [Header("CAUTION - USE ONLY IF EXPLICITLY NEEDED !!!")]
        [SerializeField] private bool useCustomLeaderboardEndDateTime = false;

        [Header("Visualisation")]
        [SerializeField] private Sprite screenshot;

        [Header("Other")]
        [SerializeField] public GameObject[] spawnObjects;

        /// <summary>
        /// The instant that the local Active and Remaining values measure against; it is
        /// default(DateTime) until a setter, IsActive or IsActiveLocal stores one.
        /// </summary>
        private DateTime currentDateTime;
        /// <summary>
        /// IsActiveUTC compares its argument directly and leaves this unchanged, so UTC counters
        /// need a prior SetCurrentDateTimeUTC call.
        /// </summary>
        private DateTimeOffset currentDateTimeUTC;

        #region Main

        public string Name => name;
        public string ID => id;
        public int Number { get => number; set => number = value; }
        public int ScoreLimit => scoreLimit;
        public Sprite Screenshot => screenshot;

        /// <summary>
        /// Each access reparses the string, so a malformed value throws on read, not when it is
        /// assigned.
        /// </summary>
        public DateTime StartDateTime => GetStartDateTime();
        public DateTimeOffset StartDateTimeUTC => GetStartDateTimeUTC();
        public DateTime CurrentDateTime { get => currentDateTime; set => currentDateTime = value; }
        public DateTime EndDateTime => GetEndDateTime();
        public DateTimeOffset EndDateTimeUTC => GetEndDateTimeUTC();

        public DateTimeOffset LeaderboardValidationEndDateTimeUTC
        {
            get
            {
                if(useCustomLeaderboardEndDateTime)
                {
                    try
                    {
                        // The parsed value is labelled UTC as-is, the same way GetEndDateTimeUTC
                        // reads the normal end time.
                        return new(DateTime.SpecifyKind(DateTime.ParseExact(customLeaderboardEndDateTime, format, CultureInfo.InvariantCulture), DateTimeKind.Utc));
                    }
                    catch (Exception)
                    {
                        return GetEndDateTimeUTC();
                    }
                }
                else
                {
                    return GetEndDateTimeUTC();
                }
            }
        } 
        /// <summary>
        /// Days truncates toward zero, and before the start the span is negative, so these counts
        /// go negative as well.
        /// </summary>
        public int ActiveDays => (GetCurrentDateTime() - GetStartDateTime()).Days;
        public int ActiveDaysUTC => (GetCurrentDateTimeUTC() - GetStartDateTimeUTC()).Days;
        /// <summary>
        /// Whole hours are built from whole days plus the hours component: a span of 1 day 5 h 30
        /// min gives 1*24+5 = 29, and ActiveMinutes then gives 29*60+30 = 1770.
        /// </summary>
        public int ActiveHours => ActiveDays * 24 + (GetCurrentDateTime() - GetStartDateTime()).Hours;
        public int ActiveHoursUTC => ActiveDaysUTC * 24 + (GetCurrentDateTimeUTC() - GetStartDateTimeUTC()).Hours;
        public int ActiveMinutes => ActiveHours * 60 + (GetCurrentDateTime() - GetStartDateTime()).Minutes;
        public int ActiveMinutesUTC => ActiveHoursUTC * 60 + (GetCurrentDateTimeUTC() - GetStartDateTimeUTC()).Minutes;
        public int ActiveSeconds => ActiveMinutes * 60 + (GetCurrentDateTime() - GetStartDateTime()).Seconds;
        public int ActiveSecondsUTC => ActiveMinutesUTC * 60 + (GetCurrentDateTimeUTC() - GetStartDateTimeUTC()).Seconds;
        public TimeSpan ActiveTimeSpan => GetCurrentDateTime() - GetStartDateTime();
        public TimeSpan ActiveTimeSpanUTC => GetCurrentDateTimeUTC() - GetStartDateTimeUTC();

        /// <summary>
        /// Past the end the span is negative, so every Remaining value drops below zero.
        /// </summary>
        public int RemainingDays => (GetEndDateTime() - GetCurrentDateTime()).Days;
        public int RemainingDaysUTC => (GetEndDateTimeUTC() - GetCurrentDateTimeUTC()).Days;
        public int RemainingHours => RemainingDays * 24 + (GetEndDateTime() - GetCurrentDateTime()).Hours;
        public int RemainingHoursUTC => RemainingDaysUTC * 24 + (GetEndDateTimeUTC() - GetCurrentDateTimeUTC()).Hours;
        public int RemainingMinutes => RemainingHours * 60 + (GetEndDateTime() - GetCurrentDateTime()).Minutes;
        public int RemainingMinutesUTC => RemainingHoursUTC * 60 + (GetEndDateTimeUTC() - GetCurrentDateTimeUTC()).Minutes;
        public int RemainingSeconds => RemainingMinutes * 60 + (GetEndDateTime() - GetCurrentDateTime()).Seconds;
        public int RemainingSecondsUTC => RemainingMinutesUTC * 60 + (GetEndDateTimeUTC() - GetCurrentDateTimeUTC()).Seconds;
        public TimeSpan RemainingTimeSpan => GetEndDateTime() - GetCurrentDateTime();
        public TimeSpan RemainingTimeSpanUTC => GetEndDateTimeUTC() - GetCurrentDateTimeUTC();

        // Remaining time: hrs:min:sec format without timezone concideration
        public string RemainingTime
        {
            get
            {
                var t = RemainingTimeSpan;
                // Days are not included: a span of 1 day 2 h 3 min 4 s shows as 02:03:04.
                return FormatTime(t.Hours, t.Minutes, t.Seconds);
            }
        }
        // Remaining time: hrs:min:sec format with timezone concideration
        public string RemainingTimeUTC
        {
            get
            {
                var t = RemainingTimeSpanUTC;
                return FormatTime(t.Hours, t.Minutes, t.Seconds);
            }
        }
        // Full remaining time: X hrs:min:sec format without timezone concideration
        public string FullRemainingTime
        {
            get
            {
                var t = RemainingTimeSpan;
                // Days fold into the hour field, so the same 1 day 2 h 3 min 4 s span shows as
                // 26:03:04.
                return FormatTime(t.Days * 24 + t.Hours, t.Minutes, t.Seconds);
            }
        }
        // Full remaining time: X hrs:min:sec format with timezone concideration
        public string FullRemainingTimeUTC
        {
            get
            {
                var t = RemainingTimeSpanUTC;
                return FormatTime(t.Days * 24 + t.Hours, t.Minutes, t.Seconds);
            }
        }

        /// <summary>
        /// Resets the inspector fields to the same defaults as their initialisers and assigns a new
        /// ID. The name, leaderboard name and isValid are left as they were, so UpdateName and
        /// Validate have to run again to refresh them.
        /// </summary>
        public virtual void SetInitialData(int number)
        {
            GenerateUniqueID();

            this.number = number;
            startDateTime = "2023-10-27 00-00-00";
            endDateTime = "2023-10-31 23-59-59";
            format = "yyyy-MM-dd HH-mm-ss";
           
            scoreLimit = 100000;

            screenshot = null;
        }
        public void GenerateUniqueID() => id = Guid.NewGuid().ToString();

        /// <summary>
        /// Parsing both dates first makes a malformed start or end string fail validation before
        /// the subclass checks run. Any exception from either step sets isValid to false instead of
        /// propagating.
        /// </summary>
        public void Validate()
        {
            try
            {
                GetStartDateTime();
                GetEndDateTime();

                InternalValidation();

                isValid = true;
            }
            catch
            {
                isValid = false;
            }
        }

        /// <summary>
        /// Reports failure by throwing; the base rule requires a screenshot, and overrides keep
        /// that rule only by calling base.
        /// </summary>
        protected virtual void InternalValidation()
        {
            if(screenshot == null)
            {
                throw new Exception();
            }
        }

        public abstract void LoadMap();

        public virtual void UpdateName()
        {
            // Uses the raw end string, so with Number 3 the base gives 'Periodic #3 - ' followed
            // by the end string in its hyphenated format.
            name = GetLeaderboardName() + " - " + endDateTime;

            leaderboardName = GetLeaderboardName();
        }

        public void SetCurrentDateTime(DateTime currentDateTime) => this.currentDateTime = currentDateTime;
        public void SetCurrentDateTimeUTC(DateTimeOffset currentDateTime) => this.currentDateTimeUTC = currentDateTime;

        // Local time is used
        public bool IsActive(DateTime currentDateTime)
        {
            if (isValid == false)
                return false;

            // Stored so that the local Active and Remaining values reflect the instant just
            // checked.
            SetCurrentDateTime(currentDateTime);

            var startDateTime = GetStartDateTime();
            var endDateTime = GetEndDateTime();

            return IsInRange(ref startDateTime, ref endDateTime, ref currentDateTime);
        }
        // UTC time is used
        public bool IsActiveUTC(DateTimeOffset currentDateTime)
        {
            if (isValid == false)
                return false;

            var startDateTime = GetStartDateTimeUTC();
            var endDateTime = GetEndDateTimeUTC();

            return IsInRangeUTC(ref startDateTime, ref endDateTime, ref currentDateTime);
        }

        // Local time is used
        public bool IsActiveLocal()
        {
            if (isValid == false)
                return false;

            // Reads the machine clock and compares it against the strings without any conversion,
            // so the result depends on the local time zone.
            SetCurrentDateTime(DateTime.Now);

            var startDateTime = GetStartDateTime();
            var endDateTime = GetEndDateTime();
            var currentDateTime = GetCurrentDateTime();

            return IsInRange(ref startDateTime, ref endDateTime, ref currentDateTime);

        }
        public abstract GameData GetGameData();

        public virtual string GetLeaderboardName()
        {
            return $"Periodic #" + Number;
        }

        #endregion

        #region Utilites

        /// <summary>
        /// The kind is Unspecified, so local values are compared as wall-clock times with no offset
        /// applied.
        /// </summary>
        private DateTime GetStartDateTime() => DateTime.ParseExact(startDateTime, format, CultureInfo.InvariantCulture);
        /// <summary>
        /// SpecifyKind relabels the parsed value as UTC without shifting it, so the string is taken
        /// as UTC wall-clock time with a zero offset.
        /// </summary>
        private DateTimeOffset GetStartDateTimeUTC() => new(DateTime.SpecifyKind(DateTime.ParseExact(startDateTime, format, CultureInfo.InvariantCulture), DateTimeKind.Utc));

        private DateTime GetEndDateTime() => DateTime.ParseExact(endDateTime, format, CultureInfo.InvariantCulture);
        private DateTimeOffset GetEndDateTimeUTC() => new(DateTime.SpecifyKind(DateTime.ParseExact(endDateTime, format, CultureInfo.InvariantCulture), DateTimeKind.Utc));

        private DateTime GetCurrentDateTime() => currentDateTime;
        private DateTimeOffset GetCurrentDateTimeUTC() => currentDateTimeUTC;


        // Requires internet connection
        public async Task<bool> IsInRangeOnline() => await Connectivity.IsWithinTimeRange(StartDateTime, EndDateTime);
        // Requires internet connection
        public async Task<bool> IsInRangeOnlineUTC()
        {
            // A DateTimeOffset built from an Unspecified DateTime takes the machine's local
            // offset, so this line shows the strings read as local time and the next line shows
            // them read as UTC.
            Debug.Log($"Start Time UTC: {new DateTimeOffset(StartDateTime)} End Time UTC: {new DateTimeOffset(EndDateTime)}");
            Debug.Log($"Start Time UTC: {StartDateTimeUTC} End Time UTC: {EndDateTimeUTC}");
            // Only the UTC-labelled values are passed to the connectivity check.
            return await Connectivity.IsWithinTimeRangeUTC(StartDateTimeUTC, EndDateTimeUTC);
        }

        protected bool IsInRange(ref DateTime startDateTime, ref DateTime endDateTime, ref DateTime currentDateTime)
        {
            // The comparison is delegated to the InRangeInclusive extension, and the ref arguments
            // are only read.
            return currentDateTime.InRangeInclusive(startDateTime, endDateTime);
        }
        protected bool IsInRangeUTC(ref DateTimeOffset startDateTime, ref DateTimeOffset endDateTime, ref DateTimeOffset currentDateTime)
        {
            return currentDateTime.InRangeInclusive(startDateTime, endDateTime);
        }

        protected string FormatTime(int hours, int minutes, int seconds)
        {
            // Values under 10 get one leading zero and larger values print as they are, so (5, 7,
            // 30) gives '05:07:30' and 125 hours gives '125'.
            string hrs = hours < 10 ? "0" + hours.ToString() : hours.ToString();
            string min = minutes < 10 ? "0" + minutes.ToString() : minutes.ToString();
            string sec = seconds < 10 ? "0" + seconds.ToString() : seconds.ToString();

            return hrs + ":" + min + ":" + sec;
        }

        /// <summary>
        /// The base ranking ignores the score, while PuzzleChallenge overrides it with thresholds
        /// from its challenge data.
        /// </summary>
        public virtual MapRanking GetMapRanking(int score) => MapRanking.Bronze;
        #endregion

        public GameObject[] SpawnObjects => spawnObjects;
    }
}
