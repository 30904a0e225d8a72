/*
 * Adds a partial of the Game component that places an extra card's spawn feature on a hex cell,
 * plus a static GameHelper of helpers for deck, building and extra-card unlocks, hex rotations,
 * player snapshots and map tiers. Most helpers read the running match through
 * Game.currentGame.currentMapInfo and the shared Configurations._configs tables, so they only work
 * while a game and its map info are loaded. The unlock helpers keep one rule: a keep-driven entry
 * is open from keepUnlockLevel up to, but not including, keepLockedAgainLevel. GetDeckUnlockState
 * calls itself on each dependency deck to classify a deck.
 */
using DG.Tweening;
using UnityEngine;
using MyBox;
using UnityEngine.UI;
using System.Collections.Generic;
using TerraScape.Map;
using TerraScape.Map.Editor;
using TerraScape.TickSystem;
using TerraScape.Utilities;
using TerraScape.Configs;
using TerraScape.UI;
using TerraScape.Networking;
using System.Linq;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.Profiling;
using TerraScape.Settings;
using TerraScape.Audio;
using DG.Tweening.Core.Easing;
using System;
using UnityEngine.CrashReportHandler;
using UnityEngine.Rendering.HighDefinition;
using Unity.Mathematics;
using TMPro;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

namespace TerraScape.Gameplay
{
    public partial class Game : MonoBehaviour
    {
        /// <summary>
        /// Sets the cell's feature to the extra card's SpawnFeature through the map editor's static
        /// setter, then runs the optional callback from that setter's completion lambda.
        /// </summary>
        private void PlaceExtraFeature(HexCell cell, ExtraCard extra, System.Action callback = null)
        {
            // The lambda ignores changedFeature, so the VFX and the callback run on every
            // completion, whether or not the feature actually changed.
            HexMapEditor.SetCurrentFeatureOrBlockerStatic(cell, extra.SpawnFeature, null, (bool changedFeature) =>
            {
                // The VFX is gated by a global game setting. The callback below runs either way,
                // so disabling the effect never stalls callers that wait on it.
                if (GameSettings.gameSettings.playSpawnFeatureVfx)
                {
                    // Spawns the configured prefab at the cell position and keeps the prefab's own
                    // rotation instead of a rotation taken from the cell.
                    Object.Instantiate(Configurations._configs.mapFeatures.SpawnFeatureVfx, cell.Position, Configurations._configs.mapFeatures.SpawnFeatureVfx.transform.rotation);
                }
                callback?.Invoke();
            });
        }
    }

    public static class GameHelper
    {
        /// <summary>
        /// An extension method on int, so it is called as
        /// level.GetDeckThreshholdForLevel(multiplier). Unlike the tier wrappers further down, it
        /// has no guard for a missing Game.currentGame or map info.
        /// </summary>
        public static int GetDeckThreshholdForLevel(this int level, float gameSpeedPointsMultiplier)
        {
            return Game.currentGame.currentMapInfo.GetDeckThreshholdForLevel(level, gameSpeedPointsMultiplier);
        }

        /// <summary>
        /// Passes straight through to the current map info. Like the threshold helper, it needs a
        /// running game.
        /// </summary>
        public static int GetDeckBudgetForLevel(int level, float gameSpeedPointsMultiplier)
        {
            return Game.currentGame.currentMapInfo.GetDeckBudgetForLevel(level, gameSpeedPointsMultiplier);
        }

        /// <summary>
        /// Challenge mode always reports 0 progress. In any other mode the map info works out the
        /// progress from the points and the speed multiplier.
        /// </summary>
        public static float CalculateHighestDeckProgress(int points, float gameSpeedPointsMultiplier)
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                return 0f;
            }

            return Game.currentGame.currentMapInfo.CalculateHighestDeckProgress(points, gameSpeedPointsMultiplier);
        }

        /// <summary>
        /// Returns how far the points have moved between the previous and current deck thresholds,
        /// as a fraction from 0 to 1.
        /// </summary>
        public static float CalculateHighestDeckProgress(int points, int currentDeckThreshhold, int previousDeckThreshhold)
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                return 0f;
            }

            float result = 0f;

            // Negative points leave the result at 0.
            if (points >= 0)
            {
                // Worked example: previous 100, current 300 and points 200 give currXP 100 and
                // maxXP 200, so 0.5. Points 350 give 250/200 = 1.25, which is clamped to 1. Points
                // 50 give a negative ratio, which is clamped to 0.
                int maxXP = currentDeckThreshhold - previousDeckThreshhold;
                int currXP = points - previousDeckThreshhold;
                // Equal thresholds would divide by zero, so in that case the result stays 0.
                if (maxXP != 0)
                {
                    result = (float)currXP / (float)maxXP;
                    result = Mathf.Clamp(result, 0f, 1f);
                }
            }

            return result;
        }

        /// <summary>
        /// Lists the map's keep-unlocked deck types that are open at keepLevel, not yet held by the
        /// player and not repeated, in the order of DeckUnlockDatas.
        /// </summary>
        public static List<DeckType> GetUnlockableDeckTypesByKeepLevel(List<DeckType> unlockedBuildings, Configs.Map currentMapConfig, int keepLevel, bool checkDeckDependencies = true, bool onlyRandomSelectable = true)
        {
            List<DeckType> result = new List<DeckType>();

            var unlockedData = currentMapConfig.DeckUnlockDatas;
            for (int i = 0; i < unlockedData.Count; i++)
            {
                // Keep window check. An entry with unlock level 2 and locked-again level 5
                // qualifies only at keep levels 2, 3 and 4.
                if (unlockedData[i].deckType != DeckType.None && unlockedData[i].unlockByKeep && unlockedData[i].keepUnlockLevel <= keepLevel && unlockedData[i].keepLockedAgainLevel > keepLevel)
                {
                    var deck = Configurations._configs.decks.GetDeckByType(unlockedData[i].deckType);

                    // This compares for equality, not as a filter. Passing onlyRandomSelectable =
                    // false returns only the decks that are not random-selectable, not every deck.
                    if (deck != null && deck.RandomSelectable == onlyRandomSelectable)
                    {
                        // Skipping the dependency check lets a caller list decks whose
                        // prerequisites are still missing.
                        if (!checkDeckDependencies || deck.IsUnlockableByDeckDependencies())
                        {
                            // The result.Contains check drops repeated map entries. The
                            // unlockedBuildings check drops decks the player already owns, despite
                            // that parameter's name.
                            if (!result.Contains(unlockedData[i].deckType) && !unlockedBuildings.Contains(unlockedData[i].deckType))
                            {
                                result.Add(unlockedData[i].deckType);
                            }
                        }
                    }
                }
            }

            return result;
        }

       
        /// <summary>
        /// Looks the deck up by type and hands it to the Deck overload. A type with no deck config
        /// gets a null deck, which ends as Locked.
        /// </summary>
        public static DeckUnlockState GetDeckUnlockState(DeckType deckType, int currentKeepLevel, int nextKeepLevel)
        {
            return GetDeckUnlockState(Configurations._configs.decks.GetDeckByType(deckType), currentKeepLevel, nextKeepLevel);
        }

        /// <summary>
        /// Classifies a deck by a fixed order of checks, and the first match wins: owned decks are
        /// Unlocked; at or beyond the highest keep step, or without a keep-unlock entry, the deck
        /// is Locked; dependencies are then checked recursively; last, the keep window at
        /// nextKeepLevel decides between Unlockable and TemporarilyLocked.
        /// </summary>
        public static DeckUnlockState GetDeckUnlockState(Deck deck, int currentKeepLevel, int nextKeepLevel)
        {
            bool boolTrue = true;

            if (deck != null)
            {
                // This check comes before the keep checks, so an owned deck stays visible even
                // after the player passes its locked-again level.
                if (deck.IsUnlocked()) // allways show unlocked decks
                {
                    return DeckUnlockState.Unlocked;
                }

                // Once the current keep level reaches the map's highest keep upgrade step, no
                // further keep upgrade can unlock anything, so every deck not owned is Locked.
                if (currentKeepLevel >= Game.currentGame.currentMapInfo.GetHighestKeepUpgradeStep().keepLevel)
                {
                    return DeckUnlockState.Locked;
                }

                // If has map unlock -> check
                var unlockData = Game.currentGame.currentMapInfo.GetDeckUnlockDataByType(deck.DeckType);
                // A deck with no map entry, or with an entry that does not unlock by keep, falls
                // through to the final Locked.
                if (unlockData != null && unlockData.Value.deckType != DeckType.None && unlockData.Value.unlockByKeep)
                {
                    // no Unlock possible on later keep
                    if (unlockData.Value.keepLockedAgainLevel <= nextKeepLevel)
                    {
                        return DeckUnlockState.Locked;
                    }

                    // Has Deck dependencies -> check dependencies
                    if (deck.HasDeckDependency)
                    {
                        if (deck.HasDeckDependencyAnd) // All deck dependencies must be unlocked
                        {
                            // Returns on the first dependency that is not Unlocked, so the list
                            // order matters. If an Unlockable dependency comes before a Locked
                            // one, the result is Unlockable and the Locked one is never examined.
                            // The code only falls through when every AND dependency is Unlocked.
                            for (int i = 0; i < deck.DeckDependenciesAnd.Count; i++)
                            {
                                DeckUnlockState dependentDeckUnlockState = GetDeckUnlockState(deck.DeckDependenciesAnd[i], currentKeepLevel, nextKeepLevel);

                                if (dependentDeckUnlockState == DeckUnlockState.Locked)
                                {
                                    return DeckUnlockState.Locked;
                                }
                                else if (dependentDeckUnlockState == DeckUnlockState.Unlockable || dependentDeckUnlockState == DeckUnlockState.TemporarilyLocked)
                                {
                                    return DeckUnlockState.Unlockable;
                                }
                            }
                        }

                        if (deck.HasDeckDependencyOr) // At list one deck dependencie must be unlocked
                        {
                            // There are two flags. One records whether any OR dependency is owned;
                            // the other records whether any OR dependency could still be obtained,
                            // meaning it is not Locked. The loop visits every entry with no early
                            // exit.
                            bool atLeastOneDependenceCanBePlacedNow = false;
                            bool atLeastOneDependenceIsUnlocked = false;
                            for (int i = 0; i < deck.DeckDependenciesOr.Count; i++)
                            {
                                DeckUnlockState dependentDeckUnlockState = GetDeckUnlockState(deck.DeckDependenciesOr[i], currentKeepLevel, nextKeepLevel);

                                if (dependentDeckUnlockState == DeckUnlockState.Unlocked)
                                {
                                    atLeastOneDependenceIsUnlocked |= boolTrue;
                                }

                                if (dependentDeckUnlockState != DeckUnlockState.Locked)
                                {
                                    atLeastOneDependenceCanBePlacedNow |= boolTrue;
                                }
                            }

                            // If the OR list is empty, or every entry is Locked, neither flag is
                            // set and the deck is Locked.
                            if (!atLeastOneDependenceCanBePlacedNow)
                            {
                                return DeckUnlockState.Locked;
                            }
                            // At least one OR dependency is reachable but none is owned yet, so
                            // the deck itself can only be Unlockable.
                            if (!atLeastOneDependenceIsUnlocked)
                            {
                                return DeckUnlockState.Unlockable;
                            }

                        }
                    }

                    // With all dependencies satisfied, the keep window decides. For unlock 3 and
                    // locked-again 6: next level 2 gives Unlockable, and next levels 3 to 5 give
                    // TemporarilyLocked.
                    if (unlockData.Value.keepUnlockLevel > nextKeepLevel)
                    {
                        return DeckUnlockState.Unlockable;
                    }

                    return DeckUnlockState.TemporarilyLocked;
                }
            }

            return DeckUnlockState.Locked;
        }
        

        /// <summary>
        /// Lists the buildings in the deck that are open at deckLevel. Each building's unlock level
        /// is scaled by the speed multiplier and truncated to int before the comparison.
        /// </summary>
        public static List<BuildingType> GetUnlockedBuildingsInDeck(DeckType deckType, int deckLevel, float gameSpeedPointsMultiplier)
        {
            var currentDeck    = Configurations._configs.decks.GetDeckByType(deckType);
            var unlockedBuildingTypes = new List<BuildingType>();

            for (int i = 0; i < currentDeck.DeckBuildings.Count; i++)
            {
                // Example: deckUnlockLevel 3 with multiplier 1.5 becomes 4.5, truncated to 4, so
                // the building unlocks at deck level 4. A building only counts if its
                // MainBuildingInDeck is this deck, which skips buildings the deck merely shares.
                if (((int)(currentDeck.DeckBuildings[i].deckUnlockLevel * gameSpeedPointsMultiplier)) <= deckLevel  && Configurations._configs.buildings.GetBuildingByType(currentDeck.DeckBuildings[i].buildingType).MainBuildingInDeck == deckType)
                {
                    unlockedBuildingTypes.Add(currentDeck.DeckBuildings[i].buildingType);
                }
            }

            return unlockedBuildingTypes;
        }

        /// <summary>
        /// Returns the buildings whose scaled unlock level falls in the half-open range
        /// (oldDeckLevel, newDeckLevel]. These are the ones opened by this level-up, and the list
        /// is empty when newDeckLevel is not above oldDeckLevel.
        /// </summary>
        public static List<BuildingType> GetNowNewlyUnlockedBuildingsInDeck(DeckType deckType, int oldDeckLevel, int newDeckLevel, float gameSpeedPointsMultiplier)
        {
            var currentDeck = Configurations._configs.decks.GetDeckByType(deckType);
            var unlockedBuildingTypes = new List<BuildingType>();

            for (int i = 0; i < currentDeck.DeckBuildings.Count; i++)
            {
                // Example: old 3 and new 5 include scaled levels 4 and 5 and exclude 3, so a level
                // reached before is not reported again. The scaling, truncation and main-deck
                // rules match GetUnlockedBuildingsInDeck.
                if (((int)(currentDeck.DeckBuildings[i].deckUnlockLevel * gameSpeedPointsMultiplier)) > oldDeckLevel && ((int)(currentDeck.DeckBuildings[i].deckUnlockLevel * gameSpeedPointsMultiplier)) <= newDeckLevel && Configurations._configs.buildings.GetBuildingByType(currentDeck.DeckBuildings[i].buildingType).MainBuildingInDeck ==  deckType)
                {
                    unlockedBuildingTypes.Add(currentDeck.DeckBuildings[i].buildingType);
                }
            }

            return unlockedBuildingTypes;
        }
        /// <summary>
        /// Lists the extra-card types open at keepLevel in the map's ExtraUnlockDatas, without
        /// repeats. Unlike the category variant below, it has no meta-unlock or legendary filter,
        /// and an entry whose card config is missing is still added because its dependency checks
        /// are skipped.
        /// </summary>
        public static List<ExtraCardType> GetUnlockedExtraTypesByKeepLevel(Configs.Map currentMapConfig, int keepLevel, bool checkDeckDependencies)
        {
            List<ExtraCardType> result = new List<ExtraCardType>();

            var unlockedData = currentMapConfig.ExtraUnlockDatas;
            for (int i = 0; i < unlockedData.Count; i++)
            {
                if (unlockedData[i].extraType != ExtraCardType.None && unlockedData[i].unlockByKeep && unlockedData[i].keepUnlockLevel <= keepLevel && unlockedData[i].keepLockedAgainLevel > keepLevel)
                {
                    {
                        // Starts true, and the three checks below can only clear it. The AND and
                        // OR checks call IsUnlocked on each dependency deck, and the building
                        // check calls IsUnlocked(false).
                        bool metaAndDeckDependenciesUnlocked = true;
                        var extraCard = Configurations._configs.extraCards.GetExtraByType(unlockedData[i].extraType);
                        if (checkDeckDependencies && extraCard != null)
                        {
                            if (extraCard.HasDeckDependencyAnd) // All deck dependencies must be unlocked
                            {
                                for (int j = 0; j < extraCard.DeckDependenciesAnd.Count; j++)
                                {
                                    if (!extraCard.DeckDependenciesAnd[j].IsUnlocked())
                                    {
                                        metaAndDeckDependenciesUnlocked = false;
                                        break;
                                    }
                                }
                            }

                            // The building dependency is only examined after the AND list passes,
                            // so one failing check is enough.
                            if (metaAndDeckDependenciesUnlocked && extraCard.HasBuildingDependency)
                            {
                                if (!extraCard.BuildingDependency.IsUnlocked(false))
                                {
                                    metaAndDeckDependenciesUnlocked = false;
                                }
                            }

                            if (metaAndDeckDependenciesUnlocked && extraCard.HasDeckDependencyOr) // At list one deck dependencie must be unlocked
                            {
                                // An OR list resets the flag and needs at least one owned deck to
                                // set it again. An empty OR list therefore rejects the card.
                                metaAndDeckDependenciesUnlocked = false;
                                for (int j = 0; j < extraCard.DeckDependenciesOr.Count; j++)
                                {
                                    if (extraCard.DeckDependenciesOr[j].IsUnlocked())
                                    {
                                        metaAndDeckDependenciesUnlocked = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (metaAndDeckDependenciesUnlocked)
                        {
                            if (!result.Contains(unlockedData[i].extraType))
                            {
                                result.Add(unlockedData[i].extraType);
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Same keep window and dependency chain as GetUnlockedExtraTypesByKeepLevel, but the
        /// result is the distinct categories of the qualifying cards, in first-seen order. Cards
        /// must also exist and pass IsNotMetaUnlockableOrMetaUnlocked.
        /// </summary>
        public static List<ExtraCardCategory> GetUnlockedExtraCategoriesTypesByKeepLevel(Configs.Map currentMapConfig, int keepLevel, bool checkDeckDependencies, bool checkLegendaries)
        {
            List<ExtraCardCategory> result = new List<ExtraCardCategory>();

            var unlockedData = currentMapConfig.ExtraUnlockDatas;
            for (int i = 0; i < unlockedData.Count; i++)
            {
                if (unlockedData[i].extraType != ExtraCardType.None && unlockedData[i].unlockByKeep && unlockedData[i].keepUnlockLevel <= keepLevel && unlockedData[i].keepLockedAgainLevel > keepLevel)
                {
                    var extraCard = Configurations._configs.extraCards.GetExtraByType(unlockedData[i].extraType);

                    if (extraCard != null && extraCard.IsNotMetaUnlockableOrMetaUnlocked()) // no meta lock or meta lock satified
                    {
                        // With checkLegendaries false, every category passes. With it true,
                        // Legendary cards only pass when legendaries are enabled in the loaded
                        // game data.
                        if (!checkLegendaries || GameData.loadedData.legendariesEnabled || extraCard.ExtraCategory != ExtraCardCategory.Legendary)
                        {
                            bool metaAndDeckDependenciesUnlocked = true;
                            if (checkDeckDependencies)
                            {
                                if (extraCard.HasDeckDependencyAnd) // All deck dependencies must be unlocked
                                {
                                    for (int j = 0; j < extraCard.DeckDependenciesAnd.Count; j++)
                                    {
                                        if (!extraCard.DeckDependenciesAnd[j].IsUnlocked())
                                        {
                                            metaAndDeckDependenciesUnlocked = false;
                                            break;
                                        }
                                    }
                                }

                                if (metaAndDeckDependenciesUnlocked && extraCard.HasBuildingDependency) // All building dependencies must be unlocked
                                {
                                    if (!extraCard.BuildingDependency.IsUnlocked(false))
                                    {
                                        metaAndDeckDependenciesUnlocked = false;
                                    }
                                }

                                if (metaAndDeckDependenciesUnlocked && extraCard.HasDeckDependencyOr) // At list one deck dependencie must be unlocked
                                {
                                    metaAndDeckDependenciesUnlocked = false;
                                    for (int j = 0; j < extraCard.DeckDependenciesOr.Count; j++)
                                    {
                                        if (extraCard.DeckDependenciesOr[j].IsUnlocked())
                                        {
                                            metaAndDeckDependenciesUnlocked = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            if (metaAndDeckDependenciesUnlocked)
                            {
                                if (!result.Contains(extraCard.ExtraCategory))
                                {
                                    // Logs only the first time a category is added, because
                                    // repeats are filtered out just above.
                                    Debug.LogFormat("%%%%%%%%%%%%% ADD EXYTRA CAT: {0}", extraCard.ExtraCategory);
                                    result.Add(extraCard.ExtraCategory);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Rotation counts 30-degree steps, 12 to a full turn, as GetDegreeFromRotation shows. Each
        /// step size picks a random multiple of 2, 3 or 4 steps, and no step size, or any other
        /// value, leaves rotation 0.
        /// </summary>
        public static Rotation GetRandomRotation(RotationStep? buildingRotationStep)
        {
            Rotation randomRotation = 0;
            if (buildingRotationStep != null)
            {
                if (buildingRotationStep == RotationStep.HALF)
                {
                    // HALF uses multiples of 2 steps (60 degrees). THIRD uses multiples of 3 steps
                    // (90 degrees), and QUARTER uses multiples of 4 steps (120 degrees). The exact
                    // range depends on Helper.RandomRange's bounds.
                    randomRotation = (Rotation)(Helper.RandomRange(0, 6) * 2);
                }
                else if (buildingRotationStep == RotationStep.THIRD)
                {
                    randomRotation = (Rotation)(Helper.RandomRange(0, 4) * 3);
                }
                else if (buildingRotationStep == RotationStep.QUARTER)
                {
                    randomRotation = (Rotation)(Helper.RandomRange(0, 3) * 4);
                }
            }

            return randomRotation;
        }

        /// <summary>
        /// Turns a rotation by direction times the step size and wraps the result into 0 to 11. A
        /// step size outside the three cases gives multiplier 0, so the rotation comes back
        /// unchanged.
        /// </summary>
        public static Rotation GetRotatedRotation(Rotation currentRotation, int direction, RotationStep buildingRotationStep)
        {
            int multiplier = 0;
            switch (buildingRotationStep)
            {
                case RotationStep.HALF: multiplier = 2;  break;
                case RotationStep.THIRD: multiplier = 3; break;
                case RotationStep.QUARTER: multiplier = 4; break;
            }

            // Adding 12 first keeps the sum non-negative when turning backwards. Example: rotation
            // 10 with QUARTER gives (10+12+4)%12 = 2 for direction 1 and (10+12-4)%12 = 6 for
            // direction -1.
            return (Rotation)((((int)currentRotation + 12) + direction * multiplier) % 12);
        }

        public static int GetDegreeFromRotation(Rotation rotation)
        {
            // 30 degrees per step. Rotation 4 gives 120 and rotation 11 gives 330.
            return (int)rotation * 30;
        }

        public static Color RandomColor()
        {
            // ColorHSV returns an RGB color. Its r, g and b channels are then passed to HSVToRGB
            // as hue, saturation and value, so the final color is a second conversion of random
            // channel values.
            Color c = UnityEngine.Random.ColorHSV();
            return Color.HSVToRGB(c.r, c.g, c.b);
        }

        /// <summary>
        /// Builds one PlayerData snapshot for each connected network player, in the order of
        /// connectedPlayers, copying points, thresholds, levels, selections, unlocks, deterministic
        /// state, objectives, stats and cheating flag through the player's getters.
        /// </summary>
        public static List<PlayerData> GetPlayerDatas()
        {
            List<PlayerData> result = new List<PlayerData>();

            foreach (NetworkPlayer player in NetworkManager._networkManager.connectedPlayers)
            {
                result.Add(new PlayerData(player.GetPlayerId(), player.GetPlayerSteamId(), player.GetPlayerSteamName(), player.GetCurrentPoints(), player.GetPreviousDeckThreshhold(), player.GetCurrentDeckThreshhold(), player.GetCurrentLevel(), player.GetCurrentKeepLevel(), player.GetPreviousKeepLevel(),  player.GetCurrentSelectableBuildings(), player.GetCurrentSelectableExtraCards(), player.GetCurrentSelectableDeckTypes(), player.GetCurrentSelectableExtraCardStacks(), player.GetGameOverState(), player.HasDeckChoice(), player.GetUnlockedDecks(), player.GetDeckLevels(), player.GetNewlyUnlockedBuildings(), player.GetNewlyUnlockedDecks(), player.GetAllUnlockedBuildings(), player.GetAllPlacedBuildings(), player.GetAdditionalUnlockedMergedBuildings(), player.GetGameStats(), player.GetNotificationEntryData(), player.GetDeckDeterministics(), player.GetDeckBudgetDeterministics(), player.GetBuildingDeterministics(), player.GetExtraCategoryDeterministics(),  player.GetExtraDeterministics(), player.GetObjectives(), player.GetTurnData(), player.GetPlayerGameData(), player.GetCurrentPteranodon(), player.GetPlayerIsCheating()));
            }

            return result;
        }

       

        /// <summary>
        /// This and the wrappers below return an empty default (a new MapTier, an empty list or 0)
        /// when no game or map info is loaded, so menus can call them outside a match.
        /// </summary>
        public static MapTier GetMapTierByType(TierType tier)
        {
            if (Game.currentGame != null && Game.currentGame.currentMapInfo != null)
            {
                return Game.currentGame.currentMapInfo.GetMapTierByType(tier);
            }

            return new MapTier();
        }

        /// <summary>
        /// Delegates to the map info, which chooses the tier already reached for these speed-scaled
        /// points.
        /// </summary>
        public static MapTier GetCurrentReachedTierFromPoints(int points, float gameSpeedPointsMultiplier)
        {
            if (Game.currentGame != null && Game.currentGame.currentMapInfo != null)
            {
                return Game.currentGame.currentMapInfo.GetCurrentReachedTierFromPoints(points, gameSpeedPointsMultiplier);
            }

            return new MapTier();
        }

        /// <summary>
        /// Delegates to the map info, which chooses the tier the points are heading toward next.
        /// </summary>
        public static MapTier GetCurrentTargetTierFromPoints(int points, float gameSpeedPointsMultiplier)
        {
            if (Game.currentGame != null && Game.currentGame.currentMapInfo != null)
            {
                return Game.currentGame.currentMapInfo.GetCurrentTargetTierFromPoints(points, gameSpeedPointsMultiplier);
            }

            return new MapTier();
        }
        public static List<MapTier> GetAllReachedMapTiersFromPoints(int points, float gameSpeedPointsMultiplier)
        {
            if (Game.currentGame != null && Game.currentGame.currentMapInfo != null)
            {
                return Game.currentGame.currentMapInfo.GetAllReachedMapTiersFromPoints(points, gameSpeedPointsMultiplier);
            }

            return new List<MapTier>();
        }
        /// <summary>
        /// Forwards to the map info's GetAllReachedMapTiersFromPoints overload that takes a tier
        /// type instead of points.
        /// </summary>
        public static List<MapTier> GetAllReachedMapTiersFromCurrentTier(TierType tier)
        {
            if (Game.currentGame != null && Game.currentGame.currentMapInfo != null)
            {
                return Game.currentGame.currentMapInfo.GetAllReachedMapTiersFromPoints(tier);
            }

            return new List<MapTier>();
        }

        /// <summary>
        /// Delegates the keep-step lookup for the given speed-scaled points to the map info.
        /// </summary>
        public static List<KeepUpgradeStep> GetKeepUpgradeStepsWihtinPointsRange(int points, float gameSpeedPointsMultiplier)
        {
            if (Game.currentGame != null && Game.currentGame.currentMapInfo != null)
            {
                return Game.currentGame.currentMapInfo.GetKeepUpgradeStepsWihtinPointsRange(points, gameSpeedPointsMultiplier);
            }

            return new List<KeepUpgradeStep>();
        }
        /// <summary>
        /// Delegates to the map info using a tier type instead of points, and returns an empty list
        /// when no match is loaded.
        /// </summary>
        public static List<KeepUpgradeStep> GetKeepUpgradeStepsWihtinCurrentTierRange(TierType tier)
        {
            if (Game.currentGame != null && Game.currentGame.currentMapInfo != null)
            {
                return Game.currentGame.currentMapInfo.GetKeepUpgradeStepsWihtinCurrentTierRange(tier);
            }

            return new List<KeepUpgradeStep>();
        }

        /// <summary>
        /// Forwards to the map info method of the same name and returns level 0 when no game or map
        /// info exists.
        /// </summary>
        public static int GetLevelFromPoints_WrongCalc(int points, float gameSpeedPointsMultiplier)
        {
            if (Game.currentGame != null && Game.currentGame.currentMapInfo != null)
            {
                return Game.currentGame.currentMapInfo.GetLevelFromPoints_WrongCalc(points, gameSpeedPointsMultiplier);
            }

            return 0;
        }
    }
}
