/*
 * Pairs a seasonal event type with its list of serialized date entries.
 */
using System;
using MyBox;
using TerraScape.Configs;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TerraScape.SeasonalEvents
{
    [System.Serializable]
    public struct SeasonalEventData
    {
        [SerializeField]
        [FormerlySerializedAs("specialEventType")]
        public TerraScape.Configs.SeasonalEventType seasonalEventType;

        /// <summary>
        /// Data saved under the old name specialEventDates still loads here, and the Inspector
        /// titles each entry by its start and end times.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("specialEventDates")]
        [ArrayElementTitle(new string[] { "startDateTime", "endDateTime" })]
        public SeasonalEventDate[] seasonalEventDates;
    }
} // namespace TerraScape.SeasonalEvents
