/*
 * Keeps one player's progress on the client: selectable extra cards, four building-type lists (all
 * unlocked, unlocked by MB, placed, and additional merged buildings) and the game statistics.
 * Almost every method first checks NetworkClient.active; if no client is active it logs a warning
 * and returns early, giving the default value where one is expected. The list and stats mutators
 * change the local copy first and then pass the whole updated collection to the matching Cmd
 * method, so the receiver always gets full state rather than single changes. The built, merged,
 * extra and marker queries read the shared GameData.loadedData lists, and the "Own" variants
 * filter them by GetPlayerId(). Recording a build, marker or ping optionally adjusts stats or card
 * counts and then hands the item to the matching OnPlayer handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using Steamworks;
using TerraScape.Configs;
using TerraScape.Gameplay;

namespace TerraScape.Networking
{
    public partial class NetworkPlayer : NetworkBehaviour
    {
        #region CLIENT_FUNCTIONS
        /// <summary>
        /// Merges a batch of card-count changes into the current selectable extra cards and stores
        /// the result with SetCurrentSelectableExtraCards. Counts can be negative to take cards
        /// away. Example: current {A:2}; incoming {A:-2, B:3, C:-1} gives A = max(0, 0) = 0, so A
        /// is removed; B is new with a positive count, so it is appended; C is new with a
        /// non-positive count, so it is ignored. The result is {B:3}.
        /// </summary>
        [Client]
        public void AddExtraCards(List<CardStack> extraCards)
        {
            // Guard shared by every [Client] method here: with no active client the method logs
            // and exits without touching any state, so callers get null or false instead of an
            // exception.
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::AddExtraCards(System.Collections.Generic.List`1<TerraScape.Configs.CardStack>)' called when client was not active");
                return;
            }
            // Works on a copy so the stored list is replaced in a single
            // SetCurrentSelectableExtraCards call at the end.
            List<CardStack> allCards = new List<CardStack>(GetCurrentSelectableExtraCards());
            List<CardStack> newCards = new List<CardStack>();
            // Brand-new types are gathered in newCards and appended only after the loop, so each
            // incoming stack is matched only against the cards that were present before this call.
            foreach (CardStack extraCard in extraCards)
            {
                bool found = false;
                int idxToRemove = -1;
                // The scan does not stop at the first match, so if several entries share a type,
                // each of them is updated and idxToRemove ends on the last one that reached zero.
                for (int i = 0; i < allCards.Count; i++)
                {
                    if (extraCard.cardType == allCards[i].cardType)
                    {
                        // Mathf.Max clamps the sum so that subtracting more cards than are held
                        // leaves zero, not a negative count. Example: 2 + (-5) = -3, which becomes
                        // 0.
                        int newCount = Mathf.Max(0, allCards[i].count + extraCard.count);
                        allCards[i] = new CardStack(extraCard.cardType, newCount);
                        found = true;
                        if (newCount == 0)
                        {
                            idxToRemove = i;
                        }
                    }
                }

                // A new type is only added with a positive count; a negative change to a type not
                // held does nothing.
                if (!found && extraCard.count > 0)
                {
                    newCards.Add(extraCard);
                }
                else if (idxToRemove > -1)
                {
                    // Reached only when a match was found and it dropped to zero, so emptied
                    // stacks do not linger in the list.
                    allCards.RemoveAt(idxToRemove);
                }
            }

            // Appended after all merges so that new types keep the order in which they arrived.
            allCards.AddRange(newCards);
            SetCurrentSelectableExtraCards(allCards);
        }

        /// <summary>
        /// Single-stack form of the merge above with the same rules: clamp at zero, remove an
        /// emptied stack, and add an unknown type only when its count is positive.
        /// </summary>
        [Client]
        public void AddExtraCards(CardStack extraCards)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::AddExtraCards(TerraScape.Configs.CardStack)' called when client was not active");
                return;
            }
            List<CardStack> allCards = new List<CardStack>(GetCurrentSelectableExtraCards());
            bool found = false;
            int idxToRemove = -1;
            for (int i = 0; i < allCards.Count; i++)
            {
                if (extraCards.cardType == allCards[i].cardType)
                {
                    int newCount = Mathf.Max(0, allCards[i].count + extraCards.count);
                    allCards[i] = new CardStack(extraCards.cardType, newCount);
                    found = true;
                    if (newCount == 0)
                    {
                        idxToRemove = i;
                    }
                }
            }

            if (!found && extraCards.count > 0)
            {
                // Appended straight away, since there is only one stack and no later input to
                // match against it.
                allCards.Add(extraCards);
            }
            else if (idxToRemove > -1)
            {
                allCards.RemoveAt(idxToRemove);
            }
            SetCurrentSelectableExtraCards(allCards);
        }

        /// <summary>
        /// Returns the stored pteranodon value with no client check, unlike the other accessors.
        /// </summary>
        public string GetCurrentPteranodon()
        {
            return pteranodon;
        }

        /// <summary>
        /// Returns the shared loaded-data list itself rather than a copy, so changes a caller makes
        /// to it are seen by every other reader.
        /// </summary>
        [Client]
        public List<BuiltBuilding> GetBuiltBuildings()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Gameplay.BuiltBuilding> TerraScape.Networking.NetworkPlayer::GetBuiltBuildings()' called when client was not active");
                return default;
            }
            return GameData.loadedData.builtBuildings;
        }

        [Client]
        public List<BuiltBuilding> GetOwnBuiltBuildings()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Gameplay.BuiltBuilding> TerraScape.Networking.NetworkPlayer::GetOwnBuiltBuildings()' called when client was not active");
                return default;
            }
            // Builds a fresh list on each call, so it is safe to modify; the BuiltBuilding items
            // it holds are the same ones as in the shared data.
            List<BuiltBuilding> ownBuildings = new List<BuiltBuilding>();
            for (int i = 0; i < GameData.loadedData.builtBuildings.Count; i++)
            {
                // GetPlayerId() is called on each iteration; an entry counts as "own" when its
                // playerId equals this player's id.
                if (GameData.loadedData.builtBuildings[i].playerId == GetPlayerId())
                {
                    ownBuildings.Add(GameData.loadedData.builtBuildings[i]);
                }
            }
            return ownBuildings;
        }

        /// <summary>
        /// Records a merged building for this player. Stats are updated before the
        /// OnPlayerBuiltMergedBuilding handler runs; pass addToStats = false to skip the statistics
        /// update.
        /// </summary>
        [Client]
        public void AddBuiltMergedBuilding(BuiltMergedBuilding builtMergedBuilding, bool addToStats = true)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::AddBuiltMergedBuilding(TerraScape.Gameplay.BuiltMergedBuilding,System.Boolean)' called when client was not active");
                return;
            }
            if (addToStats)
            {
                AddGameStats(builtMergedBuilding.buildingType);
            }
            OnPlayerBuiltMergedBuilding(builtMergedBuilding);
        }

        /// <summary>
        /// Returns the shared merged-building list by reference, like GetBuiltBuildings.
        /// </summary>
        [Client]
        public List<BuiltMergedBuilding> GetBuiltMergedBuildings()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Gameplay.BuiltMergedBuilding> TerraScape.Networking.NetworkPlayer::GetBuiltMergedBuildings()' called when client was not active");
                return default;
            }
            return GameData.loadedData.builtMergedBuildings;
        }

        /// <summary>
        /// Same playerId filter as GetOwnBuiltBuildings, applied to merged buildings.
        /// </summary>
        [Client]
        public List<BuiltMergedBuilding> GetOwnBuiltMergedBuildings()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Gameplay.BuiltMergedBuilding> TerraScape.Networking.NetworkPlayer::GetOwnBuiltMergedBuildings()' called when client was not active");
                return default;
            }
            List<BuiltMergedBuilding> ownBuildings = new List<BuiltMergedBuilding>();
            for (int i = 0; i < GameData.loadedData.builtMergedBuildings.Count; i++)
            {
                if (GameData.loadedData.builtMergedBuildings[i].playerId == GetPlayerId())
                {
                    ownBuildings.Add(GameData.loadedData.builtMergedBuildings[i]);
                }
            }
            return ownBuildings;
        }

        /// <summary>
        /// Records a built extra. By default it first uses up one selectable card of the extra's
        /// type and updates stats. The optional building, merged-building and feature types are
        /// only forwarded to OnPlayerBuiltExtra and default to each enum's default value.
        /// </summary>
        [Client]
        public void AddBuiltExtra(BuiltExtra builtExtra, bool reduceCurrentSelectableCount = true, bool addToStats = true, BuildingType buildingType = default, MergedBuildingType mergedBuildingType = default, HexCellFeature featureType = default)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::AddBuiltExtra(TerraScape.Gameplay.BuiltExtra,System.Boolean,System.Boolean,TerraScape.Configs.BuildingType,TerraScape.Configs.MergedBuildingType,TerraScape.Configs.HexCellFeature)' called when client was not active");
                return;
            }
            if (reduceCurrentSelectableCount)
            {
                // Turn reduceCurrentSelectableCount off when the extra should not cost a card, so
                // the card count is left untouched.
                ReduceCurrentSelectableExtraCard(builtExtra.extraType, 1);
            }
            if (addToStats)
            {
                AddGameStats(builtExtra.extraType);
            }
            OnPlayerBuiltExtra(builtExtra, buildingType, mergedBuildingType, featureType);
        }

        /// <summary>
        /// Returns the shared extras list by reference.
        /// </summary>
        [Client]
        public List<BuiltExtra> GetBuiltExtras()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Gameplay.BuiltExtra> TerraScape.Networking.NetworkPlayer::GetBuiltExtras()' called when client was not active");
                return default;
            }
            return GameData.loadedData.builtExtras;
        }
        /// <summary>
        /// Filters extras by playerId into a new list; the variable name reuses "ownBuildings", but
        /// the list holds extras.
        /// </summary>
        [Client]
        public List<BuiltExtra> GetOwnBuiltExtras()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Gameplay.BuiltExtra> TerraScape.Networking.NetworkPlayer::GetOwnBuiltExtras()' called when client was not active");
                return default;
            }
            List<BuiltExtra> ownBuildings = new List<BuiltExtra>();
            for (int i = 0; i < GameData.loadedData.builtExtras.Count; i++)
            {
                if (GameData.loadedData.builtExtras[i].playerId == GetPlayerId())
                {
                    ownBuildings.Add(GameData.loadedData.builtExtras[i]);
                }
            }
            return ownBuildings;
        }

        /// <summary>
        /// Forwards a map marker to OnPlayerPlacedMarker without changing any stats or lists here.
        /// </summary>
        [Client]
        public void AddPlacedMarker(PlacedMapMarker placedMarker)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::AddPlacedMarker(TerraScape.Gameplay.PlacedMapMarker)' called when client was not active");
                return;
            }
            OnPlayerPlacedMarker(placedMarker);
        }

        /// <summary>
        /// Returns the shared marker list by reference; GetOwnPlacedMarkers below filters it by
        /// playerId.
        /// </summary>
        [Client]
        public List<PlacedMapMarker> GetPlacedMarkers()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Gameplay.PlacedMapMarker> TerraScape.Networking.NetworkPlayer::GetPlacedMarkers()' called when client was not active");
                return default;
            }
            return GameData.loadedData.placedMarkers;
        }

        [Client]
        public List<PlacedMapMarker> GetOwnPlacedMarkers()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Gameplay.PlacedMapMarker> TerraScape.Networking.NetworkPlayer::GetOwnPlacedMarkers()' called when client was not active");
                return default;
            }
            List<PlacedMapMarker> ownMarkers = new List<PlacedMapMarker>();
            for (int i = 0; i < GameData.loadedData.placedMarkers.Count; i++)
            {
                if (GameData.loadedData.placedMarkers[i].playerId == GetPlayerId())
                {
                    ownMarkers.Add(GameData.loadedData.placedMarkers[i]);
                }
            }
            return ownMarkers;
        }

        /// <summary>
        /// Forwards the pinged hex coordinates to OnPlayerPinged; nothing is stored by this method.
        /// </summary>
        [Client]
        public void AddPing(HexCoordinates coordinates)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::AddPing(TerraScape.Configs.HexCoordinates)' called when client was not active");
                return;
            }
            OnPlayerPinged(coordinates);
        }

        /// <summary>
        /// Replaces the unlocked list with a copy of the argument, so later changes to the caller's
        /// list do not reach this player's state, and then passes the copy to
        /// CmdSetAllUnlockedBuildings.
        /// </summary>
        [Client]
        public void SetAllUnlockedBuildings(List<BuildingType> allUnlockedBuildings)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::SetAllUnlockedBuildings(System.Collections.Generic.List`1<TerraScape.Configs.BuildingType>)' called when client was not active");
                return;
            }
            this.allUnlockedBuildings = new List<BuildingType>(allUnlockedBuildings);
            CmdSetAllUnlockedBuildings(this.allUnlockedBuildings);
        }
        /// <summary>
        /// Adds a building type once and returns true only when it was new. A duplicate returns
        /// false and sends nothing.
        /// </summary>
        [Client]
        public bool AddToAllUnlockedBuildings(BuildingType buildingType)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Boolean TerraScape.Networking.NetworkPlayer::AddToAllUnlockedBuildings(TerraScape.Configs.BuildingType)' called when client was not active");
                return default;
            }
            if (!allUnlockedBuildings.Contains(buildingType))
            {
                allUnlockedBuildings.Add(buildingType);
                // The glossary callback runs before the list is passed on. The ?. only covers a
                // missing listener, so Game.currentGame itself must not be null when a new type is
                // added.
                Game.currentGame.onBuildingUnlockedUpdateGlossary?.Invoke(buildingType);
                CmdSetAllUnlockedBuildings(allUnlockedBuildings);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Passes the list on only when something was actually removed. List.Remove drops just the
        /// first match, which is enough because the Add methods never insert duplicates.
        /// </summary>
        [Client]
        public void RemoveFromAllUnlockedBuildings(BuildingType buildingType)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::RemoveFromAllUnlockedBuildings(TerraScape.Configs.BuildingType)' called when client was not active");
                return;
            }
            if (allUnlockedBuildings.Contains(buildingType))
            {
                allUnlockedBuildings.Remove(buildingType);
                CmdSetAllUnlockedBuildings(allUnlockedBuildings);
            }
        }

        /// <summary>
        /// Returns the live field, not a copy; editing it directly bypasses
        /// CmdSetAllUnlockedBuildings.
        /// </summary>
        [Client]
        public List<BuildingType> GetAllUnlockedBuildings()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Configs.BuildingType> TerraScape.Networking.NetworkPlayer::GetAllUnlockedBuildings()' called when client was not active");
                return default;
            }
            return allUnlockedBuildings;
        }

        /// <summary>
        /// Same copy-then-send pattern as SetAllUnlockedBuildings, for the unlockedBuildingsByMB
        /// list.
        /// </summary>
        [Client]
        public void SetUnlockedBuildingsByMB(List<BuildingType> unlockedBuildingsByMB)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::SetUnlockedBuildingsByMB(System.Collections.Generic.List`1<TerraScape.Configs.BuildingType>)' called when client was not active");
                return;
            }
            this.unlockedBuildingsByMB = new List<BuildingType>(unlockedBuildingsByMB);
            CmdSetUnlockedBuildingsByMB(this.unlockedBuildingsByMB);
        }
        /// <summary>
        /// Returns true only when the type was not yet present. Unlike AddToAllUnlockedBuildings,
        /// it does not invoke the glossary callback.
        /// </summary>
        [Client]
        public bool AddToUnlockedBuildingsByMB(BuildingType buildingType)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Boolean TerraScape.Networking.NetworkPlayer::AddToUnlockedBuildingsByMB(TerraScape.Configs.BuildingType)' called when client was not active");
                return default;
            }
            if (!unlockedBuildingsByMB.Contains(buildingType))
            {
                unlockedBuildingsByMB.Add(buildingType);                
                CmdSetUnlockedBuildingsByMB(unlockedBuildingsByMB);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Passes the list on only when the type was present.
        /// </summary>
        [Client]
        public void RemoveFromUnlockedBuildingsByMB(BuildingType buildingType)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::RemoveFromUnlockedBuildingsByMB(TerraScape.Configs.BuildingType)' called when client was not active");
                return;
            }
            if (unlockedBuildingsByMB.Contains(buildingType))
            {
                unlockedBuildingsByMB.Remove(buildingType);                
                CmdSetUnlockedBuildingsByMB(unlockedBuildingsByMB);
            }
        }

        /// <summary>
        /// Empties the list in place and always passes the now-empty list on, even if it was
        /// already empty.
        /// </summary>
        [Client]
        public void ClearUnlockedBuildingsByMB()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::ClearUnlockedBuildingsByMB()' called when client was not active");
                return;
            }
            unlockedBuildingsByMB.Clear();
            CmdSetUnlockedBuildingsByMB(unlockedBuildingsByMB);
        }

        /// <summary>
        /// Returns the live unlockedBuildingsByMB field.
        /// </summary>
        [Client]
        public List<BuildingType> GetUnlockedBuildingsByMB()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Configs.BuildingType> TerraScape.Networking.NetworkPlayer::GetUnlockedBuildingsByMB()' called when client was not active");
                return default;
            }
            return unlockedBuildingsByMB;
        }

        /// <summary>
        /// Copy-then-send, as for the other building lists, using CmdSetAllPlacedBuildings.
        /// </summary>
        [Client]
        public void SetAllPlacedBuildings(List<BuildingType> allPlacedBuildings)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::SetAllPlacedBuildings(System.Collections.Generic.List`1<TerraScape.Configs.BuildingType>)' called when client was not active");
                return;
            }
            this.allPlacedBuildings = new List<BuildingType>(allPlacedBuildings);
            CmdSetAllPlacedBuildings(this.allPlacedBuildings);
        }
        /// <summary>
        /// A first placement of a type also invokes onBuildingUnlockedUpdateGlossary, the same
        /// callback used for unlocking. Repeat placements change nothing and send nothing.
        /// </summary>
        [Client]
        public void AddToAllPlacedBuildings(BuildingType buildingType)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::AddToAllPlacedBuildings(TerraScape.Configs.BuildingType)' called when client was not active");
                return;
            }
            if (!allPlacedBuildings.Contains(buildingType))
            {
                allPlacedBuildings.Add(buildingType);
                Game.currentGame.onBuildingUnlockedUpdateGlossary?.Invoke(buildingType);
                CmdSetAllPlacedBuildings(allPlacedBuildings);
            }
        }

        /// <summary>
        /// Passes the list on only when the type was present.
        /// </summary>
        [Client]
        public void RemoveFromAllPlacedBuildings(BuildingType buildingType)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::RemoveFromAllPlacedBuildings(TerraScape.Configs.BuildingType)' called when client was not active");
                return;
            }
            if (allPlacedBuildings.Contains(buildingType))
            {
                allPlacedBuildings.Remove(buildingType);
                CmdSetAllPlacedBuildings(allPlacedBuildings);
            }
        }

        /// <summary>
        /// Returns the live allPlacedBuildings field.
        /// </summary>
        [Client]
        public List<BuildingType> GetAllPlacedBuildings()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Configs.BuildingType> TerraScape.Networking.NetworkPlayer::GetAllPlacedBuildings()' called when client was not active");
                return default;
            }
            return allPlacedBuildings;
        }
        
        /// <summary>
        /// Copy-then-send for the merged-building type list through
        /// CmdSetAdditionalUnlockedMergedBuildings.
        /// </summary>
        [Client]
        public void SetAdditionalUnlockedMergedBuildings(List<MergedBuildingType> additionalUnlockedMergedBuildings)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::SetAdditionalUnlockedMergedBuildings(System.Collections.Generic.List`1<TerraScape.Configs.MergedBuildingType>)' called when client was not active");
                return;
            }
            this.additionalUnlockedMergedBuildings = new List<MergedBuildingType>(additionalUnlockedMergedBuildings);
            CmdSetAdditionalUnlockedMergedBuildings(this.additionalUnlockedMergedBuildings);
        }

        /// <summary>
        /// Adds the merged type only once and passes the list on only when it actually changed.
        /// </summary>
        [Client]
        public void AddToAdditionalUnlockedMergedBuildings(MergedBuildingType buildingType)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::AddToAdditionalUnlockedMergedBuildings(TerraScape.Configs.MergedBuildingType)' called when client was not active");
                return;
            }
            if (!additionalUnlockedMergedBuildings.Contains(buildingType))
            {
                additionalUnlockedMergedBuildings.Add(buildingType);
                CmdSetAdditionalUnlockedMergedBuildings(additionalUnlockedMergedBuildings);
            }
        }

        /// <summary>
        /// Returns the live additionalUnlockedMergedBuildings field.
        /// </summary>
        [Client]
        public List<MergedBuildingType> GetAdditionalUnlockedMergedBuildings()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Configs.MergedBuildingType> TerraScape.Networking.NetworkPlayer::GetAdditionalUnlockedMergedBuildings()' called when client was not active");
                return default;
            }
            return additionalUnlockedMergedBuildings;
        }

        /// <summary>
        /// Returns the stored statistics; AddGameStats below is what keeps them up to date during
        /// play.
        /// </summary>
        [Client]
        public GameStats GetGameStats()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'TerraScape.Gameplay.GameStats TerraScape.Networking.NetworkPlayer::GetGameStats()' called when client was not active");
                return default;
            }
            return gameStats;
        }

        /// <summary>
        /// Overwrites the local statistics and then passes the same value to CmdSetGameStats, so
        /// the local value and the value sent match.
        /// </summary>
        [Client]
        public void SetGameStats(GameStats gameStats)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::SetGameStats(TerraScape.Gameplay.GameStats)' called when client was not active");
                return;
            }
            this.gameStats = gameStats;
            CmdSetGameStats(gameStats);
        }

        /// <summary>
        /// Folds one building's points into the statistics: a per-type count, total and best score;
        /// a per-quality count; the overall best score; and a per-deck points total. It then passes
        /// the whole GameStats to CmdSetGameStats.
        /// </summary>
        [Client]
        public void AddGameStats(BuildingType buildingType, int points)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::AddGameStats(TerraScape.Configs.BuildingType,System.Int32)' called when client was not active");
                return;
            }
            // This building config supplies QualityPoints and MainBuildingInDeck further down.
            Building building = Configurations._configs.buildings.GetBuildingByType(buildingType);

            int buildingCountIndex = gameStats.builtBuildings.FindIndex(buildingStats => buildingStats.buildingType == buildingType);
            if (buildingCountIndex > -1)
            {
                // The entry is read, changed and written back at the same index. The write-back is
                // what makes the change stick if BuildingCount is a value type.
                BuildingCount buildingCount = gameStats.builtBuildings[buildingCountIndex];
                buildingCount.count++;
                buildingCount.overallPoints += points;
                // >= means a tie also moves the old best into prevHighestPoints. Example: best 10
                // and points 12 give prev 10 and best 12; best 10 and points 10 give prev 10 and
                // best 10.
                if (points >= buildingCount.highestPoints)
                {
                    buildingCount.prevHighestPoints = buildingCount.highestPoints;
                    buildingCount.highestPoints = points;
                }                
                gameStats.builtBuildings[buildingCountIndex] = buildingCount;
            }
            else
            {
                // The first entry for a type starts with count 1 and uses points for both the best
                // and the total; prevHighestPoints keeps its default.
                gameStats.builtBuildings.Add(new BuildingCount() { buildingType = buildingType, count = 1, highestPoints = points, overallPoints = points });
            }

            if (buildingType != BuildingType.Keep) // not lab
            {
                int qualityPoints = building.QualityPoints;

                // The quality bucket comes from the config from the points and the building's
                // QualityPoints, and each bucket holds only a count.
                PointsQuality quality = Configurations._configs.buildings.GetPointsQuality(points, qualityPoints);
                int buildingQualityIndex = gameStats.buildingQualities.FindIndex(qualityStats => qualityStats.quality == quality);
                if (buildingQualityIndex > -1)
                {
                    BuildingQuality buildingQuality = gameStats.buildingQualities[buildingQualityIndex];
                    buildingQuality.count++;
                    gameStats.buildingQualities[buildingQualityIndex] = buildingQuality;
                }
                else
                {
                    gameStats.buildingQualities.Add(new BuildingQuality() { quality = quality, count = 1 });
                }
            }
            // A strict comparison, so equal scores leave the record unchanged.
            if (points > gameStats.highestBuildingPoints)
            {
                gameStats.highestBuildingPoints = points;
            }

            // Deck stats are keyed by the building's MainBuildingInDeck. A missing deck entry is
            // created with default values and then found at the last index.
            int drawnDeckCount = gameStats.drawnDecks.FindIndex(deckStats => deckStats.deckType == building.MainBuildingInDeck);
            if (drawnDeckCount == -1)
            {
                DeckCount newDeckCount = new DeckCount();
                newDeckCount.deckType = building.MainBuildingInDeck;
                gameStats.drawnDecks.Add(newDeckCount);
                drawnDeckCount = gameStats.drawnDecks.Count - 1;
            }
            DeckCount deckCount = gameStats.drawnDecks[drawnDeckCount];
            // Only overallPoints is added to here; the other fields of the deck entry are left as
            // they are.
            deckCount.overallPoints += points;
            gameStats.drawnDecks[drawnDeckCount] = deckCount;

            // Passes the full updated stats in a single call after every change is done, so the
            // receiver never sees a half-applied update.
            CmdSetGameStats(gameStats);
        }
        #endregion
    }
}
