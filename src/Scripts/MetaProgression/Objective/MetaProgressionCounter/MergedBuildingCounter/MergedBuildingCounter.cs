/*
 * Tracks merged buildings built by the local player, either for any type or for one configured
 * type. In MetaOld mode GetCurrentValue reads the totals straight from the player's game stats. In
 * NewlyPlaced and All modes it returns LastValue, which CheckAndUpdateProgress raises together
 * with Progress whenever a matching build-and-merge or extra-and-merge action arrives. All mode
 * also seeds LastValue and Progress from the game stats in Initialize, so merges made earlier in
 * the current game count, while NewlyPlaced leaves them as the base sets them. Creation needs a
 * running game, and an active terra parameter decides before an active challenge parameter.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class MergedBuildingCounter : ObjectivePlayerActionCounter, IGroupDescription
    {
        /// <summary>
        /// MetaOld recomputes the value from game stats on each read and receives no player
        /// actions; the other two values are driven by player actions, as ValidPlayerActions
        /// reports.
        /// </summary>
        public enum CountingType
        {
            MetaOld,

			/// <summary> Counter will increase with newly built buildings. </summary>
            NewlyPlaced,

			/// <summary> Counter only counts up, it will update with the total amount of built buildings by the local player. </summary>
            All,
        }

        [SerializeField]
        private MergedBuildingCounterParameter mergedBuildingParameter;

        [SerializeField]
        private TerraCounterParamter optionalTerraCounterParameter = null;

        [SerializeField]
        private ChallengeMapCounterParameter optionalChallengeMapParameter = null;

        [SerializeField]
        private CountingType countingType;

        public string GetGroup => "Building/";

        public override bool CanCreate()
        {
            if (Game.currentGame == null)
            {
                return false;
            }

            if(optionalTerraCounterParameter != null && optionalTerraCounterParameter.Active)
            {
                return optionalTerraCounterParameter.CanCreate();
            }

			if (optionalChallengeMapParameter != null && optionalChallengeMapParameter.Active)
            {
                return optionalChallengeMapParameter.CanCreate();
            }

            return base.CanCreate();
        }

        public override ObjectiveCounter Initialize()
        {
            // The outer check admits both action-driven modes, but only All seeds the value;
            // NewlyPlaced passes straight to the base.
            if (countingType == CountingType.NewlyPlaced || countingType == CountingType.All)
            {
                if (countingType == CountingType.All)
                {
                    var progress = GetGameStatsCount();
                    LastValue = progress; //rolling back changes when leaving the game / restarting the level
                    Progress = progress;
                }
            }

            return base.Initialize();
        }

        protected override int GetCurrentValue()
        {
            // Without a running game the last tracked value is kept rather than dropping to zero.
            if (Game.currentGame == null)
            {
                return LastValue;
            }

			if (countingType == CountingType.MetaOld)
            {
                return GetGameStatsCount();
            }
            else
            {
                return LastValue;
            }
        }

        private int GetGameStatsCount()
        {
            // Any sums every merged building type; otherwise only the configured type's count is
            // returned.
            if (mergedBuildingParameter.GetOption == Option.Any)
            {
                return GetAllMergedBuildingsCount();
            }
            else
            {
                return GetSpecificMergedBuildingCount();
            }
        }

        private int GetAllMergedBuildingsCount()
        {
            int allCount = 0;
            if (Game.currentGame != null && Game.currentGame.localPlayer != null)
            {
                GameStats gameStats = Game.currentGame.localPlayer.GetGameStats();

                // A null or empty list yields zero, e.g. before the first merge of the game.
                if (gameStats.builtMergedBuildings == null || gameStats.builtMergedBuildings.Count == 0)
                {
                    return 0;
                }

                for (int i = 0; i < gameStats.builtMergedBuildings.Count; i++)
                {
                    allCount += gameStats.builtMergedBuildings[i].count;
                }
            }

            return allCount;
        }

        private int GetSpecificMergedBuildingCount()
        {
            if (Game.currentGame != null && Game.currentGame.localPlayer != null)
            {
                GameStats gameStats = Game.currentGame.localPlayer.GetGameStats();

                // Returns the count of the first entry matching the configured type, or zero when
                // none matches or there is no game or local player.
                for (int i = 0; i < gameStats.builtMergedBuildings.Count; i++)
                {
                    if (gameStats.builtMergedBuildings[i].buildingType == mergedBuildingParameter.GetMergedBuildingType)
                    {
                        return gameStats.builtMergedBuildings[i].count;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Tells the base class whether player actions are fed to CheckAndUpdateProgress; MetaOld
        /// gets none.
        /// </summary>
        protected override bool ValidPlayerActions()
        {
            return countingType == CountingType.NewlyPlaced || countingType == CountingType.All;
        }

        protected override void CheckAndUpdateProgress(PlayerAction playerAction, int amount)
        {
            bool valid = false;
            if (playerAction == null)
            {
                return;
            }

            // Only built-and-merged and extra-and-merged actions count; every other action type is
            // ignored.
            if (playerAction.actionType != PlayerAction.PlayerActionType.BuiltAndMerged &&
                playerAction.actionType != PlayerAction.PlayerActionType.UsedExtraAndMerged)
            {
                return;
            }

			// With Any every merge counts; otherwise the merged type of the action's cell must
			// equal the configured type.
			if (mergedBuildingParameter.GetOption == Option.Any || playerAction.cell.MergedBuildingType == mergedBuildingParameter.GetMergedBuildingType)
            {
                valid = true;
            }

            if (!valid)
            {
                return;
            }

            UpdateProgress(amount);
        }
        
        /// <summary>
        /// LastValue and Progress are raised together so GetCurrentValue, which returns LastValue
        /// in action-driven modes, moves with Progress; e.g. LastValue 4 with amount 1 becomes 5.
        /// </summary>
        private void UpdateProgress(int amount)
        {
            LastValue += amount;
            Progress += amount;
        }

        public override List<LocaTag> GetLocaTags()
        {
            var locaTags = base.GetLocaTags();

            // Only a specific building adds a tag, carrying its localisation from the merged
            // building config.
            if (mergedBuildingParameter.GetOption == Option.Specific)
            {
                string buildingLoca = Configurations._configs.mergedBuildings.GetMergedBuildingByType(mergedBuildingParameter.GetMergedBuildingType).MergedBuildingLoca;
                locaTags.Add(LocaTags.CreateLocaTagStyle(buildingLoca, LocaTagType.MergedBuilding));
            }

            return locaTags;
        }
    }
}
