/*
 * Keeps the local player's gameStats tallies on the client as lists of count entries (buildings,
 * qualities, decks, merged buildings, extras, destroyed features, demolitions, clicked objects,
 * play time, medal) and sends the whole gameStats to the server through CmdSetGameStats after most
 * changes. Entries are copied into a local, changed and written back at their index, so the edit
 * reaches the list even when the entry is a value type. The class also reacts to PlayerGameData
 * changes in coop games and resends PlayerGameData when local values drift from it. Built and
 * removed buildings are saved to GameData.loadedData first and then passed to the server.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;
using Mirror;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Objectives;
using TerraScape.Settings;
using TerraScape.TickSystem;
using TerraScape.UI;
using TerraScape.Utilities;
using TerraScape.WFC;

/// <summary>
/// TerraScape NetworkPlayer (client representation of the player, updates data through Cmd* and RPC* methods)
/// </summary>
namespace TerraScape.Networking
{
    public partial class NetworkPlayer : NetworkBehaviour
    {
        #region StatsHandler

        [Client]
        public void RemoveGameStats(BuildingType buildingType, int points)
        {
            // The building config is read up front because the quality tally needs its
            // QualityPoints and the deck tally needs its MainBuildingInDeck.
            Building building = Configurations._configs.buildings.GetBuildingByType(buildingType);

            // FindIndex gives -1 when the type was never counted; this list is then left alone,
            // but the quality and deck tallies below are still lowered.
            int foundBuildingTypeIndex = gameStats.builtBuildings.FindIndex(buildingStats => buildingStats.buildingType == buildingType);
            if (foundBuildingTypeIndex > -1)
            {
                BuildingCount buildingCount = gameStats.builtBuildings[foundBuildingTypeIndex];
                // Entries are decremented while more than one remains, otherwise removed, so no
                // zero-count entry is kept. Example: count 3 with overallPoints 30, removing a
                // 10-point building gives count 2 and overallPoints 20.
                if (buildingCount.count > 1)
                {
                    buildingCount.count--;
                    buildingCount.overallPoints -= points;

                    // Stores the lowered count and points before the highest score is checked.
                    gameStats.builtBuildings[foundBuildingTypeIndex] = buildingCount;

                    // Only one earlier best is kept, so removing the top-scoring building falls
                    // back to prevHighestPoints and clears it. Example: highest 15, prev 12,
                    // removing a 15-point building gives highest 12 and prev 0.
                    if (points == buildingCount.highestPoints)
                    {
                        buildingCount.highestPoints = buildingCount.prevHighestPoints;
                        buildingCount.prevHighestPoints = 0;
                    }

                    gameStats.builtBuildings[foundBuildingTypeIndex] = buildingCount;
                }
                else
                {
                    gameStats.builtBuildings.RemoveAt(foundBuildingTypeIndex);
                }
            }

            int qualityPoints = building.QualityPoints;
            // The quality bucket is derived from the removed points and the building's
            // QualityPoints, so the decrement lands in whichever tally those two values map to.
            PointsQuality quality = Configurations._configs.buildings.GetPointsQuality(points, qualityPoints);
            int foundBuildingQualityIndex = gameStats.buildingQualities.FindIndex(qualityStats => qualityStats.quality == quality);
            if (foundBuildingQualityIndex > -1)
            {
                BuildingQuality buildingQuality = gameStats.buildingQualities[foundBuildingQualityIndex];
                if (buildingQuality.count > 1)
                {
                    buildingQuality.count--;
                    gameStats.buildingQualities[foundBuildingQualityIndex] = buildingQuality;
                }
                else
                {
                    gameStats.buildingQualities.RemoveAt(foundBuildingQualityIndex);
                }
            }

            // The deck tally is found by the deck whose main building this is, not by the building
            // type itself.
            int foundDeckTypeIndex = gameStats.drawnDecks.FindIndex(deckStats => deckStats.deckType == building.MainBuildingInDeck);
            if (foundDeckTypeIndex > -1)
            {
                DeckCount deckCount = gameStats.drawnDecks[foundDeckTypeIndex];
                // The deck entry survives only while its points exceed the removed points.
                // Example: 25 minus 10 leaves 15, but 10 minus 10 removes the entry along with its
                // count.
                if (deckCount.overallPoints > points)
                {
                    deckCount.overallPoints -= points;
                    gameStats.drawnDecks[foundDeckTypeIndex] = deckCount;
                }
                else
                {
                    gameStats.drawnDecks.RemoveAt(foundDeckTypeIndex);
                }
            }

            // The server receives the whole stats object once all three lists have been adjusted.
            CmdSetGameStats(gameStats);
        }

        [Client]
        public void AddGameStats(MergedBuildingType mergedBuildingType)
        {
            // Adds to the merged-building tally: an existing entry gets one more, a new type
            // starts at count 1.
            int foundBuildingTypeIndex = gameStats.builtMergedBuildings.FindIndex(mergedBuildingStats => mergedBuildingStats.buildingType == mergedBuildingType);
            if (foundBuildingTypeIndex > -1)
            {
                MergedBuildingCount buildingCount = gameStats.builtMergedBuildings[foundBuildingTypeIndex];
                buildingCount.count++;
                gameStats.builtMergedBuildings[foundBuildingTypeIndex] = buildingCount;
            }
            else
            {
                gameStats.builtMergedBuildings.Add(new MergedBuildingCount() { buildingType = mergedBuildingType, count = 1 });
            }

            CmdSetGameStats(gameStats);
        }

        [Client]
        public void RemoveGameStats(MergedBuildingType mergedBuildingType)
        {
            // Mirror of the merged-building add: lowers the count and drops the entry at its last
            // instance, and does nothing to the list for an unknown type.
            int foundBuildingTypeIndex = gameStats.builtMergedBuildings.FindIndex(mergedBuildingStats => mergedBuildingStats.buildingType == mergedBuildingType);
            if (foundBuildingTypeIndex > -1)
            {
                MergedBuildingCount buildingCount = gameStats.builtMergedBuildings[foundBuildingTypeIndex];
                if (buildingCount.count > 1)
                {
                    buildingCount.count--;
                    gameStats.builtMergedBuildings[foundBuildingTypeIndex] = buildingCount;
                }
                else
                {
                    gameStats.builtMergedBuildings.RemoveAt(foundBuildingTypeIndex);
                }
            }

            CmdSetGameStats(gameStats);
        }

        [Client]
        public void AddGameStats(ExtraCardType extraType)
        {
            // Same increment-or-create pattern for extra cards.
            int foundExtraTypeIndex = gameStats.builtExtras.FindIndex(extraStats => extraStats.extraType == extraType);
            if (foundExtraTypeIndex > -1)
            {
                ExtraCount extraCount = gameStats.builtExtras[foundExtraTypeIndex];
                extraCount.count++;
                gameStats.builtExtras[foundExtraTypeIndex] = extraCount;
            }
            else
            {
                gameStats.builtExtras.Add(new ExtraCount() { extraType = extraType, count = 1 });
            }

            CmdSetGameStats(gameStats);
        }

        [Client]
        public void RemoveGameStats(ExtraCardType extraType)
        {
            // Lowers the extra-card tally, removing the entry instead of leaving a zero count.
            int foundExtraTypeIndex = gameStats.builtExtras.FindIndex(extraStats => extraStats.extraType == extraType);
            if (foundExtraTypeIndex > -1)
            {
                ExtraCount extraCount = gameStats.builtExtras[foundExtraTypeIndex];
                if (extraCount.count > 1)
                {
                    extraCount.count--;
                    gameStats.builtExtras[foundExtraTypeIndex] = extraCount;
                }
                else
                {
                    gameStats.builtExtras.RemoveAt(foundExtraTypeIndex);
                }
            }

            CmdSetGameStats(gameStats);
        }

        [Client]
        public void AddGameStats(DeckType drawnDeck)
        {
            // Only the draw count is raised here; the deck's overallPoints is lowered only when a
            // building is removed.
            int foundDeckTypeIndex = gameStats.drawnDecks.FindIndex(deckStats => deckStats.deckType == drawnDeck);
            if (foundDeckTypeIndex > -1)
            {
                DeckCount deckCount = gameStats.drawnDecks[foundDeckTypeIndex];
                deckCount.count++;
                gameStats.drawnDecks[foundDeckTypeIndex] = deckCount;
            }
            else
            {
                gameStats.drawnDecks.Add(new DeckCount() { deckType = drawnDeck, count = 1 });
            }

            CmdSetGameStats(gameStats);
        }

        [Client]
        public void AddGameStats(float additionalTime)
        {
            // Time is accumulated. Because each call sends a command, calling this often sends the
            // full stats each time.
            gameStats.playTime += additionalTime;

            CmdSetGameStats(gameStats);
        }

        [Client]
        public void AddGameStats(HexCellFeature destroyedHexCellFeature)
        {
            // Counts destroyed cell features by feature type, starting new types at 1.
            int foundFeatureIndex = gameStats.destroyedFeatures.FindIndex(feature => feature.featureType == destroyedHexCellFeature);
            if (foundFeatureIndex > -1)
            {
                DestroyedFeatureCount featureCount = gameStats.destroyedFeatures[foundFeatureIndex];
                featureCount.count++;
                gameStats.destroyedFeatures[foundFeatureIndex] = featureCount;
            }
            else
            {
                gameStats.destroyedFeatures.Add(new DestroyedFeatureCount() { featureType = destroyedHexCellFeature, count = 1 });
            }

            CmdSetGameStats(gameStats);
        }

        [Client]
        public void RemoveGameStats(HexCellFeature destroyedHexCellFeature)
        {
            // Lowers the destroyed-feature tally and removes the entry at its last instance.
            int foundFeatureIndex = gameStats.destroyedFeatures.FindIndex(feature => feature.featureType == destroyedHexCellFeature);
            if (foundFeatureIndex > -1)
            {
                DestroyedFeatureCount featureCount = gameStats.destroyedFeatures[foundFeatureIndex];
                if (featureCount.count > 1)
                {
                    featureCount.count--;
                    gameStats.destroyedFeatures[foundFeatureIndex] = featureCount;
                }
                else
                {
                    gameStats.destroyedFeatures.RemoveAt(foundFeatureIndex);
                }
            }

            CmdSetGameStats(gameStats);
        }

        [Client]
        public void AddGameStats(BuildingType demolishedBuildingType)
        {
            // This one-argument overload only touches demolishedBuildings; the overload that also
            // takes points works on builtBuildings.
            int foundBuildingTypeIndex = gameStats.demolishedBuildings.FindIndex(building => building.buildingType == demolishedBuildingType);
            if (foundBuildingTypeIndex > -1)
            {
                DemolishedBuildingCount buildingCount = gameStats.demolishedBuildings[foundBuildingTypeIndex];
                buildingCount.count++;
                gameStats.demolishedBuildings[foundBuildingTypeIndex] = buildingCount;
            }
            else
            {
                gameStats.demolishedBuildings.Add(new DemolishedBuildingCount() { buildingType = demolishedBuildingType, count = 1 });
            }

            CmdSetGameStats(gameStats);
        }

        [Client]
        public void RemoveGameStats(BuildingType demolishedBuildingType)
        {
            // Undoes a demolition count, removing the entry when it reaches its last instance.
            int foundBuildingTypeIndex = gameStats.demolishedBuildings.FindIndex(building => building.buildingType == demolishedBuildingType);
            if (foundBuildingTypeIndex > -1)
            {
                DemolishedBuildingCount buildingCount = gameStats.demolishedBuildings[foundBuildingTypeIndex];
                if (buildingCount.count > 1)
                {
                    buildingCount.count--;
                    gameStats.demolishedBuildings[foundBuildingTypeIndex] = buildingCount;
                }
                else
                {
                    gameStats.demolishedBuildings.RemoveAt(foundBuildingTypeIndex);
                }
            }

            CmdSetGameStats(gameStats);
        }

        [Client]
        public void AddGameStats(string clickedObjectName)
        {
            // Null or empty names are ignored. Neither clicked-object method calls
            // CmdSetGameStats, so these counts reach the server only when a later stats method
            // sends gameStats.
            if (!string.IsNullOrEmpty(clickedObjectName))
            {
                int foundClickedObjectIndex = gameStats.clickedObjects.FindIndex(clickedObject => clickedObject.objectName.Equals(clickedObjectName));
                if (foundClickedObjectIndex > -1)
                {
                    ClickedObjectCount clickedObject = gameStats.clickedObjects[foundClickedObjectIndex];
                    clickedObject.count++;
                    gameStats.clickedObjects[foundClickedObjectIndex] = clickedObject;
                    // Leaves once the existing entry has been raised.
                    return;
                }
                else
                {
                    gameStats.clickedObjects.Add(new ClickedObjectCount() { objectName = clickedObjectName, count = 1 });
                }
            }
        }

        [Client]
        public void RemoveGameStats(string clickedObjectName)
        {
            // Same null or empty guard as the add; unknown names leave the list unchanged.
            if (!string.IsNullOrEmpty(clickedObjectName))
            {
                int foundClickedObjectIndex = gameStats.clickedObjects.FindIndex(clickedObject => clickedObject.objectName.Equals(clickedObjectName));
                if (foundClickedObjectIndex > -1)
                {
                    ClickedObjectCount clickedObject = gameStats.clickedObjects[foundClickedObjectIndex];
                    if (clickedObject.count > 1)
                    {
                        clickedObject.count--;
                        gameStats.clickedObjects[foundClickedObjectIndex] = clickedObject;
                        return;
                    }
                    else
                    {
                        // Drops the entry at its last instance instead of keeping a zero count.
                        gameStats.clickedObjects.RemoveAt(foundClickedObjectIndex);
                    }
                }
            }
        }

        [Client]
        public void AddGameStatsHighestMedal(int value)
        {
            // Only a higher value is stored and sent; equal or lower values change nothing and
            // send nothing.
            if (value > gameStats.highestMedalValue)
            {
                gameStats.highestMedalValue = value;

                CmdSetGameStats(gameStats);
            }
        }

        #endregion

        #region Player Handling

        private void PlayerGameDataChangedHook(PlayerGameData oldGameData, PlayerGameData newGameData)
        {
            Debug.LogFormat("NETWORK PLAYER: PlayerGameDataChangedHook: displayName = {0}, playerId = {1}\n{2}", playerData.displayName, playerData.playerId, JsonUtility.ToJson(newGameData));
            // Everything in this handler applies only to cooperative multiplayer.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                // update unlocked decks
                if (oldGameData.unlockedDecks != null && newGameData.unlockedDecks != null)
                {
                    // SequenceEqual is order-sensitive, so the same decks in a different order
                    // also refresh the panel. Both lists must be non-null, so the first non-null
                    // list received is skipped.
                    if (!oldGameData.unlockedDecks.SequenceEqual(newGameData.unlockedDecks))
                    {
                        if (IngameMultiplayerPanel.Instance)
                        {
                            IngameMultiplayerPanel.Instance.SetPlayerDecks(playerData.playerId, newGameData.unlockedDecks);
                        }
                    }
                }

                // update gameMenu behaviour concerning new available "leftDeckSelections" (decks, extras)
                if (isLocalPlayer && Game.currentGame != null && Game.currentGame.localPlayer != null &&
                    oldGameData.overallHighestPlayerLevel != newGameData.overallHighestPlayerLevel &&
                    newGameData.overallHighestPlayerLevel > GetCurrentLevel())
                {
                    if (Game.currentGame)
                    {
                        // Runs when the overall highest level rises above this player's current
                        // level. The remaining deck or extra picks are recomputed from the
                        // player's current points, the selection is hidden when none are left, and
                        // then the game-over and coop state is rechecked.
                        int leftDeckSelections = GetNumberOfLeftDeckSelections(GetCurrentPoints());
                        Game.currentGame.gameMenu.SetLeftDeckSelections(leftDeckSelections);
                        if (leftDeckSelections <= 0)
                        {
                            Game.currentGame.gameMenu.HideNewDeckSelection();
                        }
                        Game.currentGame.CheckGameOverAndCoopState();
                    }
                }
            }
        }

        /// <summary>
        /// Compares six live values against the stored playerGameData and sends a new snapshot only
        /// when one differs. Lists are compared in order, so a reordering alone also triggers a
        /// send.
        /// </summary>
        public void CheckUpdatePlayerGameData()
        {
            if (isLocalPlayer)
            {
                // check for key differences in playerGameData -> that would mean updating lastCoopGameData on cloud with syncvar changes
                if (GetCurrentLevel() != playerGameData.playerLevel ||
                    GetCurrentKeepLevel() != playerGameData.keepLevel ||
                    GetChoseDeckOrExtraThisTurn() != playerGameData.choseDeckOrExtraForTurn ||
                    !GetUnlockedDecks().SequenceEqual(playerGameData.unlockedDecks) ||
                    !GetCurrentSelectableBuildings().SequenceEqual(playerGameData.currentBuildings) ||
                    !GetCurrentSelectableExtraCards().SequenceEqual(playerGameData.currentExtras))
                {
                    // The local variable shadows the field, so this. reads the stored values. The
                    // overall highest player and keep levels are carried over unchanged; only the
                    // other values are refreshed.
                    PlayerGameData playerGameData = new PlayerGameData(
                        GetCurrentLevel(),
                        this.playerGameData.overallHighestPlayerLevel,
                        GetCurrentKeepLevel(),
                        this.playerGameData.overallHighestKeepLevel,
                        GetChoseDeckOrExtraThisTurn(),
                        GetUnlockedDecks(),
                        GetCurrentSelectableBuildings(),
                        GetCurrentSelectableExtraCards());

                    OnPlayerGameDataChanged(playerGameData);
                }
            }
        }

        /// <summary>
        /// Logs the snapshot as JSON and hands it to CmdOnPlayerGameDataChanged.
        /// </summary>
        public void OnPlayerGameDataChanged(PlayerGameData playerGameData)
        {
            Debug.LogFormat("NETWORK PLAYER: OnPlayerGameDataChanged: displayName = {0}, playerId = {1}\n{2}", playerData.displayName, playerData.playerId, JsonUtility.ToJson(playerGameData));
            CmdOnPlayerGameDataChanged(playerGameData);
        }

        private void PlayerTitleIDChanged(string oldPlayerTitleID, string newPlayerTitleID)
        {
        }

        private void HostMetaUnlockIDsChangedHook(List<ObjectiveData> oldMetaUnlockIDsChanged, List<ObjectiveData> newMetaUnlockIDsChanged)
        {
        }

        /// <summary>
        /// Only the host forwards its meta-unlocked objectives; calls from other players do
        /// nothing.
        /// </summary>
        [Client]
        public void UpdateHostMetaUnlockIDs(List<ObjectiveData> metaUnlockedObjectives)
        {
            if (GetPlayerIsHost())
            {
                CmdUpdateHostMetaUnlockIDs(metaUnlockedObjectives);
            }
        }

        /// <summary>
        /// Returns the list itself, so callers share the same instance as this player.
        /// </summary>
        public List<ObjectiveData> GetHostMetaUnlockIDs()
        {
            return hostMetaUnlockedObjectives;
        }

        #endregion

        #region GameDataHandler

        /// <summary>
        /// The flags let a caller skip lowering the selectable count or the stats update. The
        /// building is still passed to OnPlayerBuiltBuilding in every case.
        /// </summary>
        [Client]
        public void AddBuiltBuilding(BuiltBuilding builtBuilding, bool reduceCurrentSelectableCount = true, bool addToStats = true)
        {
            if (reduceCurrentSelectableCount)
            {
                ReduceCurrentSelectableBuilding(builtBuilding.buildingType, builtBuilding.legendaryBuildingType);
            }

            if (addToStats)
            {
                AddGameStats(builtBuilding.buildingType, builtBuilding.points);
            }

            OnPlayerBuiltBuilding(builtBuilding);
        }

        [Client]
        public void OnPlayerBuiltBuilding(BuiltBuilding builtBuilding)
        {
            // The building is added to GameData.loadedData before the command is sent, so the
            // local record holds it even if the player disconnects.
            Debug.LogFormat("NETWORK PLAYER: OnBuiltBuilding {0} [playerName = {1}, playerId = {2}]", builtBuilding.buildingType, playerData.displayName, playerData.playerId);

            // save to loaded local data (ensures consistency even when player leaves game/disconnects)
            GameData.loadedData.AddBuiltBuilding(builtBuilding);

            CmdOnPlayerBuiltBuilding(playerData.playerId, builtBuilding);
        }

        /// <summary>
        /// Only records the removal; gameStats is not adjusted here, so a caller wanting the stats
        /// lowered must call RemoveGameStats separately.
        /// </summary>
        [Client]
        public void RemoveBuiltBuilding(BuiltBuilding builtBuilding, bool byDemolition)
        {
            OnPlayerRemovedBuilding(builtBuilding, byDemolition);
        }

        [Client]
        public void OnPlayerRemovedBuilding(BuiltBuilding builtBuilding, bool byDemolition)
        {
            // As with building, the local data is updated before the command. The command carries
            // the demolition flag so the server can tell a demolition from any other removal.
            Debug.LogFormat("NETWORK PLAYER: OnPlayerRemovedBuilding {0} by demolition: {1} [displayName = {2}, playerId = {3}]", builtBuilding.buildingType, byDemolition,  playerData.displayName, playerData.playerId);

            // save to loaded local data (ensures consistency even when player leaves game/disconnects)
            GameData.loadedData.RemoveBuiltBuilding(builtBuilding);

            CmdOnPlayerRemovedBuilding(playerData.playerId, builtBuilding, byDemolition);
        }

        #endregion
    }
}
