/*
 * Works out which seasonal event is active by testing the current UTC time against configured date
 * windows, and exposes the result through a static instance. The event type is computed in Awake
 * and again in Start, and Start also initializes the shader manager. Other code reads
 * CurrentSeasonalEventType, which reads as None whenever the player's seasonal-events setting is
 * off, while the computed type is kept. Moving-object setup and reset are passed straight to the
 * companion moving-object manager.
 */
using System;
using System.Globalization;
using TerraScape.Configs;
using TerraScape.Map;
using TerraScape.Settings;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.SeasonalEvents
{
    public class SeasonalEventManager : MonoBehaviour
    {
        [SerializeField] SeasonalEventMovingObjectManager eventMovingObjectManager;
        [SerializeField] SeasonalEventShaderManager specialEventShaderManager;

        [Header("DO NOT CREATE ENTRYIES FOR 'DEFAULT'!!\nMake sure that the times of events do NOT overlap!")]
        [SerializeField, FormerlySerializedAs("specialEventDatas"), ArrayElementTitle("seasonalEventType")] SeasonalEventData[] seasonalEventDatas;

        /// <summary>
        /// Set by the first manager to awake; cleared in OnDestroy.
        /// </summary>
        public static SeasonalEventManager Instance;
        DateTime currentDateTimeUTC;
        SeasonalEventType currentSeasonalEventType = SeasonalEventType.None;
        /// <summary>
        /// Masks the stored value with the settings toggle at read time, so turning the setting
        /// back on restores the event without recomputing it.
        /// </summary>
        public SeasonalEventType CurrentSeasonalEventType => CurrentSettings.ReadSeasonalEventsToggledAsBoolean() ? currentSeasonalEventType : SeasonalEventType.None;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }

            // Computed in Awake so that components reading the type in their own Start, such as
            // SeasonalEventDependentContent, already see a value.
            currentDateTimeUTC = DateTime.Now.ToUniversalTime();
            currentSeasonalEventType = GetCurrentSeasonalEventType(currentDateTimeUTC);
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            currentDateTimeUTC = DateTime.Now.ToUniversalTime();
            currentSeasonalEventType = GetCurrentSeasonalEventType(currentDateTimeUTC);

            specialEventShaderManager.Intitalize();
        }

        /// <summary>
        /// Returns the first event type having any date window that contains the given time. On a
        /// hit it also writes the field as a side effect. On a miss it returns None without
        /// touching the field, and the callers then assign None themselves.
        /// </summary>
        SeasonalEventType GetCurrentSeasonalEventType(DateTime currentDateTime)
        {
            if (seasonalEventDatas != null)
            {
                for (int i = 0; i < seasonalEventDatas.Length; i++)
                {
                    if (seasonalEventDatas[i].seasonalEventDates != null)
                    {
                        for (int j = 0; j < seasonalEventDatas[i].seasonalEventDates.Length; j++)
                        {
                            if (seasonalEventDatas[i].seasonalEventDates[j].IsNow(currentDateTime))
                            {
                                return currentSeasonalEventType = seasonalEventDatas[i].seasonalEventType;
                            }
                        }
                    }
                }
            }

            return SeasonalEventType.None;
        }

        public void InitializeMovingObject()
        {
            eventMovingObjectManager.Initialize();
        }

        public void InitializeMovingObject(HexGrid hexGrid)
        {
            eventMovingObjectManager.Initialize(hexGrid);
        }

        public void ResetMovingObject()
        {
            eventMovingObjectManager.ResetMovingObject();
        }
    }

    /// <summary>
    /// One inspector-configured time window. Both ends are inclusive and are read as UTC.
    /// </summary>
    [Serializable]
    public struct SeasonalEventDate
    {
        [Header("Dates MUST be in format: yyyy-MM-dd HH-mm-ss UTC")]
        [SerializeField] string startDateTime;
        [SerializeField] string endDateTime;

        public bool IsNow(DateTime currentDateTimeUTC)
        {
            // The strings are parsed on every call. Text that does not match
            // Timestamp.dateTimeParseFormat makes ParseExact throw, and that exception propagates
            // out of GetCurrentSeasonalEventType.
            DateTime start = DateTime.ParseExact(startDateTime, Timestamp.dateTimeParseFormat, CultureInfo.InvariantCulture);
            // SpecifyKind only labels the value as UTC without shifting the clock time, so the
            // typed text is taken literally as UTC.
            start = DateTime.SpecifyKind(start, DateTimeKind.Utc);

            DateTime end = DateTime.ParseExact(endDateTime, Timestamp.dateTimeParseFormat, CultureInfo.InvariantCulture);
            end = DateTime.SpecifyKind(end, DateTimeKind.Utc);

            bool isLater = currentDateTimeUTC.ToUniversalTime().CompareTo(start) >= 0;
            // Despite its name, isLess is true when the time is after the end. A time exactly
            // equal to end compares as 0, so isLess is false and the window still counts as
            // active.
            bool isLess = currentDateTimeUTC.ToUniversalTime().CompareTo(end) > 0;

            return isLater && !isLess;
        }
    }
}
