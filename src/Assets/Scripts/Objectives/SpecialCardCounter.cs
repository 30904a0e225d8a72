/*
 * Counts uses of one special card type by reacting to player actions, and is created only during a
 * game. CheckAndUpdateProgress filters the actions, and each accepted one adds the same amount to
 * both LastValue and Progress. GetCurrentValue reports LastValue, which Initialize first aligns
 * with the restored Progress.
 */
using System.Collections.Generic;
using UnityEngine;
using TerraScape.Configs;
using TerraScape.Utilities;
using TerraScape.Gameplay;
using TerraScape.Loca;
using MyBox;

namespace TerraScape.Objectives
{
    public class SpecialCardCounter : ObjectivePlayerActionCounter, IGroupDescription
    {
        [SerializeField] ExtraCardType extraCardType = ExtraCardType.ModifyFeature;
        /// <summary>
        /// MyBox shows this field in the inspector only for PlantTree and ModifyFeature, the same
        /// types that IsFeatureCard treats as feature cards.
        /// </summary>
        [SerializeField, ConditionalField(nameof(extraCardType), false, ExtraCardType.PlantTree, ExtraCardType.ModifyFeature)] private HexCellFeature feature;

        public string GetGroup => "Special Card/";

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
            LastValue = Progress;
            return this;
        }

        protected override void CheckAndUpdateProgress(PlayerAction playerAction, int amount)
        {
            bool valid = false;

            if (playerAction == null)
            {
                return;
            }
            // Only actions that used a special card, merged or not, count; enumIndex is then cast
            // straight to ExtraCardType for the comparison.
            if (playerAction.actionType != PlayerAction.PlayerActionType.UsedExtra && playerAction.actionType != PlayerAction.PlayerActionType.UsedExtraAndMerged)
            {
                return;
            }
            if (GetExtraCardType(playerAction.enumIndex) == extraCardType)
            {
                valid = true;
            }
            if (!valid) return;

            // For feature cards the feature is read from the first entry of prevCellDatas. With
            // feature set to None every use counts, whatever that entry held, because the second
            // check also matches None. With a specific feature, only uses whose entry carries that
            // same feature count.
            if (IsFeatureCard())
            {
                if (playerAction.prevCellDatas == null || playerAction.prevCellDatas[0] == null)
                {
                    return;
                }
                var currFeature = playerAction.prevCellDatas[0].currentFeatureType;
                if (feature == HexCellFeature.None && currFeature != HexCellFeature.None)
                {
                    UpdateProgress(amount);
                    return;
                }
                

                if (currFeature == feature)
                {
                    UpdateProgress(amount);
                }
            }
            else
            {
                UpdateProgress(amount);
            }
        }

        private bool IsFeatureCard()
        {
            return extraCardType == ExtraCardType.ModifyFeature || extraCardType == ExtraCardType.PlantTree;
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
            var baseLoca = base.GetLocaTags();
            string extraCardLoca = Configurations._configs.extraCards.GetExtraByType(extraCardType).CardLoca;
            baseLoca.Add(LocaTags.CreateLocaTagStyle(extraCardLoca, LocaTagType.SpecialCardStyle));
            // The feature tag is added whenever feature is not None, whatever the card type.
            if (feature != HexCellFeature.None)
            {
                baseLoca.Add(LocaTags.CreateLocaTagStyle(feature.ToLocaId(), LocaTagType.HexFeatureStyle));
            }
            return baseLoca;
        }
    }
}
