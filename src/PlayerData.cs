/*
 * Holds one player's full state as plain serializable fields: identity, points and deck
 * thresholds, level values, the cards, buildings and decks offered or unlocked, game-over state,
 * stats, notifications, several Deterministics lists, objectives, turn data and per-game data.
 * There are three constructors: a default one that gives every list an empty instance, a copy
 * constructor, and one that takes every field. The two copying constructors differ in depth. The
 * copy constructor gives every list its own List instance, while the field constructor copies only
 * the first group of lists and stores the rest as passed.
 */
using System;
using System.Collections.Generic;
using Mirror;
using Steamworks;
using TerraScape.Configs;
using TerraScape.Networking;
using TerraScape.Objectives;
using TerraScape.TickSystem;
using UnityEngine;
using static TerraScape.Networking.NetworkPlayer;

namespace TerraScape.Gameplay
{
    [System.Serializable]
    public class PlayerData
    {
        public string playerId;
        public ulong steamId;
        public string steamName;
        public int currentPoints;
        public int previousDeckThreshhold;
        public int currentDeckThreshhold;
        public int currentLevel;
        public int currentKeepLevel;
        public int previousKeepLevel;
        public List<BuildingStack> currentSelectableBuildings;
        public List<CardStack> currentSelectableExtraCards;
        public List<DeckType> currentSelectableDecks;
        public List<CardStack> currentSelectableExtraCardStacks;
        public GameOverState gameOverState;
        public bool hasDeckChoice;
        public List<DeckLevel> deckLevels;
        public List<DeckType> unlockedDecks;
        public List<BuildingType> newlyUnlockedBuildings;
        public List<DeckType> newlyUnlockedDecks;
        public List<BuildingType> allUnlockedBuildings;
        public List<BuildingType> allPlacedBuildings;
        public List<MergedBuildingType> additionalUnlockedMergedBuildings;
        public GameStats gameStats;
        public List<NotificationEntryData> notificationEntryDatas;
        public List<Deterministics> deckDeterministics;
        public List<Deterministics> deckBudgetDeterministics;
        public List<Deterministics> buildingDeterministics;
        public List<Deterministics> extraCategoryDeterministics;
        public List<Deterministics> extraDeterministics;
        public List<ObjectiveData> objectives;
        public TurnData turnData;
        public PlayerGameData playerGameData;
        /// <summary>
        /// Every constructor overwrites this initializer: the default one computes a hash string,
        /// and the other two take the value as given.
        /// </summary>
        public string pteranodon = "";

        /// <summary>
        /// The default constructor does not set this, so a new player starts with false; the other
        /// two constructors carry the value over.
        /// </summary>
        public bool isCheating;

        /// <summary>
        /// Gives every list an empty instance so callers can add to them without null checks.
        /// isCheating is the only field this constructor leaves at its language default.
        /// </summary>
        public PlayerData()
        {
            this.playerId = "";
            this.steamId = 0;
            this.steamName = "";
            this.currentPoints = 0;
            this.previousDeckThreshhold = 0;
            this.currentDeckThreshhold = 0;
            this.currentLevel = 0;
            this.currentKeepLevel = -1;
            this.previousKeepLevel = -1;
            this.currentSelectableBuildings = new List<BuildingStack>();
            this.currentSelectableExtraCards = new List<CardStack>();
            this.currentSelectableDecks = new List<DeckType>();
            this.currentSelectableExtraCardStacks = new List<CardStack>();
            this.gameOverState = GameOverState.running;
            this.hasDeckChoice = false;
            this.unlockedDecks = new List<DeckType>();
            this.deckLevels = new List<DeckLevel>();
            this.newlyUnlockedBuildings = new List<BuildingType>();
            this.newlyUnlockedDecks = new List<DeckType>();
            this.allUnlockedBuildings = new List<BuildingType>();
            this.allPlacedBuildings = new List<BuildingType>();
            this.additionalUnlockedMergedBuildings = new List<MergedBuildingType>();

            this.gameStats = new GameStats(true);
            this.notificationEntryDatas = new List<NotificationEntryData>();
            this.deckDeterministics = new List<Deterministics>();
            this.deckBudgetDeterministics = new List<Deterministics>();
            this.buildingDeterministics = new List<Deterministics>();
            this.extraCategoryDeterministics = new List<Deterministics>();
            this.extraDeterministics = new List<Deterministics>();
            this.objectives = new List<ObjectiveData>();
            // default() gives a zeroed value for a struct type and null for a class type, so
            // whether turnData and playerGameData hold usable objects here depends on how those
            // types are declared.
            this.turnData = default(TurnData);
            this.playerGameData = default(PlayerGameData);

            // Hashes currentPoints times GameData.pteranodonMultiplier with Unity's Hash128 and
            // keeps the string form. Because currentPoints was set to 0 above, the hashed input
            // here is 0 whatever the multiplier is.
            Hash128 newHash = Hash128.Compute(currentPoints * GameData.pteranodonMultiplier);
            pteranodon = newHash.ToString();
        }

        /// <summary>
        /// Creates a copy
        /// </summary>
        /// <param name="player"></param>
        public PlayerData(PlayerData player)
        {
            // A null player throws NullReferenceException here, and a null list inside player
            // throws ArgumentNullException from the List constructor below.
            playerId = player.playerId;
            steamId = player.steamId;
            steamName = player.steamName;
            currentPoints = player.currentPoints;
            previousDeckThreshhold = player.previousDeckThreshhold;
            currentDeckThreshhold = player.currentDeckThreshhold;
            currentLevel = player.currentLevel;
            currentKeepLevel = player.currentKeepLevel;
            previousKeepLevel = player.previousKeepLevel;
            // Each list becomes a new List holding the same elements, so adding or removing
            // entries on the copy leaves the source's lists as they were. The elements themselves
            // get no per-element clone call.
            currentSelectableBuildings = new List<BuildingStack>(player.currentSelectableBuildings);
            currentSelectableExtraCards = new List<CardStack>(player.currentSelectableExtraCards);
            currentSelectableDecks = new List<DeckType>(player.currentSelectableDecks);
            currentSelectableExtraCardStacks = new List<CardStack>(player.currentSelectableExtraCardStacks);
            gameOverState = player.gameOverState;
            hasDeckChoice = player.hasDeckChoice;
            unlockedDecks = new List<DeckType>(player.unlockedDecks);
            deckLevels = new List<DeckLevel>(player.deckLevels);
            newlyUnlockedBuildings = new List<BuildingType>(player.newlyUnlockedBuildings);
            newlyUnlockedDecks = new List<DeckType>(player.newlyUnlockedDecks);
            additionalUnlockedMergedBuildings = new List<MergedBuildingType>(player.additionalUnlockedMergedBuildings);
            allUnlockedBuildings = new List<BuildingType>(player.allUnlockedBuildings);
            allPlacedBuildings = new List<BuildingType>(player.allPlacedBuildings);
            // Unlike turnData and playerGameData below, gameStats is assigned directly without a
            // copy constructor, so if GameStats is a class the copy and the source share one stats
            // object.
            gameStats = player.gameStats;
            notificationEntryDatas = new List<NotificationEntryData>(player.notificationEntryDatas);
            deckDeterministics = new List<Deterministics>(player.deckDeterministics);
            deckBudgetDeterministics = new List<Deterministics>(player.deckBudgetDeterministics);
            buildingDeterministics = new List<Deterministics>(player.buildingDeterministics);
            extraCategoryDeterministics = new List<Deterministics>(player.extraCategoryDeterministics);
            extraDeterministics = new List<Deterministics>(player.extraDeterministics);
            objectives = new List<ObjectiveData>(player.objectives);
            turnData = new TurnData(player.turnData);
            playerGameData = new PlayerGameData(player.playerGameData);
            // Copied as stored, not recomputed from currentPoints.
            pteranodon = player.pteranodon;
            isCheating = player.isCheating;
        }

        /// <summary>
        /// Arguments map one-to-one to fields. Several parameters share a type
        /// (List&lt;DeckType&gt;, List&lt;BuildingType&gt;, List&lt;Deterministics&gt;), so a
        /// swapped argument still compiles; passing them by name guards the order.
        /// </summary>
        public PlayerData(string playerId, ulong steamId, string steamName, int currentPoints, int previousDeckThreshhold, int currentDeckThreshhold, int currentLevel, int currentKeepLevel, int previousKeepLevel, List<BuildingStack> currentSelectableBuildings, List<CardStack> currentSelectableExtraCards, List<DeckType> currentSelectableDecks, List<CardStack> currentSelectableExtraCardStacks, GameOverState gameOverState, bool hasDeckChoice, List<DeckType> unlockedDecks, List<DeckLevel> deckLevels, List<BuildingType> newlyUnlockedBuildings, List<DeckType> newlyUnlockedDecks, List<BuildingType> allUnlockedBuildings, List<BuildingType> allPlacedBuildings, List<MergedBuildingType> additionalUnlockedMergedBuildings, GameStats gameStats, List<NotificationEntryData> notificationEntryDatas, List<Deterministics> deckDeterministics, List<Deterministics> deckBudgetDeterministics, List<Deterministics> buildingDeterministics, List<Deterministics> extraCategoryDeterministics, List<Deterministics> extraDeterministics, List<ObjectiveData> objectives, TurnData turnData, PlayerGameData playerGameData, string pteranodon, bool isCheating)
        {
            this.playerId = playerId;
            this.steamId = steamId;
            this.steamName = steamName;
            this.currentPoints = currentPoints;
            this.previousDeckThreshhold = previousDeckThreshhold;
            this.currentDeckThreshhold = currentDeckThreshhold;
            this.currentLevel = currentLevel;
            this.currentKeepLevel = currentKeepLevel;
            this.previousKeepLevel = previousKeepLevel;
            // These list arguments are copied into new List instances, so a null for any of them
            // throws ArgumentNullException.
            this.currentSelectableBuildings = new List<BuildingStack>(currentSelectableBuildings);
            this.currentSelectableExtraCards = new List<CardStack>(currentSelectableExtraCards);
            this.currentSelectableDecks = new List<DeckType>(currentSelectableDecks);
            this.currentSelectableExtraCardStacks = new List<CardStack>(currentSelectableExtraCardStacks);
            this.gameOverState = gameOverState;
            this.hasDeckChoice = hasDeckChoice;
            this.unlockedDecks = new List<DeckType>(unlockedDecks);
            this.deckLevels = new List<DeckLevel>(deckLevels);
            this.newlyUnlockedBuildings = new List<BuildingType>(newlyUnlockedBuildings);
            this.additionalUnlockedMergedBuildings = new List<MergedBuildingType>(additionalUnlockedMergedBuildings);
            this.newlyUnlockedDecks = new List<DeckType>(newlyUnlockedDecks);
            this.allUnlockedBuildings = new List<BuildingType>(allUnlockedBuildings);
            this.allPlacedBuildings = new List<BuildingType>(allPlacedBuildings);
            this.gameStats = gameStats;
            // From here on the lists are stored by reference: the new object and the caller share
            // them, changes through either are seen by both, and null is accepted.
            this.notificationEntryDatas = notificationEntryDatas;
            this.deckDeterministics = deckDeterministics;
            this.deckBudgetDeterministics = deckBudgetDeterministics;
            this.buildingDeterministics = buildingDeterministics;
            this.extraCategoryDeterministics = extraCategoryDeterministics;
            this.extraDeterministics = extraDeterministics;
            this.objectives = objectives;
            // turnData and playerGameData go through their copy constructors, unlike gameStats,
            // which is stored as passed.
            this.turnData = new TurnData(turnData);
            this.playerGameData = new PlayerGameData(playerGameData);
            this.pteranodon = pteranodon;
            this.isCheating = isCheating;
        }
    }
}
