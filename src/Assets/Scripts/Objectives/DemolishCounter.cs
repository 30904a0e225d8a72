/*
 * Counts uses of extra cards that remove or upgrade things, filtered by the configured
 * DemolishType. Progress moves only through CheckAndUpdateProgress, which handles UsedExtra player
 * actions. It casts the action's enumIndex to ExtraCardType and adds amount when the card falls in
 * the selected category. GetCurrentValue just returns LastValue, which UpdateProgress keeps in
 * step with Progress. Creation requires a running game.
 */
using System;
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class DemolishCounter : ObjectivePlayerActionCounter, IGroupDescription
    {
        public string GetGroup => "Destroy/";
        /// <summary>
        /// Buildings covers UpgradeBuilding and RemoveBuilding; Features covers RemoveFeature;
        /// Blocker covers RemoveBlocker; the combined values are unions of these, and All accepts
        /// all four card types.
        /// </summary>
        private enum DemolishType
        {
            Buildings,
            Features,
            Blocker,
            BuildingsAndFeatures,
            FeaturesAndBlocker,
            All
        }
        [SerializeField] private TerraCounterParamter optionalTerraCounterParameter;
        [SerializeField] DemolishType demolishType;
        

        public override bool CanCreate()
        {
            if (Game.currentGame == null) return false;
            if (this.optionalTerraCounterParameter != null) return this.optionalTerraCounterParameter.CanCreate();
            return base.CanCreate();
        }
        

        public override ObjectiveCounter Initialize()
        {
            base.Initialize();
            // Seeds LastValue from the Progress left by base initialization, so GetCurrentValue
            // starts at that value.
            LastValue = Progress;
            return this;
        }
        
        protected override int GetCurrentValue()
        {
            return LastValue;
        }

        protected override void CheckAndUpdateProgress(PlayerAction playerAction, int amount)
        {
            if (playerAction == null) return;
            // Every other action type is ignored, whatever its amount.
            if (playerAction.actionType == PlayerAction.PlayerActionType.UsedExtra)
            {
                ExtraCardType cardType = GetExtraCardType(playerAction.enumIndex);
                switch (this.demolishType)
                {
                    case DemolishType.Buildings:
                        if (cardType == ExtraCardType.UpgradeBuilding || cardType == ExtraCardType.RemoveBuilding)
                        {
                            UpdateProgress(amount);
                        }
                        break;
                    case DemolishType.Features:
                        if (cardType == ExtraCardType.RemoveFeature)
                        {
                            UpdateProgress(amount);
                        }
                        break;
                    case DemolishType.Blocker:
                        if (cardType == ExtraCardType.RemoveBlocker)
                        {
                            UpdateProgress(amount);
                        }
                        break;
                    case DemolishType.BuildingsAndFeatures:
                        if (cardType == ExtraCardType.UpgradeBuilding || cardType == ExtraCardType.RemoveBuilding || cardType == ExtraCardType.RemoveFeature)
                        {
                            UpdateProgress(amount);
                        }
                        break;
                    case DemolishType.FeaturesAndBlocker:
                        if (cardType == ExtraCardType.RemoveBlocker || cardType == ExtraCardType.RemoveFeature)
                        {
                            UpdateProgress(amount);
                        }
                        break;
                    case DemolishType.All:
                        if (cardType == ExtraCardType.RemoveBlocker || cardType == ExtraCardType.RemoveFeature || cardType == ExtraCardType.UpgradeBuilding || cardType == ExtraCardType.RemoveBuilding)
                        {
                            UpdateProgress(amount);
                        }
                        break;
                }
            }
        }

        private ExtraCardType GetExtraCardType(int enumIndex)
        {
            // Plain cast: enumIndex must be the underlying int of an ExtraCardType member for the
            // switch cases to match.
            return (ExtraCardType)enumIndex;
        }
        private void UpdateProgress(int amount)
        {
            // LastValue is first resynced to Progress, so the amount always builds on the current
            // Progress. Example: Progress 4, LastValue 3 and amount 2 make both 6.
            if (this.LastValue != this.Progress)
            {
                this.LastValue = this.Progress;
            }
            this.LastValue += amount;
            this.Progress += amount;
        }
    }
}
