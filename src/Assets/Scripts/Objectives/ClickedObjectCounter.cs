/*
 * Counts clicks on objects recorded in the local player's game stats, either for one named object
 * or summed over all of them, optionally limited to a UTC date window. Initialize parses the
 * window and hides the displayed objective when it falls outside. GetCurrentValue returns 0
 * outside the window, and once the end has passed the objective is marked Failed. currentDateTime
 * is set by a field initializer when the instance is constructed, so every window check compares
 * that fixed moment, not the current clock.
 */
using System;
using MyBox;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class ClickedObjectCounter : ObjectiveCounter
    {
        [SerializeField] ObjectCounterParameter objectCounterParameter;
        
        [SerializeField] TerraCounterParamter optionalTerraCounterParameter;
        
        [SerializeField] bool timeboxed;

        /// <summary>
        /// Initialize parses startDate and endDate even when timeboxed is false, so both must
        /// always match format.
        /// </summary>
        [SerializeField, Tooltip("UTC"), ConditionalField(nameof(timeboxed))]
        private string startDate = "2023-10-27 00-00-00";
        [SerializeField, Tooltip("UTC"), ConditionalField(nameof(timeboxed))]
        private string endDate = "2023-10-31 23-59-59";
        [SerializeField, ConditionalField(nameof(timeboxed))] private string format = "yyyy-MM-dd HH-mm-ss";
        
        private DateTime startDateTime;
        private DateTime endDateTime;
        DateTime currentDateTime = DateTime.Now;

        public override bool CanCreate()
        {
            if (Game.currentGame == null) return false;
            if (this.optionalTerraCounterParameter != null) return this.optionalTerraCounterParameter.CanCreate();
            return base.CanCreate();
        }
        
        public override ObjectiveCounter Initialize()
        {
            this.startDateTime = DateTime.ParseExact(this.startDate, this.format, System.Globalization.CultureInfo.InvariantCulture);
            // SpecifyKind marks the parsed value as UTC without shifting it, so it compares
            // directly with currentDateTime.ToUniversalTime().
            this.startDateTime = DateTime.SpecifyKind(this.startDateTime, DateTimeKind.Utc);
            this.endDateTime = DateTime.ParseExact(this.endDate, this.format, System.Globalization.CultureInfo.InvariantCulture);
            this.endDateTime = DateTime.SpecifyKind(this.endDateTime, DateTimeKind.Utc);
            InitializeHiddenState();
            return base.Initialize();
        }

        private void InitializeHiddenState()
        {
            DisplayedObjective displayedObjective = GetComponent<DisplayedObjective>();
            if (displayedObjective != null)
            {
                // Without timeboxing WithinDateRange is always true, so the objective is never
                // hidden here.
                displayedObjective.IsHidden = !WithinDateRange();
            }
        }

        private void CheckFailSate()
        {
            // Only lateness fails the objective; a moment before the start just hides it and
            // yields 0.
            if (currentDateTime.ToUniversalTime().CompareTo(endDateTime) > 0)
            {
                if (baseObjective == null) this.baseObjective = GetComponent<BaseObjective>();
                this.baseObjective.GameEventState = GameEvents.GameEventState.Failed;
            }
        }

        /// <summary>
        /// Both bounds are inclusive. Example: currentDateTime in UTC equal to endDateTime gives
        /// CompareTo 0, so it is still inside. Outside the window this also calls CheckFailSate.
        /// </summary>
        public bool WithinDateRange()
        {
            if (timeboxed)
            {
                if (currentDateTime.ToUniversalTime().CompareTo(startDateTime) >= 0)
                {
                    if (currentDateTime.ToUniversalTime().CompareTo(endDateTime) <= 0)
                    {
                        return true;
                    }
                }
                CheckFailSate();
                return false;
            }
            return true;
        }
        protected override int GetCurrentValue()
        {
            if (Game.currentGame == null) return 0;
            if (WithinDateRange() == false) return 0;
            
            if (objectCounterParameter.GetOption == Option.Any)
            {
                return GetAllClickedObjects();
            }
            else
            {
                return GetSpecificClickedObjects();
            }
        }

        private int GetSpecificClickedObjects()
        {
            GameStats gameStats = Game.currentGame.localPlayer.GetGameStats();
            if (gameStats.clickedObjects == null) return 0;
            if (gameStats.clickedObjects.Count <= 0) return 0;
            for (int i = 0; i < gameStats.clickedObjects.Count; i++)
            {
                // string.Equals is ordinal and case-sensitive; the first entry with that name wins
                // and any later duplicates are ignored.
                if (gameStats.clickedObjects[i].objectName.Equals(objectCounterParameter.ObjectName))
                {
                    return gameStats.clickedObjects[i].count;
                }
            }
            return 0;
        }
        private int GetAllClickedObjects()
        {
            GameStats gameStats = Game.currentGame.localPlayer.GetGameStats();
            if (gameStats.clickedObjects == null) return 0;
            if (gameStats.clickedObjects.Count <= 0) return 0;
            int clickCount = 0;
            for (int i = 0; i < gameStats.clickedObjects.Count; i++)
            {
                clickCount += gameStats.clickedObjects[i].count;
            }
            return clickCount;
        }
    }
}
