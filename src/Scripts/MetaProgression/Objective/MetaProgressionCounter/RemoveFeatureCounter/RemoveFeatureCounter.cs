/*
 * Counts map features removed by the local player's actions. Each valid action adds the action
 * amount times the number of affected cells whose previous feature matches the configured one.
 * Progress and LastValue are raised together, and GetCurrentValue returns LastValue, so the value
 * comes only from player actions. Optionally, completing the objective sets its game event state
 * to FailAndLose.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class RemoveFeatureCounter : ObjectivePlayerActionCounter, IGroupDescription
    {
        [SerializeField]
        private FeatureCounterParameter featureCounterParameter;

        [SerializeField]
        private bool failObjectiveOnCompletion;

        public string GetGroup => "Destroy/";
       

        public override bool CanCreate()
        {
            if (Game.currentGame == null)
            {
                return false;
            }

            return base.CanCreate();
        }

        public override ObjectiveCounter Initialize()
        {
            base.Initialize();

            // LastValue starts from the Progress the base left, so later action updates continue
            // from that value.
            LastValue = Progress;

            baseObjective = GetComponent<BaseObjective>();

            if (failObjectiveOnCompletion)
            {
                // The subscription happens only when the flag is set, and uses the BaseObjective
                // found on the same GameObject.
                baseObjective.onComplete += OnComplete;
            }

            return this;
        }

        private void OnComplete()
        {
            baseObjective.GameEventState = GameEvents.GameEventState.FailAndLose;
        }

        protected override void CheckAndUpdateProgress(PlayerAction playerAction, int amount)
        {
            bool valid = false;
            if (playerAction == null)
            {
                return;
            }
            
            // Built and built-and-merged actions count. Used-extra actions count unless the extra
            // card is one of the two nukes, and every other action type is rejected.
            if (playerAction.actionType == PlayerAction.PlayerActionType.Built || 
            playerAction.actionType == PlayerAction.PlayerActionType.BuiltAndMerged)
            {
                valid = true;
            }
            
            if (playerAction.actionType == PlayerAction.PlayerActionType.UsedExtra) 
            {
                ExtraCardType extraCardType = GetExtraCardType(playerAction.enumIndex);

                if (extraCardType == ExtraCardType.TerkNuke || extraCardType == ExtraCardType.GhostNuke)
                {
                    valid = false;
                }
                else
                {
                    valid = true;
                }
            }      

            if (!valid)
            {
                return;
            }

            // A configured feature of None matches any feature, so every cell that had some
            // feature counts; otherwise only cells with exactly that feature count.
            HexCellFeature prevType = featureCounterParameter.GetHexCellFeature;
            int count = 0;
            for (int i = 0; i < playerAction.prevCellDatas.Count; i++)
            {
                if (prevType == HexCellFeature.None)
                {
                    if(playerAction.prevCellDatas[i].currentFeatureType != HexCellFeature.None)
                    {
                        count++;
                    }
                    
                    continue;
                }
                
                if (playerAction.prevCellDatas[i].currentFeatureType == prevType)
				{
					count++;
				}
            }

            // The amount scales with the number of cells, e.g. amount 1 over three matching cells
            // adds 3.
            if (count > 0)
            {
                UpdateProgress(amount * count);
            }
        }

        private ExtraCardType GetExtraCardType(int enumIndex)
        {
            return (ExtraCardType)enumIndex;
        }

        private void UpdateProgress(int amount)
        {
            LastValue += amount;
            Progress += amount;
        }

        protected override int GetCurrentValue()
        {
            return LastValue;
        }

        public override List<LocaTag> GetLocaTags()
        {
            var locaTags = base.GetLocaTags();

            // None adds no tag because it matches any feature.
            if(featureCounterParameter.GetHexCellFeature != HexCellFeature.None)
            {
                locaTags.Add(LocaTags.CreateLocaTagStyle(featureCounterParameter.GetHexCellFeature.ToLocaId(), LocaTagType.BuildingSprite));
            }

            return locaTags;
        }
    }
}
