/*
 * Completes an objective when the current time lies within a UTC window given by two strings.
 * Initialize parses both bounds with the configured format, hides the displayed objective outside
 * the window and excludes the objective once the window has passed. ReachedCounter then succeeds
 * only inside the window and, when completeInGame is set, only during a game.
 */
using System;
using UnityEngine;
using System.Globalization;
using TerraScape.GameEvents;
using TerraScape.Gameplay;

namespace TerraScape.Objectives
{
    public class WithinDateTimeRangeCounter : ObjectiveCounter
    {
        [SerializeField, Tooltip("UTC")] string startDate = "2023-10-27 00-00-00";
        [SerializeField, Tooltip("UTC")] string endDate = "2023-10-31 23-59-59";
        [SerializeField] string format = "yyyy-MM-dd HH-mm-ss";
        [SerializeField] public bool includeTime = true;
        [SerializeField] TerraCounterParamter optionalTerraCounterParameter;
        [SerializeField] ChallengeMapCounterParameter optionalChallengeMapParameter;
        [SerializeField] bool completeInGame = true;

        /// <summary>
        /// Captured once when the component is created and never refreshed, so every range check
        /// compares against that moment, converted from local time to UTC.
        /// </summary>
        DateTime currentDateTime = DateTime.Now;
        DateTime startDateTime;
        DateTime endDateTime;

        public override bool CanCreate()
        {
            if(Game.currentGame == null)
            {
                return false;
            }
            // The terra parameter takes precedence over the challenge map parameter; with neither
            // active, the base rule decides.
            if(optionalTerraCounterParameter != null && optionalTerraCounterParameter.Active)
            {
                return optionalTerraCounterParameter.CanCreate();
            }
            else if(optionalChallengeMapParameter != null && optionalChallengeMapParameter.Active)
            {
                return optionalChallengeMapParameter.CanCreate();
            }
            return base.CanCreate();
        }

        public override ObjectiveCounter Initialize()
        {
            // ParseExact throws if a string does not match format; SpecifyKind then marks the
            // parsed values as UTC without shifting them.
            startDateTime = DateTime.ParseExact(startDate, format, CultureInfo.InvariantCulture);
            startDateTime = DateTime.SpecifyKind(startDateTime, DateTimeKind.Utc);
            endDateTime = DateTime.ParseExact(endDate, format, CultureInfo.InvariantCulture);
            endDateTime = DateTime.SpecifyKind(endDateTime, DateTimeKind.Utc);
            InitializeHiddenState();
            return base.Initialize();
        }

        private void InitializeHiddenState()
        {
            var displayedObjective = GetComponent<DisplayedObjective>();
            if(displayedObjective != null)
            {
                displayedObjective.IsHidden = !WithinDateRange();
                if(currentDateTime.ToUniversalTime().CompareTo(endDateTime) > 0)
                {
                    if(baseObjective == null)
                    {
                        baseObjective = GetComponent<BaseObjective>();
                    }

                    // Past the end, the objective is set to Exclude; before the start it is only
                    // hidden.
                    baseObjective.GameEventState = GameEventState.Exclude;
                }
            }
        }

        public override bool ReachedCounter()
        {
            if(completeInGame && Game.currentGame == null)
            {
                return false;
            }
            if (WithinDateRange())
            {
                this.Progress = 1;
                return true;
            }
            return false;
        }

        public bool WithinDateRange()
        {
            // Both bounds are inclusive.
            if(currentDateTime.ToUniversalTime().CompareTo(startDateTime) >= 0 && currentDateTime.ToUniversalTime().CompareTo(endDateTime) <= 0)
            {
                return true;
            }
            return false;
        }
    }
}
