/*
 * Tracks an objective's progress toward requiredAmount by polling GetCurrentValue, which
 * subclasses override, and adding each change since LastValue to Progress. Initialize must run
 * first: it records the starting value and, when cheating should fail the objective, fetches the
 * BaseObjective the Progress setter writes to. Each Progress change passes the cheat and
 * test-build gates, is capped at requiredAmount and raises onProgressChanged. CanCreate filters
 * the counter out by game mode.
 */
using System;
using System.Collections.Generic;
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.Loca;
using MyBox;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.Objectives
{
    public abstract class ObjectiveCounter : MonoBehaviour, ICanCreateGameEvent, IDynamicLocaTags
    {
        [SerializeField] protected int requiredAmount = 1;
        [FormerlySerializedAs("stopPregressingIfCheating"), SerializeField] protected bool stopProgressingIfCheating = false;
        [SerializeField] protected bool stopProgressingIfTestBuild = false;
        [SerializeField] protected bool dontUseInSandbox = true;
        [SerializeField] protected bool dontUseInMultiplayer = true;
        [SerializeField, ConditionalField("stopProgressingIfCheating")] protected bool alsoFailObjectiveIfCheating = true;
        
        protected BaseObjective baseObjective;

        /// <summary>
        /// Raised only after a change passes the gates and is capped; setting the same value raises
        /// nothing.
        /// </summary>
        public Action onProgressChanged;
        
        private int progress = 0;
        
        public int RequiredAmount
        {
            get => requiredAmount;
            set => requiredAmount = value;
        }

        public int Progress
        {
            get => progress;
            set
            {
                if (value == progress)
                {
                    return;
                }
                // A rejected change is dropped, not deferred, and with alsoFailObjectiveIfCheating
                // the objective is also marked Failed.
                if (stopProgressingIfCheating)
                {
                    if (GameManager.PlayerIsCheating())
                    {
                        if (alsoFailObjectiveIfCheating)
                        {
                            baseObjective.GameEventState = GameEventState.Failed;
                        }    
                        return;
                    }
                }
                if (stopProgressingIfTestBuild && GameManager.IsTestBuild())
                {
                    return;
                }

                progress = value;
                // Only the upper end is capped: with requiredAmount 5, setting 7 stores 5, while
                // negative values pass unchanged.
                progress = Mathf.Min(progress, requiredAmount);
                onProgressChanged?.Invoke();
            }
        }

        protected int LastValue { get; set; }
        public string GetProgressDisplayString => Progress + "/" + requiredAmount;
        /// <summary>
        /// With a MetaObjective component, shows the saved meta progress for this event's ID
        /// instead of this session's Progress.
        /// </summary>
        public string GetMetaDisplayString => GetComponent<MetaObjective>() ? MetaProgression.GetObjectiveData(GetComponent<GameEvent>().ID, true).progress + "/" + requiredAmount : GetProgressDisplayString;

        public bool OnlyAdditive { get; set; }

        public virtual ObjectiveCounter Initialize()
        {
            if (stopProgressingIfCheating)
            {
                if (alsoFailObjectiveIfCheating)
                {
                    if (baseObjective == null)
                    {
                        baseObjective = GetComponent<BaseObjective>();
                    }
                }
            }
            // Sets the baseline so that only later changes in the tracked value count as progress.
            LastValue = GetCurrentValue();
            return this;
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual int GetCurrentValue()
        {
            return 0;
        }

        public virtual bool ReachedCounter()
        {
            int currentValue = GetCurrentValue();
            // A negative reading is treated as unavailable: nothing is counted and LastValue is
            // left alone.
            if (currentValue < 0)
            {
                return false;
            }
            // Example: LastValue 3, current 5 adds 2. With OnlyAdditive, a drop from 5 to 2 adds
            // nothing but still moves the baseline, so a later rise to 4 adds 2.
            if (!OnlyAdditive)
            {
                if (currentValue != LastValue)
                {
                    Progress += currentValue - LastValue;
                }
            }
            else if (currentValue > LastValue)
            {
                Progress += currentValue - LastValue;
            }
            // The baseline advances even when the setter rejected the change, so deltas blocked by
            // cheating are lost.
            LastValue = currentValue;
            bool reachedCounter = Progress >= requiredAmount;
            if (reachedCounter)
            {
                OnReachedCounter();
            }
            return reachedCounter;
        }

        public virtual void OnReachedCounter()
        {
            
        }

        public virtual bool CanCreate()
        {
            GameData gameData = GameData.loadedData;
            if (gameData != null)
            {
                // Sandbox is checked before multiplayer, so a sandbox game uses only
                // dontUseInSandbox; with no loaded data the counter is always allowed.
                if (gameData.GetCurrentGameMode() == GameMode.Sandbox)
                {
                    return !dontUseInSandbox;
                }
                if (gameData.IsCurrentGameModeMultiplayer())
                {
                    return !dontUseInMultiplayer;
                }
            }
            return true;
        }

        public virtual bool ReachedValidation()
        {
            return false;
        }

        public virtual List<LocaTag> GetLocaTags()
        {
            List<LocaTag> locaTags = new List<LocaTag>();
            // Exposes requiredAmount as the single styled tag for the objective's localized text.
            locaTags.Add(LocaTags.CreateLocaTagStyle(requiredAmount.ToString(), Configs.LocaTagType.Objective));
            return locaTags;
        }
    }
}
