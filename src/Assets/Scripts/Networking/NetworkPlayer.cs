/*
 * Holds the local client's copies of per-player progression lists (guaranteed decks, newly
 * unlocked buildings, newly unlocked decks, current selectable building and extra cards). Each
 * mutator first changes the local list and then passes the whole list, not a delta, to a matching
 * Cmd method. Getters return the live field lists rather than copies, so anything that edits a
 * returned list changes this player's state without a Cmd call. The keep checks read the current
 * and next upgrade steps (from the map or from the challenge, depending on game mode) and compare
 * point thresholds against currentPoints.
 */
using Mirror;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Networking
{
    public partial class NetworkPlayer : NetworkBehaviour
    {
        /// <summary>
        /// Duplicates are ignored and, in that case, no Cmd is sent; the returned value is the
        /// field list itself.
        /// </summary>
        [Client]
        public List<DeckType> AddGuaranteedDeck(DeckType guaranteedDeck)
        {
            if (!guaranteedDecks.Contains(guaranteedDeck))
            {
                guaranteedDecks.Add(guaranteedDeck);
                CmdSetGuaranteedDecks(guaranteedDecks);
            }

            return guaranteedDecks;
        }

        /// <summary>
        /// The parameter shadows the field, so `this.` marks the stored list. Unlike the
        /// single-deck version, the Cmd is sent once after the loop even when every deck was
        /// already present.
        /// </summary>
        [Client]
        public List<DeckType> AddGuaranteedDecks(List<DeckType> guaranteedDecks)
        {
            foreach (var guaranteedDeck in guaranteedDecks)
            {
                if (!this.guaranteedDecks.Contains(guaranteedDeck))
                {
                    this.guaranteedDecks.Add(guaranteedDeck);
                }
            }

            CmdSetGuaranteedDecks(this.guaranteedDecks);

            return this.guaranteedDecks;
        }

        [Client]
        public void RemoveGuaranteedDeck(DeckType guaranteedDeck)
        {
            // List.Remove drops only the first match, which is enough because the add methods
            // never insert duplicates; the Cmd is sent even if the deck was not in the list.
            guaranteedDecks.Remove(guaranteedDeck);
            CmdSetGuaranteedDecks(guaranteedDecks);
        }

        [Client]
        public void RemoveGuaranteedDecks(List<DeckType> guaranteedDecks)
        {
            foreach (var guaranteedDeck in guaranteedDecks)
            {
                this.guaranteedDecks.Remove(guaranteedDeck);
            }
            CmdSetGuaranteedDecks(this.guaranteedDecks);
        }

        /// <summary>
        /// Clears the guaranteed decks and syncs the empty list.
        /// </summary>
        [Client]
        public void ResetGetGuaranteedDecks()
        {
            guaranteedDecks.Clear();
            CmdSetGuaranteedDecks(guaranteedDecks);
        }

        /// <summary>
        /// Builds a new list holding only the guaranteed decks whose IsUnlocked() is true, keeping
        /// their order; e.g. guaranteed [A, B, C] with only B locked gives [A, C]. The stored list
        /// is not changed.
        /// </summary>
        [Client]
        public List<DeckType> GetGuaranteedAndChosableDecks()
        {
            List<DeckType> returnValue = new List<DeckType>();
            for (int i = 0; i < guaranteedDecks.Count; i++)
            {
                if(guaranteedDecks[i].IsUnlocked())
                {
                    returnValue.Add(guaranteedDecks[i]);
                }
            }
            return returnValue;
        }

        [Client]
        public List<DeckType> GetGuaranteedDecks()
        {
            return guaranteedDecks;
        }

        /// <summary>
        /// Each building goes through AddNewlyUnlockedBuilding, so Cmds and the glossary event
        /// happen per building rather than once for the batch.
        /// </summary>
        [Client]
        public void AddNewlyUnlockedBuildings(List<BuildingType> newlyUnlockedBuildings)
        {
            for (int i = 0; i < newlyUnlockedBuildings.Count; i++)
            {
                AddNewlyUnlockedBuilding(newlyUnlockedBuildings[i]);
            }
        }

        /// <summary>
        /// The two Cmds are sent only when the building is new to the list.
        /// AddToAllUnlockedBuildings runs in every case, even for a duplicate. The glossary event
        /// fires only when the building was newly added here and AddToAllUnlockedBuildings returned
        /// false; a repeat call for the same building sends nothing and fires nothing.
        /// </summary>
        [Client]
        public void AddNewlyUnlockedBuilding(BuildingType newlyUnlockedBuilding)
        {
            bool changed = false;
            if (!newlyUnlockedBuildings.Contains(newlyUnlockedBuilding))
            {
                newlyUnlockedBuildings.Add(newlyUnlockedBuilding);
                changed = true;
                CmdSetNewlyUnlockedBuildings(newlyUnlockedBuildings);
                CmdAddUnlockedBuilding(playerData.playerId, newlyUnlockedBuilding);
            }
            var allOwnByType = AddToAllUnlockedBuildings(newlyUnlockedBuilding);
            if(changed && !allOwnByType)
                Game.currentGame.onBuildingUnlockedUpdateGlossary?.Invoke(newlyUnlockedBuilding);
        }

        [Client]
        public void RemoveNewlyUnlockedBuildings(List<BuildingType> buildings)
        {
            foreach (var building in buildings)
            {
                RemoveNewlyUnlockedBuilding(building);
            }
        }

        /// <summary>
        /// The Contains check means the Cmd is sent only when something was actually removed.
        /// </summary>
        [Client]
        public void RemoveNewlyUnlockedBuilding(BuildingType building)
        {
            if (newlyUnlockedBuildings.Contains(building))
            {
                newlyUnlockedBuildings.Remove(building);
                CmdSetNewlyUnlockedBuildings(newlyUnlockedBuildings);
            }
        }

        [Client]
        public List<BuildingType> GetNewlyUnlockedBuildings()
        {
            return newlyUnlockedBuildings;
        }

        /// <summary>
        /// Filters into a new list, keeping order, the newly unlocked buildings for which
        /// IsUnlocked(false) is true.
        /// </summary>
        [Client]
        public List<BuildingType> GetNewlyUnlockedAndChosableBuildings()
        {
            List<BuildingType> returnValue = new List<BuildingType>();
            for (int i = 0; i < newlyUnlockedBuildings.Count; i++)
            {
                if (newlyUnlockedBuildings[i].IsUnlocked(false))
                {
                    returnValue.Add(newlyUnlockedBuildings[i]);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Same pattern as AddGuaranteedDeck: no insert and no Cmd for a duplicate, returns the
        /// live list.
        /// </summary>
        [Client]
        public List<DeckType> AddNewlyUnlockedDeck(DeckType newlyUnlockedDeck)
        {
            if (!newlyUnlockedDecks.Contains(newlyUnlockedDeck))
            {
                newlyUnlockedDecks.Add(newlyUnlockedDeck);
                CmdSetNewlyUnlockedDecks(newlyUnlockedDecks);
            }

            return newlyUnlockedDecks;
        }

        [Client]
        public void RemoveNewlyUnlockedDeck(DeckType building)
        {
            if (newlyUnlockedDecks.Contains(building))
            {
                newlyUnlockedDecks.Remove(building);
                CmdSetNewlyUnlockedDecks(newlyUnlockedDecks);
            }
        }

        /// <summary>
        /// Unlike RemoveNewlyUnlockedDeck, this sends the Cmd even when none of the given decks
        /// were present.
        /// </summary>
        [Client]
        public void RemoveNewlyUnlockedDecks(List<DeckType> decks)
        {
            foreach (var deck in decks)
            {
                newlyUnlockedDecks.Remove(deck);
            }

            CmdSetNewlyUnlockedDecks(newlyUnlockedDecks);
        }

        [Client]
        public void ResetNewlyUnlockedDecks()
        {
            newlyUnlockedDecks.Clear();
            CmdSetNewlyUnlockedDecks(newlyUnlockedDecks);
        }

        [Client]
        public List<DeckType> GetNewlyUnlockedDecks()
        {
            return newlyUnlockedDecks;
        }

        /// <summary>
        /// Maps each newly unlocked building to its config's MainBuildingInDeck and removes
        /// duplicates in order of first appearance; e.g. buildings X and Y that share deck D plus Z
        /// in deck E give [D, E]. An empty building list gives an empty result.
        /// </summary>
        [Client]
        public List<DeckType> GetNewlyUnlockedBuildingDecks()
        {
            List<DeckType> newlyAddedDecks = new List<DeckType>();

            foreach (var newBuilding in newlyUnlockedBuildings)
            {
                var type = Configurations._configs.buildings.GetBuildingByType(newBuilding).MainBuildingInDeck;
                if (!newlyAddedDecks.Contains(type))
                {
                    newlyAddedDecks.Add(type);
                }
            }

            return newlyAddedDecks;
        }

        /// <summary>
        /// Uses the stored currentDeckThreshhold field, unlike CanChooseNewDeck, which computes the
        /// threshold for the next level.
        /// </summary>
        [Client]
        public bool HasReachedMinDeckPoints()
        {
            return currentPoints >= currentDeckThreshhold;
        }

        [Client]
        public void SetHasDeckChoice(bool hasDeckChoice)
        {
            this.hasDeckChoice = hasDeckChoice;
            CmdSetHasDeckChoice(this.hasDeckChoice);
        }

        [Client]
        public bool HasDeckChoice()
        {
            return hasDeckChoice;
        }

        /// <summary>
        /// True only when the next step has a higher playerLevel than the current one and
        /// currentPoints reach the threshold GameHelper gives for that level with the game-speed
        /// points multiplier. In challenge modes both steps come from the same call, so the levels
        /// are equal and this returns false.
        /// </summary>
        [Client]
        public bool CanChooseNewDeck()
        {
            KeepUpgradeStep current = GetCurrentKeepUpgradeStep();
            KeepUpgradeStep? next = GetNextKeepUpgradeStep();

            if (next != null)
            {
                if (next.Value.playerLevel > current.playerLevel)
                {
                    if(currentPoints >= GameHelper.GetDeckThreshholdForLevel(next.Value.playerLevel, GameData.loadedData.gameSpeedPointsMultiplier))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A keep counts as present when at least one Keep-type building owned by this player's id
        /// is in the own built buildings.
        /// </summary>
        [Client]
        public bool HasKeep()
        {
            if(GetOwnBuiltBuildings().GetAllOwnByType(playerData.playerId, BuildingType.Keep).Count <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires a keep and a next step with a higher playerLevel. Because &amp;&amp; binds
        /// tighter than ||, the last test reads (keep level 0 and current step level 0) or
        /// threshold &lt;= points; so a level-0 keep at a level-0 step can upgrade with 0 points,
        /// while otherwise e.g. a threshold of 50 needs currentPoints of at least 50.
        /// </summary>
        [Client]
        public bool CanUpgradeKeep()
        {
            if (HasKeep())
            {
                KeepUpgradeStep currentKeepUpgradeStep = GetCurrentKeepUpgradeStep();
                KeepUpgradeStep? nextKeepUpgradeStep = GetNextKeepUpgradeStep();

                if (nextKeepUpgradeStep != null)
                {
                    if (currentKeepUpgradeStep.playerLevel < nextKeepUpgradeStep.Value.playerLevel)
                    {
                        if(GetCurrentKeepLevel() == 0 && currentKeepUpgradeStep.playerLevel == 0 || GameHelper.GetDeckThreshholdForLevel(nextKeepUpgradeStep.Value.playerLevel, GameData.loadedData.gameSpeedPointsMultiplier) <= currentPoints)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// In Free, MultiplayerVS, MultiplayerCoop and Sandbox the step is looked up on the current
        /// map by keep level; every other mode uses the single challenge step from GameManager.
        /// </summary>
        [Client]
        public KeepUpgradeStep GetCurrentKeepUpgradeStep()
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop || GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
            {
                return Game.currentGame.currentMapInfo.GetKeepUpgradeStepByKeepLevel(GetCurrentKeepLevel());
            }
            else
            {
                return GameManager.GetChallengeKeepUpgradeStep();
            }
        }

        /// <summary>
        /// Looks up keep level + 1 in map-based modes; in other modes it returns the same challenge
        /// step as GetCurrentKeepUpgradeStep.
        /// </summary>
        [Client]
        public KeepUpgradeStep GetNextKeepUpgradeStep()
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop || GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
            {
                return Game.currentGame.currentMapInfo.GetKeepUpgradeStepByKeepLevel(GetCurrentKeepLevel() + 1);
            }
            else
            {
                return GameManager.GetChallengeKeepUpgradeStep();
            }
        }

        /// <summary>
        /// True when either list has any entry, regardless of each stack's count.
        /// </summary>
        [Client]
        public bool HasCurrentSelectableCards()
        {
            return currentSelectableBuildings.Count > 0 || currentSelectableExtraCards.Count > 0;
        }

        /// <summary>
        /// Stores a copy of the given list, so later edits to the caller's list do not leak in.
        /// CheckUpdatePlayerGameData runs before the sync, and a player that is the host skips the
        /// Cmd.
        /// </summary>
        [Client]
        public void SetCurrentSelectableBuildings(List<BuildingStack> currentSelectableBuildings)
        {
            this.currentSelectableBuildings = new List<BuildingStack>(currentSelectableBuildings);
            CheckUpdatePlayerGameData();
            if (!GetPlayerIsHost())
            {
                CmdSetCurrentSelectableBuildings(this.currentSelectableBuildings);
            }
        }

        /// <summary>
        /// Passes a negated count to AddOrRemoveBuilding, so count 2 subtracts 2. Unlike
        /// SetCurrentSelectableBuildings, this sends the Cmd whether or not the player is host.
        /// </summary>
        [Client]
        public void ReduceCurrentSelectableBuilding(BuildingType buildingType, LegendaryBuildingType legendaryBuildingType, int count = 1)
        {
            currentSelectableBuildings.AddOrRemoveBuilding(buildingType, legendaryBuildingType, -1 * count);
            CmdSetCurrentSelectableBuildings(currentSelectableBuildings);
        }

        [Client]
        public List<BuildingStack> GetCurrentSelectableBuildings()
        {
            return currentSelectableBuildings;
        }

        /// <summary>
        /// A matching stack only counts when its count is above zero.
        /// </summary>
        [Client]
        public bool HasCurrentSelectableBuilding(BuildingType type, LegendaryBuildingType legendaryBuildingType)
        {
            for (int i = 0; i < currentSelectableBuildings.Count; i++)
            {
                if (currentSelectableBuildings[i].buildingType == type && currentSelectableBuildings[i].legendaryBuildingType == legendaryBuildingType && currentSelectableBuildings[i].count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the count of the first stack matching both types, which may be zero or less, and
        /// 0 when no stack matches.
        /// </summary>
        [Client]
        public int GetCurrentSelectableBuildingCount(BuildingType type, LegendaryBuildingType legendaryBuildingType)
        {
            for (int i = 0; i < currentSelectableBuildings.Count; i++)
            {
                if (currentSelectableBuildings[i].buildingType == type && currentSelectableBuildings[i].legendaryBuildingType == legendaryBuildingType)
                {
                    return currentSelectableBuildings[i].count;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same copy, CheckUpdatePlayerGameData and non-host Cmd order as
        /// SetCurrentSelectableBuildings.
        /// </summary>
        [Client]
        public void SetCurrentSelectableExtraCards(List<CardStack> currentSelectableExtraCards)
        {
            this.currentSelectableExtraCards = new List<CardStack>(currentSelectableExtraCards);
            CheckUpdatePlayerGameData();
            if (!GetPlayerIsHost())
            {
                CmdSetCurrentSelectableExtraCards(this.currentSelectableExtraCards);
            }
        }

        /// <summary>
        /// Subtracts count through AddOrRemoveExtra and always sends the Cmd, host included.
        /// </summary>
        [Client]
        public void ReduceCurrentSelectableExtraCard(ExtraCardType extraType, int count = 1)
        {
            currentSelectableExtraCards.AddOrRemoveExtra(extraType, -1 * count);
            CmdSetCurrentSelectableExtraCards(currentSelectableExtraCards);
        }

        [Client]
        public List<CardStack> GetCurrentSelectableExtraCards()
        {
            return currentSelectableExtraCards;
        }
    }
}
