/*
 * Answers gameplay questions from the shared game state, mostly as extension methods on config
 * types and on lists of placed objects. Unlock checks for decks, buildings and extra cards first
 * look at the game mode, then at the current map's unlock data, the highest keep level and the
 * dependency lists. Helpers find or filter placed buildings, merged buildings, extras and markers
 * by cell, id, type or name, and keep a small enum-to-count table in lists of Deterministics.
 * Influence builders produce sorted tooltip rows for one building, formation detection matches
 * merged-building shapes around a hex cell, and meta-progression gates filter prefabs and
 * variants. Most methods read GameData.loadedData, Game.currentGame and Configurations._configs
 * directly, so many of them need a running game with its config loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;
using TerraScape.Map;
using TerraScape.Configs;
using TerraScape.GameEvents;
using TerraScape.Objectives;
using TerraScape.UI;
using TerraScape.Utilities;
using TerraScape.WFC;
using TerraScape.Gameplay;
using MyBox;

namespace TerraScape.Gameplay
{
    /// <summary>
    /// The class has no fields, so every result comes from the global game, map, player and config
    /// objects at call time. The same question can get a different answer after the mode, keep
    /// level or player unlocks change.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// The deck must not be null, because its DeckType is read without a check before the call
        /// is passed to the DeckType overload.
        /// </summary>
        public static bool IsUnlocked(this Deck deck)
        {
            return deck.DeckType.IsUnlocked();
        }

        public static bool IsUnlocked(this DeckType deckType)
        {
            // In Sandbox every deck counts as unlocked, whatever the player or the map holds.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
            {
                return true;
            }

            // Outside Sandbox, a deck is unlocked only when the local player's unlocked-deck list
            // contains its type. With no current game the answer is false rather than a null
            // dereference.
            return Game.currentGame != null ? (Game.currentGame.localPlayer.GetUnlockedDecks().Contains(deckType)) : false;
        }

        /// <summary>
        /// DeckType.None is never unlockable. Any other type is resolved to its configured Deck and
        /// checked by the Deck overload.
        /// </summary>
        public static bool IsUnlockable(this DeckType deckType, bool checkDeckDependencies = true)
        {
            if (deckType != DeckType.None)
            {
                return IsUnlockable(Configurations._configs.decks.GetDeckByType(deckType), checkDeckDependencies);
            }
            return false;
        }

        /// <summary>
        /// Asks whether the current map lets this deck be unlocked, not whether it already is. A
        /// deck with no unlock entry on the map gives false, and an entry not bound to the keep
        /// gives true. A keep-bound entry needs the highest keep level in the half-open window from
        /// keepUnlockLevel up to, but not including, keepLockedAgainLevel. With unlock level 2 and
        /// locked-again level 5, keep levels 2, 3 and 4 pass and 5 fails.
        /// </summary>
        public static bool IsUnlockable(this Deck deck, bool checkDeckDependencies = true)
        {
            if (deck != null)
            {
                // Unlike IsUnlocked(DeckType), this reads Game.currentGame and its map info with
                // no null check, so a game must be running. A null deck skips the lookup and gives
                // false.
                DeckUnlockData? deckUnlockData = Game.currentGame.currentMapInfo.GetDeckUnlockDataByType(deck.DeckType);
                if (deckUnlockData != null)
                {
                    if (deckUnlockData.Value.unlockByKeep)
                    {   
                        int currentKeepLevel = Game.currentGame.currentMapInfo.GetHighestKeepUpgradeStep().keepLevel;
                        // The dependency check runs last and only when checkDeckDependencies is
                        // set, so callers can ask about the keep window alone. It tests whether
                        // the dependency decks are already unlocked, not whether they are
                        // unlockable.
                        return deckUnlockData.Value.keepUnlockLevel <= currentKeepLevel && 
                            deckUnlockData.Value.keepLockedAgainLevel > currentKeepLevel && 
                            (!checkDeckDependencies || IsUnlockableByDeckDependencies(deck));
                    }
                    // A map entry that is not bound to the keep makes the deck unlockable straight
                    // away, and no dependency check is made in that case.
                    return true;
                }
            }
            return false;    
        }

        /// <summary>
        /// DeckType.None gives false; any other type is resolved through the deck config and
        /// checked by the Deck overload.
        /// </summary>
        public static bool IsUnlockableByDeckDependencies(this DeckType deckType)
        {
            if (deckType != DeckType.None)
            {
                return IsUnlockableByDeckDependencies(Configurations._configs.decks.GetDeckByType(deckType));
            }
            return false;
        }

        /// <summary>
        /// Every AND dependency must already be unlocked, and when the OR flag is set at least one
        /// OR dependency must be unlocked as well. For example, with AND = [A, B] and OR = [C, D],
        /// the deck passes only if A and B are unlocked and either C or D is. A null deck gives
        /// false.
        /// </summary>
        public static bool IsUnlockableByDeckDependencies(this Deck deck)
        {
            if (deck != null)
            {
                if (deck.HasDeckDependencyAnd)
                {
                    // An empty AND list passes, because the loop never runs.
                    if (deck.DeckDependenciesAnd.Count > 0)
                    {
                        for (int i = 0; i < deck.DeckDependenciesAnd.Count; i++)
                        {
                            if (!IsUnlocked(deck.DeckDependenciesAnd[i]))
                            {
                                return false;
                            }
                        }
                    }
                }
                // When the OR flag is set but the OR list is empty, no entry can return true and
                // the result is false. The flag alone decides whether the OR list is consulted at
                // all.
                if (deck.HasDeckDependencyOr)
                {
                    for (int i = 0; i < deck.DeckDependenciesOr.Count; i++)
                    {
                        if (IsUnlocked(deck.DeckDependenciesOr[i]))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                // Reached when the AND list passed and no OR list is flagged.
                return true;
            }
            return false;
        }

        /// <summary>
        /// BuildingType.None is never placed. Any other type counts as placed when it appears in
        /// the local player's list of placed buildings, which needs a running game.
        /// </summary>
        public static bool IsPlaced(this BuildingType buildingType)
        {
            return buildingType != BuildingType.None && Game.currentGame.localPlayer.GetAllPlacedBuildings().Contains(buildingType);
        }
        
        /// <summary>
        /// A null building gives false; otherwise only its type is checked.
        /// </summary>
        public static bool IsPlaced(this Building building)
        {
            if (building != null)
            {
                return IsPlaced(building.BuildingType);
            }
            return false;
        }

        /// <summary>
        /// The flag is passed straight on to the Building overload, where it is named
        /// ignoreDeckUnlockState. BuildingType.None gives false.
        /// </summary>
        public static bool IsUnlocked(this BuildingType buildingType, bool ignoreIfDeckIsUnlocked = false)
        {
            if (buildingType != BuildingType.None)
            {
                return IsUnlocked(Configurations._configs.buildings.GetBuildingByType(buildingType), ignoreIfDeckIsUnlocked);
            }
            return false;
        }
        
        /// <summary>
        /// The answer depends on the game mode. Sandbox allows everything. Free and both
        /// multiplayer modes use deck levels, merged-building unlocks and extra cards. Challenge
        /// uses the challenge's building list and merged-building unlocks. Any other mode, and a
        /// null building, give false.
        /// </summary>
        public static bool IsUnlocked(this Building building, bool ignoreDeckUnlockState = false)
        {   
            if (building != null)
            {
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
                {
                    return true;
                }
                // Free, MultiplayerVS and MultiplayerCoop share one set of rules, so a change to
                // one of these modes here changes all three.
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || 
                    GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS ||
                    GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
                {
                    // A building that belongs to a deck is gated by that deck's level. A building
                    // with no deck can only be unlocked through the GetUnlockedBuildingsByMB list
                    // or through an extra card.
                    if (building.MainBuildingInDeck != DeckType.None)
                    {
                        // With the ignore flag set, the deck's state and level are skipped, and
                        // only the local player's list of all unlocked buildings decides.
                        if (ignoreDeckUnlockState)
                        {    
                            return Game.currentGame.localPlayer.GetAllUnlockedBuildings().Contains(building.BuildingType);
                        }

                        // The deck must be unlocked before its level is compared, so a building in
                        // a locked deck is never unlocked here, whatever its level.
                        Deck deck = Configurations._configs.decks.GetDeckByType(building.MainBuildingInDeck);
                        if (IsUnlocked(deck))
                        {
                            int currentLevel = Game.currentGame.localPlayer.GetCurrentDeckLevel(building.MainBuildingInDeck);
                            // The level at which the building unlocks is computed with the
                            // game-speed points multiplier, so the same building can need
                            // different deck levels at different game speeds. For example, if that
                            // call yields 3, deck level 3 or higher passes and level 2 fails.
                            return deck.GetDeckUnlockLevelOfBuilding(building.BuildingType, GameData.loadedData.gameSpeedPointsMultiplier) <= currentLevel;
                        }
                        return false; 
                    }
                    else
                    {
                        // A deckless building is unlocked if the local player's
                        // GetUnlockedBuildingsByMB list holds its type. The list getter is called
                        // again on each pass of the loop.
                        for (int i = 0; i < Game.currentGame.localPlayer.GetUnlockedBuildingsByMB().Count; i++)
                        {
                            if (Game.currentGame.localPlayer.GetUnlockedBuildingsByMB()[i] == building.BuildingType)
                            {
                                return true;
                            }
                        }
                        // Otherwise the building may be the subject of an extra card. In that case
                        // the card's own unlock test decides, with dependency checks on. With no
                        // such card, the building stays locked.
                        ExtraCard extraCard = Configurations._configs.extraCards.GetBuildingExtraByType(building.BuildingType);
                        if (extraCard != null)
                        {
                            return extraCard.isUnlocked(true);
                        }
                    }
                }
                else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
                {
                    // In Challenge mode, any building listed in the loaded challenge data is
                    // unlocked outright, whatever the deck state.
                    for (int i = 0; i < GameData.loadedData.challengeData.buildings.Count; i++)
                    {
                        if (GameData.loadedData.challengeData.buildings[i].buildingType == building.BuildingType)
                        {
                            return true;
                        }
                    }
                    // A challenge building that is not in the challenge list can still be unlocked
                    // through the local player's GetUnlockedBuildingsByMB list.
                    for (int i = 0; i < Game.currentGame.localPlayer.GetUnlockedBuildingsByMB().Count; i++)
                    {
                        if (Game.currentGame.localPlayer.GetUnlockedBuildingsByMB()[i] == building.BuildingType)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// BuildingType.None gives false; any other type is resolved through the building config
        /// first.
        /// </summary>
        public static bool IsUnlockable(this BuildingType buildingType)
        {
            if (buildingType != BuildingType.None)
            {
                return IsUnlockable(Configurations._configs.buildings.GetBuildingByType(buildingType));
            }
            return false;
        }
        
        /// <summary>
        /// Whether the building could be unlocked in the current mode. Free and both multiplayer
        /// modes defer to the deck's unlockability, with deck dependencies, or else to an extra
        /// card for the building. Challenge allows only buildings in the challenge list and, unlike
        /// IsUnlocked, does not consult GetUnlockedBuildingsByMB. Sandbox allows all buildings, and
        /// any other mode or a null building gives false.
        /// </summary>
        public static bool IsUnlockable(this Building building)
        {
            if (building != null)
            {
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || 
                    GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS ||
                    GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
                {
                    if (building.MainBuildingInDeck != DeckType.None)
                    {
                        // The building's own deck decides, with dependency checks always on.
                        return IsUnlockable(Configurations._configs.decks.GetDeckByType(building.MainBuildingInDeck), true);
                    }
                    else
                    {
                        // A deckless building with no matching extra card falls through to false.
                        ExtraCard extraCard = Configurations._configs.extraCards.GetBuildingExtraByType(building.BuildingType);
                        if (extraCard != null)
                        {
                            return extraCard.IsUnlockable(true);
                        }
                    }
                }
                else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
                {
                    for (int i = 0; i < GameData.loadedData.challengeData.buildings.Count; i++)
                    {
                        if (GameData.loadedData.challengeData.buildings[i].buildingType == building.BuildingType)
                        {
                            return true;
                        }
                    }
                }
                else if (GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
                {
                    return true;
                }
            }
            return false;   
        }

        /// <summary>
        /// Despite the lowercase name, this is the unlocked-now check for an extra card. It only
        /// forwards the card's type, so the card must not be null.
        /// </summary>
        public static bool isUnlocked(this ExtraCard extra, bool checkDeckDependencies)
        {
            return extra.CardType.isUnlocked(checkDeckDependencies);
        }

        /// <summary>
        /// An extra card needs an unlock entry on the current map. An entry not bound to the keep
        /// gives true at once. A keep-bound entry needs the keep level inside the same half-open
        /// window used for decks, and optionally the card's dependencies. A missing entry, or a
        /// keep level outside the window, ends in the final false.
        /// </summary>
        public static bool isUnlocked(this ExtraCardType extraType, bool checkDeckDependencies)
        {
            ExtraUnlockData? extraUnlockData = Game.currentGame.currentMapInfo.GetExtraUnlockDataByType(extraType);
            if (extraUnlockData != null)
            {
                if (extraUnlockData.Value.unlockByKeep)
                {
                    int currentKeepLevel = Game.currentGame.currentMapInfo.GetHighestKeepUpgradeStep().keepLevel;
                    if (extraUnlockData.Value.keepUnlockLevel <= currentKeepLevel && extraUnlockData.Value.keepLockedAgainLevel > currentKeepLevel)
                    {
                        // Despite its name, the flag also turns on the card's meta-unlock check
                        // and its building dependency, not only its deck dependencies.
                        if (checkDeckDependencies)
                        {
                            ExtraCard extraCard = Configurations._configs.extraCards.GetExtraByType(extraType);
                            // The card must exist in the config and pass its meta-progression
                            // gate. Otherwise the result is false even though the keep window
                            // passed.
                            if (extraCard != null && extraCard.IsNotMetaUnlockableOrMetaUnlocked())
                            {
                                if (extraCard.HasDeckDependencyAnd)
                                {
                                    if (extraCard.DeckDependenciesAnd.Count > 0)
                                    {
                                        // Each AND deck must already be unlocked. One locked AND
                                        // deck rejects the card before the building and OR checks
                                        // are made.
                                        for (int i = 0; i < extraCard.DeckDependenciesAnd.Count; i++)
                                        {
                                            if (!extraCard.DeckDependenciesAnd[i].IsUnlocked())
                                            {
                                                return false;
                                            }
                                        } 
                                    }
                                }
                                if (extraCard.HasBuildingDependency)
                                {
                                    // A building dependency must itself be unlocked under the
                                    // current mode's rules.
                                    if (!extraCard.BuildingDependency.IsUnlocked())
                                    {
                                        return false;
                                    }
                                }
                                if (extraCard.HasDeckDependencyOr)
                                {
                                    // As with decks, a flagged OR list needs at least one unlocked
                                    // entry, and an empty flagged list gives false.
                                    for (int i = 0; i < extraCard.DeckDependenciesOr.Count; i++)
                                    {
                                        if (extraCard.DeckDependenciesOr[i].IsUnlocked())
                                        {
                                            return true;
                                        }
                                    }
                                    return false;
                                }
                                return true;
                            }
                            return false;
                        }
                        // With dependency checks off, the keep window alone decides.
                        return true;
                    }    
                }
                else
                {
                    // An entry that is not bound to the keep unlocks the card, and no dependencies
                    // are checked.
                    return true;
                }
            }
            // Reached when the map has no entry for the card, or when the keep level lies outside
            // the unlock window.
            return false; 
        }

        /// <summary>
        /// Forwards the card type to the ExtraCardType overload; the card must not be null.
        /// </summary>
        public static bool IsUnlockable(this ExtraCard extra, bool checkDeckDependencies)
        {
            return extra.CardType.IsUnlockable(checkDeckDependencies);
        }

        /// <summary>
        /// Has the same shape as isUnlocked, but the dependencies only need to be unlockable. AND
        /// and OR decks are checked with IsUnlockable(true), which applies their own map and keep
        /// windows, and the building dependency is checked with IsUnlockable. The card's
        /// meta-unlock gate still has to be met now.
        /// </summary>
        public static bool IsUnlockable(this ExtraCardType extraType, bool checkDeckDependencies)
        {
            ExtraUnlockData? extraUnlockData = Game.currentGame.currentMapInfo.GetExtraUnlockDataByType(extraType);
            if (extraUnlockData != null)
            {
                if (extraUnlockData.Value.unlockByKeep)
                {   
                    int currentKeepLevel = Game.currentGame.currentMapInfo.GetHighestKeepUpgradeStep().keepLevel;
                    if (extraUnlockData.Value.keepUnlockLevel <= currentKeepLevel && 
                        extraUnlockData.Value.keepLockedAgainLevel > currentKeepLevel)
                    {
                        if (checkDeckDependencies)
                        {
                            ExtraCard extraCard = Configurations._configs.extraCards.GetExtraByType(extraType);
                            if (extraCard != null && extraCard.IsNotMetaUnlockableOrMetaUnlocked())
                            {
                                if (extraCard.HasDeckDependencyAnd)
                                {
                                    if (extraCard.DeckDependenciesAnd.Count > 0)
                                    {
                                        for (int i = 0; i < extraCard.DeckDependenciesAnd.Count; i++)
                                        {
                                            // A deck dependency passes if the map would let it be
                                            // unlocked, even while it is still locked for the
                                            // player.
                                            if (!extraCard.DeckDependenciesAnd[i].IsUnlockable(true))
                                            {
                                                return false;
                                            }
                                        } 
                                    }
                                }
                                if (extraCard.HasBuildingDependency)
                                {
                                    if (!extraCard.BuildingDependency.IsUnlockable())
                                    {
                                        return false;
                                    }
                                }
                                if (extraCard.HasDeckDependencyOr)
                                {
                                    for (int i = 0; i < extraCard.DeckDependenciesOr.Count; i++)
                                    {
                                        if (extraCard.DeckDependenciesOr[i].IsUnlockable(true))
                                        {
                                            return true;
                                        }
                                    }
                                    // A flagged OR list with no unlockable entry, including an
                                    // empty one, rejects the card.
                                    return false;
                                }
                                return true;
                            }
                            return false;
                        }
                        return true;
                    }    
                }
                else
                {
                    return true;
                }
            }
            return false; 
        }

        /// <summary>
        /// Scans the queue for a deck-unlock notification about the same deck. Other notification
        /// types in the queue are skipped by the type test.
        /// </summary>
        public static bool ContainsNotification(this List<NotificationData> notificationQueue, UnlockDeckNotificationData notificationData)
        {
            foreach (NotificationData data in notificationQueue)
            {
                if (data is UnlockDeckNotificationData)
                {
                    UnlockDeckNotificationData unlockDeckData = (UnlockDeckNotificationData) data;
                    if (unlockDeckData.newlyUnlockedDeck == notificationData.newlyUnlockedDeck)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Two building-unlock notifications match when the deck type and deck level are equal and
        /// the building lists hold the same items in any order. Both lists are sorted before they
        /// are compared, so duplicates still count. For example, [B, A] matches [A, B], but [A, A,
        /// B] does not match [A, B].
        /// </summary>
        public static bool ContainsNotification(this List<NotificationData> notificationQueue, UnlockBuildingNotificationData notificationData)
        {
            foreach (NotificationData data in notificationQueue)
            {
                if (data is UnlockBuildingNotificationData)
                {
                    UnlockBuildingNotificationData unlockBuildingData = (UnlockBuildingNotificationData) data;
                    if (unlockBuildingData.deckType == notificationData.deckType && unlockBuildingData.deckLevel == notificationData.deckLevel)
                    {
                        if (unlockBuildingData.newlyUnlockedBuildings.OrderBy(x => x).SequenceEqual
                            (notificationData.newlyUnlockedBuildings.OrderBy(x => x)))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Keep-upgrade notifications are the same when their keep levels are equal; the other
        /// fields of the upgrade step are ignored.
        /// </summary>
        public static bool ContainsNotification(this List<NotificationData> notificationQueue, UpgradeKeepNotificationData notificationData)
        {
            foreach (NotificationData data in notificationQueue)
            {
                if (data is UpgradeKeepNotificationData)
                {
                    UpgradeKeepNotificationData upgradeKeepData = (UpgradeKeepNotificationData) data;
                    if (upgradeKeepData.keepUpgradeStep.keepLevel == notificationData.keepUpgradeStep.keepLevel)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Quest notifications match when the questObjective values are equal under the == operator
        /// of their type.
        /// </summary>
        public static bool ContainsNotification(this List<NotificationData> notificationQueue, QuestCompletedNotificationData notificationData)
        {
            foreach (NotificationData data in notificationQueue)
            {
                if (data is QuestCompletedNotificationData)
                {
                    QuestCompletedNotificationData questCompletedData = (QuestCompletedNotificationData) data;
                    if (questCompletedData.questObjective == notificationData.questObjective)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds one debug line for a placed building from its config entry and its grid cell, so
        /// the building type must exist in the config and the coordinates must resolve to a cell.
        /// The name part is passed through ExtendWidth(50) before the points, current biome and
        /// cell feature are appended, and the indentation prefix comes from Helper.
        /// </summary>
        public static string ToConsoleString(this BuiltBuilding builtBuilding, int indentation = 0)
        {
            Building building = Configurations._configs.buildings.GetBuildingByType(builtBuilding.buildingType);
            HexCell cell = Game.currentGame.hexGrid.GetCell(builtBuilding.coordinates);
            string output = Helper.GetIndentationStr(indentation) + building.BuildingName + " (Type: " + building.BuildingType + ")";
            return output.ExtendWidth(50) + 
                "Points: " + builtBuilding.points + " / Biome: " + cell.CurrentBiome + " / Previous Cell Feature: " + cell.FeatureType;
        }

        /// <summary>
        /// Prints only the indented name and type of an extra card; the extra's cell is looked up
        /// but is not part of the text.
        /// </summary>
        public static string ToConsoleString(this BuiltExtra extra, int indentation = 0)
        {
            ExtraCard extraCard = Configurations._configs.extraCards.GetExtraByType(extra.extraType);
            HexCell cell = Game.currentGame.hexGrid.GetCell(extra.coordinates);
            string output = Helper.GetIndentationStr(indentation) + extraCard.CardName + " (Type: " + extraCard.CardType + ")";
            return output;
        }

        /// <summary>
        /// Shortcut that searches by the cell's coordinates; the cell must not be null.
        /// </summary>
        public static BuiltBuilding? GetByHexCell(this List<BuiltBuilding> builtBuildings, HexCell cell)
        {
            return builtBuildings.GetByHexCellCoordinates(cell.Coordinates);
        }

        /// <summary>
        /// Linear search that returns the first building in list order whose coordinates equal the
        /// given ones, or null when none does.
        /// </summary>
        public static BuiltBuilding? GetByHexCellCoordinates(this List<BuiltBuilding> builtBuildings, HexCoordinates coords)
        {
            for (int i = 0; i < builtBuildings.Count; i++)
            {
                BuiltBuilding builtBuilding = builtBuildings[i];
                if (builtBuilding.coordinates.Equals(coords))
                {
                    return builtBuildings[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first building whose buildingId equals the id, using string equality, or
        /// null when none matches.
        /// </summary>
        public static BuiltBuilding? GetByID(this List<BuiltBuilding> builtBuildings, string id)
        {
            for (int i = 0; i < builtBuildings.Count; i++)
            {
                if (builtBuildings[i].buildingId.Equals(id))
                {
                    return builtBuildings[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Always returns a new list, empty when nothing matches, with matches kept in their
        /// original order. The input list is not changed.
        /// </summary>
        public static List<BuiltBuilding> GetAllByType(this List<BuiltBuilding> builtBuildings, BuildingType type)
        {
            List<BuiltBuilding> buildingsOfType = new List<BuiltBuilding>();
            for (int i = 0; i < builtBuildings.Count; i++)
            {
                if (builtBuildings[i].buildingType == type)
                {
                    buildingsOfType.Add(builtBuildings[i]);    
                }
            }
            return buildingsOfType;
        }

        /// <summary>
        /// Like GetAllByType, but a building also has to belong to the given player id.
        /// </summary>
        public static List<BuiltBuilding> GetAllOwnByType(this List<BuiltBuilding> builtBuildings, string playerId, BuildingType type)
        {
            List<BuiltBuilding> buildingsOfType = new List<BuiltBuilding>();
            for (int i = 0; i < builtBuildings.Count; i++)
            {
                if (builtBuildings[i].buildingType == type && builtBuildings[i].playerId.Equals(playerId))
                {
                    buildingsOfType.Add(builtBuildings[i]);    
                }
            }
            return buildingsOfType;
        }

        /// <summary>
        /// Compares the name with each building's configured BuildingName, not with anything stored
        /// on the placed building. A null or empty name returns an empty list at once. With
        /// caseSensitive false, both sides are lowered with ToLower, so "Farm" matches "farm". With
        /// the default true, only exact spelling matches.
        /// </summary>
        public static List<BuiltBuilding> GetAllByName(this List<BuiltBuilding> builtBuildings, string name, bool caseSensitive = true)
        {
            List<BuiltBuilding> buildingsOfType = new List<BuiltBuilding>();
            if (!string.IsNullOrEmpty(name))
            {
                for (int i = 0; i < builtBuildings.Count; i++)
                {
                    string current = Configurations._configs.buildings.GetBuildingByType(builtBuildings[i].buildingType).BuildingName;
                    string compare = name;
                    if (!caseSensitive)
                    {
                        current = current.ToLower();
                        compare = compare.ToLower();
                    }
                    if (current.Equals(compare))
                    {
                        buildingsOfType.Add(builtBuildings[i]);    
                    }
                }
            }
            return buildingsOfType;
        }

        /// <summary>
        /// Same name filter for extras, matched against each extra card's configured CardName. Each
        /// extra type must be present in the config.
        /// </summary>
        public static List<BuiltExtra> GetAllByName(this List<BuiltExtra> builtExtras, string name, bool caseSensitive = true)
        {
            List<BuiltExtra> buildingsOfType = new List<BuiltExtra>();
            if (!string.IsNullOrEmpty(name))
            {
                foreach (BuiltExtra extra in builtExtras)
                {
                    string current = Configurations._configs.extraCards.GetExtraByType(extra.extraType).CardName;
                    string compare = name;
                    if (!caseSensitive)
                    {
                        current = current.ToLower();
                        compare = compare.ToLower();
                    }
                    if (current.Equals(compare))
                    {
                        buildingsOfType.Add(extra);    
                    }
                }
            }
            return buildingsOfType;
        }

        /// <summary>
        /// Shortcut that searches merged buildings by the cell's center coordinates only, because
        /// formation cells are not checked by default.
        /// </summary>
        public static BuiltMergedBuilding? GetByHexCell(this List<BuiltMergedBuilding> builtMergedBuildings, HexCell cell)
        {
            return builtMergedBuildings.GetByHexCellCoordinates(cell.Coordinates);
        }

        /// <summary>
        /// Buildings are tried in list order. For each one, its center is compared first and then,
        /// when checkFormationCells is set, every coordinate of its formation. So an earlier
        /// building whose formation covers the coordinates wins over a later building centered on
        /// them. For example, if building 0 covers (1,2) in its formation and building 1 is
        /// centered at (1,2), building 0 is returned.
        /// </summary>
        public static BuiltMergedBuilding? GetByHexCellCoordinates(this List<BuiltMergedBuilding> builtMergedBuildings, HexCoordinates coords, bool checkFormationCells = false)
        {
            for (int i = 0; i < builtMergedBuildings.Count; i++)
            {
                BuiltMergedBuilding builtMergedBuilding = builtMergedBuildings[i];
                if (builtMergedBuilding.centerCoordinates.Equals(coords))
                {
                    return builtMergedBuildings[i];
                }
                else if (checkFormationCells)
                {
                    builtMergedBuilding = builtMergedBuildings[i];
                    HexCoordinates[] coordinates = builtMergedBuilding.GetHexCoordinates();
                    for (int j = 0; j < coordinates.Length; j++)
                    {
                        if (coordinates[j].Equals(coords))
                        {
                            return builtMergedBuildings[i];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first merged building whose mergedBuildingId equals the id, or null when
        /// none matches.
        /// </summary>
        public static BuiltMergedBuilding? GetByID(this List<BuiltMergedBuilding> builtMergedBuildings, string id)
        {
            for (int i = 0; i < builtMergedBuildings.Count; i++)
            {
                if (builtMergedBuildings[i].mergedBuildingId.Equals(id))
                {
                    return builtMergedBuildings[i];
                }
            }
            return null;
        }

        public static BuiltExtra? GetByHexCell(this List<BuiltExtra> builtExtras, HexCell cell)
        {
            return builtExtras.GetByHexCellCoordinates(cell.Coordinates);
        }

        /// <summary>
        /// Extras are matched on exact coordinates only, and the first match in list order is
        /// returned.
        /// </summary>
        public static BuiltExtra? GetByHexCellCoordinates(this List<BuiltExtra> builtExtras, HexCoordinates coords, bool checkFormationCells = false)
        {
            for (int i = 0; i < builtExtras.Count; i++)
            {
                BuiltExtra builtExtra = builtExtras[i];
                if (builtExtra.coordinates.Equals(coords))
                {
                    return builtExtras[i];
                }
            }
            return null;
        }

        // Map Markers

        public static PlacedMapMarker? GetByHexCell(this List<PlacedMapMarker> placedMarkers, HexCell cell)
        {
            return placedMarkers.GetByHexCellCoordinates(cell.Coordinates);
        }

        /// <summary>
        /// Map markers are matched on exact coordinates only, and the first match in list order is
        /// returned, or null.
        /// </summary>
        public static PlacedMapMarker? GetByHexCellCoordinates(this List<PlacedMapMarker> placedMarkers, HexCoordinates coords, bool checkFormationCells = false)
        {
            for (int i = 0; i < placedMarkers.Count; i++)
            {
                PlacedMapMarker placedMarker = placedMarkers[i];
                if (placedMarker.coordinates.Equals(coords))
                {
                    return placedMarkers[i];
                }
            }
            return null;
        }

        // Deterministics
        
        public static void TryAddWithCount(this List<Deterministics> deterministics, int enumValue, int count)
        {
            for (int i = 0; i < deterministics.Count; i++)
            {
                if (deterministics[i].enumValue == enumValue)
                {
                    return;
                }
            }
            deterministics.Add(new Deterministics()
            {
                enumValue = enumValue,
                count = count
            });
        }

        /// <summary>
        /// Replaces the count of an existing entry, or appends a new entry. The list element is
        /// assigned a new Deterministics rather than being edited in place.
        /// </summary>
        public static void SetCount(this List<Deterministics> deterministics, int enumValue, int count)
        {
            for (int i = 0; i < deterministics.Count; i++)
            {
                if (deterministics[i].enumValue == enumValue)
                {
                    deterministics[i] = new Deterministics()
                    {
                        enumValue = enumValue,
                        count = count
                    };
                    return;
                }
            }
            deterministics.Add(new Deterministics()
            {
                enumValue = enumValue,
                count = count
            });
        }

        /// <summary>
        /// Adds to an existing count, or creates the entry with the given count. For example, an
        /// entry for 7 holding 3 becomes 5 after AddCount(7, 2), and a missing value 9 is added
        /// with 2. A negative count lowers the total.
        /// </summary>
        public static void AddCount(this List<Deterministics> deterministics, int enumValue, int count)
        {
            for (int i = 0; i < deterministics.Count; i++)
            {
                if (deterministics[i].enumValue == enumValue)
                {
                    deterministics[i] = new Deterministics()
                    {
                        enumValue = enumValue,
                        count = deterministics[i].count + count
                    };
                    return;
                }
            }
            deterministics.Add(new Deterministics()
            {
                enumValue = enumValue,
                count = count
            });
        }

        /// <summary>
        /// Overwrites every existing count and adds no entries, so it does nothing on an empty
        /// list.
        /// </summary>
        public static void SetCountToAll(this List<Deterministics> deterministics, int count)
        {
            for (int i = 0; i < deterministics.Count; i++)
            {
                deterministics[i] = new Deterministics()
                {
                    enumValue = deterministics[i].enumValue,
                    count = count
                };
            }
        }

        /// <summary>
        /// A missing value gives 0, which cannot be told apart from an entry that stores 0.
        /// </summary>
        public static int GetCount(this List<Deterministics> deterministics, int enumValue)
        {
            for (int i = 0; i < deterministics.Count; i++)
            {
                if (deterministics[i].enumValue == enumValue)
                {
                    return deterministics[i].count;
                }
            }
            return 0;
        }

        // Basic Game Data Infos

        public static bool Equals(this BasicGameDataInfos info, BasicGameDataInfos otherInfo)
        {
            return info.filePath.Equals(otherInfo.filePath) 
                && info.name.Equals(otherInfo.name)
                && info.timestamp.Equals(otherInfo.timestamp)
                && info.gameMode == otherInfo.gameMode
                && info.seed.Equals(otherInfo.seed)
                && info.mapSize == otherInfo.mapSize
                && info.mapShape == otherInfo.mapShape
                && info.landscape == otherInfo.landscape;
        }

        /// <summary>
        /// Filters placed buildings by the GroundType of their configured building. The result is a
        /// new list in the original order.
        /// </summary>
        public static List<BuiltBuilding> GetBuiltBuildingsByGroundType(this List<BuiltBuilding> builtBuildings, GroundType type)
        {
            return builtBuildings.FindAll(building => Configurations._configs.buildings.GetBuildingByType(building.buildingType).GroundType == type);
        }

        /// <summary>
        /// Same ground-type filter for deck building stacks, looked up through each stack's
        /// buildingType.
        /// </summary>
        public static List<BuildingStack> GetDeckBuildingsByGroundType(this List<BuildingStack> deckBuildings, GroundType type)
        {
            return deckBuildings.FindAll(building => Configurations._configs.buildings.GetBuildingByType(building.buildingType).GroundType == type);
        }

        /// <summary>
        /// A feature type with no config entry counts as a non-blocker. IsFeature is defined as the
        /// opposite, so it reports true for such a type.
        /// </summary>
        public static bool IsBlocker(this HexCellFeature featureType)
        {
            MapFeature feature = Configurations._configs.mapFeatures.GetMapFeatureByType(featureType);
            if (feature == null)
            {
                return false;
            }
            return feature.IsBlocker;
        }

        public static bool IsFeature(this HexCellFeature featureType)
        {
            return !featureType.IsBlocker();
        }

        /// <summary>
        /// Gathers building, feature and biome influence rows for one sign, in that order. Only the
        /// building rows come back sorted, because the feature and biome builders leave their rows
        /// in table order.
        /// </summary>
        public static List<InfluenceInfo> GetInfluences(this Building building, LegendaryBuildingType legendaryBuildingType, 
            int sign, bool showOnlyUnlockedBuildings = false)
        {
            List<InfluenceInfo> combinedInfluenceInfos = new List<InfluenceInfo>();

            combinedInfluenceInfos.AddRange(building.GetBuildingInfluences(legendaryBuildingType, sign, showOnlyUnlockedBuildings));
            combinedInfluenceInfos.AddRange(building.GetFeatureInfluences(legendaryBuildingType, sign));
            combinedInfluenceInfos.AddRange(building.GetBiomeInfluences(legendaryBuildingType, sign));

            return combinedInfluenceInfos;
        }

        /// <summary>
        /// Collects the positive rows, then the negative rows, and then sorts the whole list by
        /// points from highest to lowest.
        /// </summary>
        public static List<InfluenceInfo> GetBuildingInfluences(this Building building, LegendaryBuildingType legendaryBuildingType, bool showOnlyUnlockedBuildings = false)
        {
            List<InfluenceInfo> influenceInfos = new List<InfluenceInfo>();
            influenceInfos.AddRange(GetBuildingInfluences(building, legendaryBuildingType, 1, showOnlyUnlockedBuildings));
            influenceInfos.AddRange(GetBuildingInfluences(building, legendaryBuildingType, -1, showOnlyUnlockedBuildings));
            return influenceInfos.OrderByDescending(x => x.points).ToList();
        }

        /// <summary>
        /// Turns the building's influence table into tooltip rows. A building shows only if the
        /// local player has unlocked it, or, when showOnlyUnlockedBuildings is false and the mode
        /// is not Challenge, if its deck is unlocked. With a legendary type, points are
        /// recalculated and compared with the no-legendary value; a difference marks the row and
        /// keeps it even when the table value is 0.
        /// </summary>
        public static List<InfluenceInfo> GetBuildingInfluences(this Building building, LegendaryBuildingType legendaryBuildingType, 
            int sign, bool showOnlyUnlockedBuildings = false)
        {
            List<InfluenceInfo> influenceInfos = new List<InfluenceInfo>();
            foreach (KeyValuePair<int, int> influenceData in building.GetBuildingInfluenceTable(legendaryBuildingType))
            {       
                if (influenceData.Key != (int) BuildingType.None)
                {
                    // Every non-None key in the table must resolve to a configured building,
                    // because its fields are read without a null check.
                    Building influencedBuilding = Configurations._configs.buildings.GetBuildingByType((BuildingType) influenceData.Key);
                    // The deck can be null for a building that is not in a deck, and later uses of
                    // it are guarded.
                    Deck deck = Configurations._configs.decks.GetDeckByType(influencedBuilding.MainBuildingInDeck);
                    bool buildingIsPlayerUnlocked = Game.currentGame.localPlayer.GetAllUnlockedBuildings().Contains(influencedBuilding.BuildingType);
                    bool buildingIsDeckUnlocked = false;
                    if (!showOnlyUnlockedBuildings)
                    {
                        if (deck != null && GameData.loadedData.GetCurrentGameMode() != GameMode.Challenge)
                        {
                            buildingIsDeckUnlocked = deck.IsUnlocked();
                        }
                    }
                    if (buildingIsDeckUnlocked || buildingIsPlayerUnlocked)
                    {
                        // The sign picks which table values qualify. Sign 0 takes every nonzero
                        // value, a positive sign takes values above 0, and a negative sign takes
                        // values below 0. Zero values go into the positive group only when a
                        // legendary type is given. The bucket follows the table value, not the
                        // recalculated points.
                        if ((sign == 0 && influenceData.Value != 0) || (sign > 0 && influenceData.Value > 0) || 
                            (sign < 0 && influenceData.Value < 0) || 
                            (sign > 0 && influenceData.Value == 0 && legendaryBuildingType != LegendaryBuildingType.None))
                        {
                            int influencePoints = influenceData.Value;
                            bool isDiffToHidden = false;
                            bool addInfluenceInfo = influenceData.Value != 0;
                            if (legendaryBuildingType != LegendaryBuildingType.None)
                            {
                                influencePoints = building.GetInfluencePointsForBuilding(legendaryBuildingType, (BuildingType) influenceData.Key);
                                int influencePointsToHidden = building.GetInfluencePointsForBuilding(LegendaryBuildingType.None, (BuildingType) influenceData.Key);
                                // Example: a table value of 0, legendary points of 2 and base
                                // points of 0 give a row showing 2, marked as differing. If both
                                // were 0, no row would be added.
                                isDiffToHidden = influencePoints != influencePointsToHidden;
                                addInfluenceInfo |= isDiffToHidden;
                            }
                            if (addInfluenceInfo)
                            {
                                string type = null;
                                // The deck's name is attached as the row type only when the player
                                // has not unlocked the building but its deck is unlocked;
                                // otherwise the type stays null.
                                if (!buildingIsPlayerUnlocked && deck != null && influencedBuilding.MainBuildingInDeck.IsUnlocked())
                                {
                                    type = deck.DeckLoca;
                                }
                                bool highlight = building.HasHighlightInfluencePointsForBuilding(legendaryBuildingType, (BuildingType) influenceData.Key);
                                influenceInfos.Add(new InfluenceInfo(InfluenceType.Building, influencedBuilding.BuildingLoca, 
                                    influencedBuilding.TooltipLoca, influencedBuilding.Image, influencePoints, highlight, 
                                    isDiffToHidden, buildingIsPlayerUnlocked, type));
                            }
                        }
                    }
                }
            }
            // This overload sorts its own result, so the combined overloads receive already-sorted
            // rows for each sign.
            influenceInfos = influenceInfos.OrderByDescending(x => x.points).ToList();
            return influenceInfos;
        }

        /// <summary>
        /// Both signs for merged buildings, positive first, then sorted by points from highest to
        /// lowest. The sign-specific overload does not sort.
        /// </summary>
        public static List<InfluenceInfo> GetMergedBuildingInfluences(this Building building, LegendaryBuildingType legendaryBuildingType, bool showOnlyUnlockedBuildings = false)
        {
            List<InfluenceInfo> influenceInfos = new List<InfluenceInfo>();
            influenceInfos.AddRange(GetMergedBuildingInfluences(building, legendaryBuildingType, 1, showOnlyUnlockedBuildings));
            influenceInfos.AddRange(GetMergedBuildingInfluences(building, legendaryBuildingType, -1, showOnlyUnlockedBuildings));
            return influenceInfos.OrderByDescending(x => x.points).ToList();
        }

        /// <summary>
        /// A merged building is shown if its glossary objective is completed, if the player has it
        /// as an extra unlocked merged building, or if every building in its formation is unlocked.
        /// An empty formation counts as all unlocked. Merged types missing from the config are
        /// skipped. The sign and legendary rules are the same as for buildings, and
        /// showOnlyUnlockedBuildings is not used here.
        /// </summary>
        public static List<InfluenceInfo> GetMergedBuildingInfluences(this Building building, LegendaryBuildingType legendaryBuildingType, 
            int sign, bool showOnlyUnlockedBuildings = false)
        {
            List<InfluenceInfo> influenceInfos = new List<InfluenceInfo>();
            foreach (KeyValuePair<int, int> influenceData in building.GetMergedBuildingInfluenceTable(legendaryBuildingType))
            {        
                if (influenceData.Key != (int) MergedBuildingType.None)
                {
                    MergedBuilding influencedBuilding = Configurations._configs.mergedBuildings.GetMergedBuildingByType((MergedBuildingType) influenceData.Key);
                    if (influencedBuilding != null)
                    {
                        bool isMergedBuildingGlossaryUnlocked = MetaProgression.IsObjectiveCompleted(influencedBuilding.GlossaryUnlockID);
                        bool isMergedBuildingPlayerUnlocked = Game.currentGame.localPlayer.GetAdditionalUnlockedMergedBuildings().Contains(influencedBuilding.MergedBuildingType);
                        bool areMergedBuildingBuildingsUnlocked = true;
                        List<BuildingType> buildingTypes = influencedBuilding.GetBuildingsInFormation();
                        foreach (BuildingType type in buildingTypes)
                        {
                            Building buildingCell = Configurations._configs.buildings.GetBuildingByType(type);
                            // The and-assignment checks every formation building, and a single
                            // locked building turns the flag false.
                            areMergedBuildingBuildingsUnlocked &= buildingCell.IsUnlocked();
                        }
                        if (isMergedBuildingGlossaryUnlocked || isMergedBuildingPlayerUnlocked || areMergedBuildingBuildingsUnlocked)
                        {
                            if ((sign == 0 && influenceData.Value != 0) || (sign > 0 && influenceData.Value > 0) || 
                                (sign < 0 && influenceData.Value < 0) || 
                                (sign > 0 && influenceData.Value == 0 && legendaryBuildingType != LegendaryBuildingType.None))
                            {
                                int influencePoints = influenceData.Value;
                                bool isDiffToHidden = false;
                                bool addInfluenceInfo = influenceData.Value != 0;
                                if (legendaryBuildingType != LegendaryBuildingType.None)
                                {
                                    influencePoints = building.GetInfluencePointsForMergedBuilding(legendaryBuildingType, (MergedBuildingType) influenceData.Key);
                                    int influencePointsToHidden = building.GetInfluencePointsForMergedBuilding(
                                        LegendaryBuildingType.None, (MergedBuildingType) influenceData.Key);
                                    isDiffToHidden = influencePoints != influencePointsToHidden;
                                    addInfluenceInfo |= isDiffToHidden;
                                }
                                if (addInfluenceInfo)
                                {
                                    // The row's unlocked flag counts only the glossary and player
                                    // unlocks. A merged building shown only because all its
                                    // buildings are unlocked is still marked as not unlocked.
                                    bool unlocked = isMergedBuildingGlossaryUnlocked || isMergedBuildingPlayerUnlocked;
                                    bool highlight = building.HasHighlightInfluencePointsForMergedBuilding(legendaryBuildingType, (MergedBuildingType) influenceData.Key);
                                    influenceInfos.Add(new InfluenceInfo(InfluenceType.MergedBuilding, influencedBuilding.MergedBuildingLoca, 
                                        influencedBuilding.TooltipLoca, influencedBuilding.Image, influencePoints, highlight, isDiffToHidden, unlocked));
                                }
                            }
                        }
                    }
                }
            }
            return influenceInfos;
        }

        /// <summary>
        /// Feature rows for both signs, positive first; they are not sorted.
        /// </summary>
        public static List<InfluenceInfo> GetFeatureInfluences(this Building building, LegendaryBuildingType legendaryBuildingType)
        {
            List<InfluenceInfo> influenceInfos = new List<InfluenceInfo>();
            influenceInfos.AddRange(GetFeatureInfluences(building, legendaryBuildingType, 1));
            influenceInfos.AddRange(GetFeatureInfluences(building, legendaryBuildingType, -1));
            return influenceInfos;
        }

        /// <summary>
        /// Feature influences need no unlock check, so every row is marked unlocked. The sign and
        /// legendary rules match the building version. Each non-None feature key in the table must
        /// have a map-feature config entry, because its type and image are read from it.
        /// </summary>
        public static List<InfluenceInfo> GetFeatureInfluences(this Building building, LegendaryBuildingType legendaryBuildingType, int sign)
        {
            List<InfluenceInfo> influenceInfos = new List<InfluenceInfo>();
            foreach (KeyValuePair<int, int> influenceData in building.GetFeatureInfluenceTable(legendaryBuildingType))
            {       
                if (influenceData.Key != (int) HexCellFeature.None)
                {
                    if ((sign == 0 && influenceData.Value != 0) || (sign > 0 && influenceData.Value > 0) || 
                        (sign < 0 && influenceData.Value < 0) || 
                        (sign > 0 && influenceData.Value == 0 && legendaryBuildingType != LegendaryBuildingType.None))
                    {
                        int influencePoints = influenceData.Value;
                        bool isDiffToHidden = false;
                        bool addInfluenceInfo = influenceData.Value != 0;
                        if (legendaryBuildingType != LegendaryBuildingType.None)
                        {
                            influencePoints = building.GetInfluencePointsForMapFeature(legendaryBuildingType, (HexCellFeature) influenceData.Key);
                            int influencePointsToHidden = building.GetInfluencePointsForMapFeature(
                                    LegendaryBuildingType.None, (HexCellFeature) influenceData.Key);
                            isDiffToHidden = influencePoints != influencePointsToHidden;
                            addInfluenceInfo |= isDiffToHidden;
                        }
                        if (addInfluenceInfo)
                        {
                            MapFeature mapFeature = Configurations._configs.mapFeatures.GetMapFeatureByType((HexCellFeature) influenceData.Key);
                            bool highlight = building.HasHighlightInfluencePointsForMapFeature(legendaryBuildingType, (HexCellFeature) influenceData.Key);

                            influenceInfos.Add(new InfluenceInfo(InfluenceType.Feature, Helper.ToLocaId(mapFeature.FeatureType), 
                                Helper.ToTooltipLocaId(mapFeature.FeatureType), mapFeature.Image, influencePoints, highlight, isDiffToHidden, true));
                        }
                    }
                }
            }
            return influenceInfos;
        }

        /// <summary>
        /// Biome rows for both signs, positive first; they are not sorted.
        /// </summary>
        public static List<InfluenceInfo> GetBiomeInfluences(this Building building, LegendaryBuildingType legendaryBuildingType)
        {
            List<InfluenceInfo> influenceInfos = new List<InfluenceInfo>();
            influenceInfos.AddRange(GetBiomeInfluences(building, legendaryBuildingType, 1));
            influenceInfos.AddRange(GetBiomeInfluences(building, legendaryBuildingType, -1));
            return influenceInfos;
        }

        /// <summary>
        /// Biome influences follow the same sign and legendary rules as features. They are always
        /// marked unlocked, and each non-None biome key must resolve to a biome config.
        /// </summary>
        public static List<InfluenceInfo> GetBiomeInfluences(this Building building, LegendaryBuildingType legendaryBuildingType, int sign)
        {
            List<InfluenceInfo> influenceInfos = new List<InfluenceInfo>();
            foreach (KeyValuePair<int, int> influenceData in building.GetBiomeInfluenceTable(legendaryBuildingType))
            {       
                if (influenceData.Key != (int) HexCellBiome.None)
                {
                    if ((sign == 0 && influenceData.Value != 0) || (sign > 0 && influenceData.Value > 0) || 
                        (sign < 0 && influenceData.Value < 0) || 
                        (sign > 0 && influenceData.Value == 0 && legendaryBuildingType != LegendaryBuildingType.None))
                    {
                        int influencePoints = influenceData.Value;
                        bool isDiffToHidden = false;
                        bool addInfluenceInfo = influenceData.Value != 0;
                        if (legendaryBuildingType != LegendaryBuildingType.None)
                        {
                            influencePoints = building.GetInfluencePointsForMapBiome(legendaryBuildingType, (HexCellBiome) influenceData.Key);
                            int influencePointsToHidden = building.GetInfluencePointsForMapBiome(
                                    LegendaryBuildingType.None, (HexCellBiome) influenceData.Key);
                            isDiffToHidden = influencePoints != influencePointsToHidden;
                            addInfluenceInfo |= isDiffToHidden;
                        }
                        if (addInfluenceInfo)
                        {
                            MapBiome mapBiome = Configurations._configs.mapBiomes.GetBiomeByType((HexCellBiome) influenceData.Key);
                            bool highlight = building.HasHighlightInfluencePointsForMapBiome(legendaryBuildingType, (HexCellBiome) influenceData.Key);

                            influenceInfos.Add(new InfluenceInfo(InfluenceType.Biome, Helper.ToLocaId(mapBiome.BiomeType), 
                                Helper.ToTooltipLocaId(mapBiome.BiomeType), mapBiome.Image, influencePoints, highlight, isDiffToHidden, true));
                        }
                    }
                }
            }
            return influenceInfos;
        }

        /// <summary>
        /// Finds a deck-unlock notification for the same deck by casting each entry. A failed cast
        /// throws, and the empty catch swallows it and moves on to the next entry. The answer
        /// matches ContainsNotification for deck unlocks.
        /// </summary>
        public static bool ContainsData(this List<NotificationData> notifications, UnlockDeckNotificationData data)
        {
            foreach (NotificationData notification in notifications)
            {
                try
                {
                    UnlockDeckNotificationData deckUnlockData = (UnlockDeckNotificationData) notification;
                    if (deckUnlockData.newlyUnlockedDeck == data.newlyUnlockedDeck)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    // .. was just a test for another data type and will be caught - ignored
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike ContainsNotification, building-unlock entries match on deck type, deck level and
        /// the number of unlocked buildings only. For example, lists {A, B} and {C, D} at the same
        /// deck and level count as already contained.
        /// </summary>
        public static bool ContainsData(this List<NotificationData> notifications, UnlockBuildingNotificationData data)
        {
            foreach (NotificationData notification in notifications)
            {
                try
                {
                    UnlockBuildingNotificationData buildingUnlockData = (UnlockBuildingNotificationData) notification;
                    if (buildingUnlockData.deckType == data.deckType && buildingUnlockData.deckLevel == data.deckLevel &&
                        buildingUnlockData.newlyUnlockedBuildings.Count == data.newlyUnlockedBuildings.Count)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    // .. was just a test for another data type and will be caught - ignored
                }
            }
            return false;
        }

        /// <summary>
        /// A formation on the map is a duplicate when its center cell is the same object under ==,
        /// its rotation is equal, and its formation passes IsEqualTo.
        /// </summary>
        public static bool ContainsFormation(this List<MergedBuildingFormationOnMap> formationsOnMap, MergedBuildingFormationOnMap formationOnMap)
        {
            foreach (MergedBuildingFormationOnMap testFormationOnMap in formationsOnMap)
            {
                if (testFormationOnMap.centerCell == formationOnMap.centerCell 
                    && testFormationOnMap.rotationDirection.Equals(formationOnMap.rotationDirection)
                    && testFormationOnMap.formation.IsEqualTo(formationOnMap.formation))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any formation in the list is equal under MergedBuildingFormation.IsEqualTo.
        /// </summary>
        public static bool ContainsFormation(this List<MergedBuildingFormation> formations, MergedBuildingFormation formation)
        {
            foreach (MergedBuildingFormation testFormation in formations)
            {
                if (testFormation.IsEqualTo(formation))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same scan as ContainsFormation, but using the looser IsSimilarTo comparison.
        /// </summary>
        public static bool ContainsSimilarFormation(this List<MergedBuildingFormation> formations, MergedBuildingFormation formation)
        {
            foreach (MergedBuildingFormation testFormation in formations)
            {
                if (testFormation.IsSimilarTo(formation))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds placements of a merged building that involve hexCell. For every rotated formation,
        /// hexCell and each of its neighbors are tried as the formation's center, so hexCell can
        /// sit in the middle or on the rim. The center element must match the candidate center.
        /// Each outer element that matches its neighbor is copied into the detected formation, and
        /// a mismatch leaves that slot at its default without rejecting the candidate. The result
        /// holds placements without duplicates and is empty for an invalid cell.
        /// </summary>
        public static List<MergedBuildingFormationOnMap> GetAllElementsInMergedBuildingShape(this HexCell hexCell, MergedBuilding possibleMergedBuilding)
        {
            List<MergedBuildingFormationOnMap> formationsOnMap = new List<MergedBuildingFormationOnMap>();

            // if center cell valid at all ?!?
            if (hexCell != null && (!(hexCell.BuildingType == BuildingType.None && hexCell.BlockerType == HexCellFeature.None)
                || Configurations._configs.mergedBuildings.ValidBlockersForMBFormations.Contains(hexCell.BlockerType)))
            {
                // fill up collection with cells to use as center cell
                List<HexCell> formationCells = new List<HexCell>()
                {
                    hexCell
                };
                // Neighbor slots can be null at the map edge, which is why each candidate center
                // is checked for null before use.
                formationCells.AddRange(hexCell.neighbors.ToList());

                foreach (MergedBuildingFormation rotatedFormation in possibleMergedBuilding.GetRotatedFormations())
                {
                    foreach (HexCell formationCell in formationCells)
                    {
                        if (formationCell != null)
                        {
                            // The center element comes from the unrotated formation, because
                            // rotation only changes the outer ring.
                            MergedBuildingFormationElement centerElementInFormation = possibleMergedBuilding.Formation.centerElement;
                            if (centerElementInFormation.isEmpty || 
                                centerElementInFormation.IsBuilding(formationCell.BuildingType) || centerElementInFormation.IsBlocker(formationCell.BlockerType))
                            {
                                MergedBuildingFormation formationOfDetectedMergedBuilding = new MergedBuildingFormation();
                                formationOfDetectedMergedBuilding.centerElement = new MergedBuildingFormationElement(centerElementInFormation);

                                bool validNeighborEdges = true;
                                // The placement is kept only if hexCell is the candidate center
                                // itself or is found among the candidate's six neighbors during
                                // the loop.
                                bool centerCellFound = formationCell == hexCell;
                                for (int i = 0; i < 6; i++)
                                {
                                    // Index of the previous direction around the hexagon, wrapping
                                    // at the ends. For example, i = 0 gives 5 and i = 3 gives 2.
                                    int prevElementIndex = (i + 6 - 1) % 6;
                                    MergedBuildingFormationElement otherElementInFormation = rotatedFormation.outerElements[i];
                                    HexCell neighborCell = formationCell.GetNeighbor((HexDirection) i);
                                    centerCellFound |= neighborCell == hexCell;
                                    if (otherElementInFormation.isEmpty || (neighborCell != null &&
                                        (otherElementInFormation.IsBuilding(neighborCell.BuildingType) || otherElementInFormation.IsBlocker(neighborCell.BlockerType))))
                                    {
                                        if (!otherElementInFormation.isEmpty)
                                        {
                                            // A matched outer element must not be cut off from the
                                            // center by a cliff or river edge. Any such edge
                                            // clears validNeighborEdges for the whole placement.
                                            HexEdgeType edgeType = formationCell.GetEdgeType(neighborCell);
                                            validNeighborEdges &= edgeType != HexEdgeType.Cliff && edgeType != HexEdgeType.River;
                                            // The edge between this neighbor and the one in the
                                            // previous direction is also checked, but only when
                                            // that previous cell exists and the previous element
                                            // is accepted by IsValidElement. For example, at i = 2
                                            // the edge between the neighbors in directions 1 and 2
                                            // is tested.
                                            if (formationCell.GetNeighbor((HexDirection) prevElementIndex) != null &&
                                                Configurations._configs.mergedBuildings.ValidBlockersForMBFormations.IsValidElement(rotatedFormation.outerElements[prevElementIndex]))
                                            {
                                                HexEdgeType secondEdgeType = formationCell.GetNeighbor((HexDirection) prevElementIndex).GetEdgeType(neighborCell);
                                                validNeighborEdges &= secondEdgeType != HexEdgeType.Cliff && secondEdgeType != HexEdgeType.River;
                                            }
                                        }
                                        // Recording a slot uses exact type equality, while the
                                        // match above uses IsBuilding and IsBlocker. If those
                                        // accept more than exact equality, such a neighbor still
                                        // counts for the edge checks but leaves its slot unset.
                                        if (otherElementInFormation.isEmpty || // will take the outer element as reference for the detected formation
                                            (neighborCell != null && (neighborCell.BuildingType == otherElementInFormation.buildingType || neighborCell.BlockerType == otherElementInFormation.blockerType)))
                                        {
                                            formationOfDetectedMergedBuilding.outerElements[i] = new MergedBuildingFormationElement(otherElementInFormation);
                                        }
                                    }
                                }

                                if (centerCellFound && validNeighborEdges)
                                {
                                    // only ONE cell per formation is enough
                                    MergedBuildingFormationOnMap formationOnMap = new MergedBuildingFormationOnMap()
                                    {
                                        centerCell = formationCell, 
                                        rotationDirection = rotatedFormation.rotation,
                                        formation = formationOfDetectedMergedBuilding
                                    };
                                    // Deduplicates by center cell, rotation and detected
                                    // formation, because neighboring candidate centers can produce
                                    // the same placement.
                                    if (!formationsOnMap.ContainsFormation(formationOnMap))
                                    {
                                        formationsOnMap.Add(formationOnMap);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return formationsOnMap;
        }

        /// <summary>
        /// Looks up a count by the building type's integer value. It returns 0 when there is no
        /// entry, just as GetCount does.
        /// </summary>
        public static int GetBuildingDeterministicsValueByBuildingType(this List<Deterministics> buildingDeterministics, BuildingType type)
        {
            for (int i = 0; i < buildingDeterministics.Count; i++)
            {
                if ((int) type == buildingDeterministics[i].enumValue)
                {
                    return buildingDeterministics[i].count;
                }
            }
            return 0;
        }

        /// <summary>
        /// A variant that is not meta-unlockable is always allowed, and an unlockable one with no
        /// UnlockID is never allowed. A multiplayer client that is not the host goes by the host's
        /// objective list: it is allowed only when the host's matching objective is Completed, and
        /// false when there is no match. Host and single-player games check the local
        /// MetaProgression objective state.
        /// </summary>
        public static bool IsNotMetaUnlockableOrMetaUnlocked(this MapFeatureVariant variant)
        {
            if (!variant.IsUnlockable)
            {
                return true;
            }
            if(string.IsNullOrEmpty(variant.UnlockID))
            {
                return false;   
            }
            if (GameData.loadedData.IsCurrentGameModeMultiplayer() && !Game.currentGame.localPlayer.GetPlayerIsHost())
            {
                List<ObjectiveData> hostData = Game.currentGame.localPlayer.GetHostMetaUnlockIDs();
                for (int i = 0; i < hostData.Count; i++)
                {
                    if (hostData[i].uniqueID == variant.UnlockID)
                    {
                        return hostData[i].state == GameEventState.Completed;
                    }
                }
                return false;
            }
            return !variant.IsUnlockable || MetaProgression.GetObjectiveData(variant.UnlockID).state == GameEventState.Completed;
        }

        /// <summary>
        /// Returns a new list of the allowed variants in their original order.
        /// </summary>
        public static List<MapFeatureVariant> GetAllNotMetaUnlockableOrMetaUnlocked(this List<MapFeatureVariant> variants)
        {
            List<MapFeatureVariant> output = new List<MapFeatureVariant>();
            for (int i = 0; i < variants.Count; i++)
            {
                if (variants[i].IsNotMetaUnlockableOrMetaUnlocked())
                {
                    output.Add(variants[i]);
                }
            }
            return output;
        }

        /// <summary>
        /// Same gate for building prefabs, but it always uses the local meta progression, even for
        /// a multiplayer client that is not the host.
        /// </summary>
        public static bool IsNotMetaUnlockableOrMetaUnlocked(this Building.WeightedPrefab prefab)
        {
            if (!prefab.IsUnlockable)
            {
                return true;
            }
            if (string.IsNullOrEmpty(prefab.UnlockID))
            {
                return false;   
            }
            return MetaProgression.GetObjectiveData(prefab.UnlockID).state == GameEventState.Completed;
        }

        /// <summary>
        /// Same local-only meta gate for merged-building prefabs.
        /// </summary>
        public static bool IsNotMetaUnlockableOrMetaUnlocked(this WeightedMBPrefab prefab)
        {
            if (!prefab.IsUnlockable)
            {
                return true;
            }
            if (string.IsNullOrEmpty(prefab.UnlockID))
            {
                return false;   
            }
            return MetaProgression.GetObjectiveData(prefab.UnlockID).state == GameEventState.Completed;
        }

        /// <summary>
        /// Returns a new list of the allowed merged-building prefabs in their original order.
        /// </summary>
        public static List<WeightedMBPrefab> GetAllNotMetaUnlockableOrMetaUnlocked(this List<WeightedMBPrefab> prefabs)
        {
            List<WeightedMBPrefab> output = new List<WeightedMBPrefab>();
            for (int i = 0; i < prefabs.Count; i++)
            {
                if (prefabs[i].IsNotMetaUnlockableOrMetaUnlocked())
                {
                    output.Add(prefabs[i]);
                }
            }
            return output;
        }

        /// <summary>
        /// Weighted random pick among allowed prefabs. Each allowed index is added once per unit of
        /// its weight, and one entry is drawn with Helper.RandomRange. For weights [2, locked, 3],
        /// the pool is [0, 0, 2, 2, 2], so index 2 has three entries to index 0's two. A list of
        /// one prefab, or a pool left empty by locks or weights of zero or less, gives 0, even if
        /// prefab 0 is locked.
        /// </summary>
        public static int GetRandomUnlockedPrefabIndex(this List<WeightedMBPrefab> prefabs)
        {
            List<int> indices = new List<int>();
            if (prefabs.Count > 1)
            {
                for (int i = 0; i < prefabs.Count; i++)
                {
                    if (prefabs[i].IsNotMetaUnlockableOrMetaUnlocked())
                    {
                        for (int j = 0; j < prefabs[i].weight; j++)
                        {
                            indices.Add(i);
                        }
                    }
                }
                if (indices.Count > 0)
                {
                    return indices[Helper.RandomRange(0, indices.Count)];
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns a new list of the allowed building prefabs in their original order.
        /// </summary>
        public static List<Building.WeightedPrefab> GetAllNotMetaUnlockableOrMetaUnlocked(this List<Building.WeightedPrefab> prefabs)
        {
            List<Building.WeightedPrefab> output = new List<Building.WeightedPrefab>();
            for (int i = 0; i < prefabs.Count; i++)
            {
                if (prefabs[i].IsNotMetaUnlockableOrMetaUnlocked())
                {
                    output.Add(prefabs[i]);
                }
            }
            return output;
        }

        /// <summary>
        /// Returns the positions of the allowed prefabs instead of the prefabs, so callers can
        /// index into the original list. For example, if only prefabs 0 and 2 pass, the result is
        /// [0, 2].
        /// </summary>
        public static List<int> GetAllNotMetaUnlockableOrMetaUnlockedIndices(this List<Building.WeightedPrefab> prefabs)
        {
            List<int> output = new List<int>();
            for (int i = 0; i < prefabs.Count; i++)
            {
                if (prefabs[i].IsNotMetaUnlockableOrMetaUnlocked())
                {
                    output.Add(i);
                }
            }
            return output;
        }

        /// <summary>
        /// Meta gate for extra cards using local meta progression only. A card that is not
        /// unlockable passes, an unlockable card with an empty UnlockID fails, and otherwise its
        /// objective must be Completed.
        /// </summary>
        public static bool IsNotMetaUnlockableOrMetaUnlocked(this ExtraCard extra)
        {
            if (!extra.IsUnlockable)
            {
                return true;
            }
            if(string.IsNullOrEmpty(extra.UnlockID))
            {
                return false;   
            }
            return !extra.IsUnlockable || MetaProgression.GetObjectiveData(extra.UnlockID).state == GameEventState.Completed;
        }
    }
}
