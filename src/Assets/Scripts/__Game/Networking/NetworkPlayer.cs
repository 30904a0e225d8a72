/*
 * Client-side logic for one networked player's card offers: it draws random deck and extra-card
 * choices, turns a level-based budget into card stack sizes, and merges picked buildings into the
 * player's selectable buildings. Fairness in the draws comes from deterministics collections,
 * which are counters keyed by enum value. For decks, extra categories and extras, a count of 0
 * means the option is still eligible in the current cycle, and the counters are reset once nothing
 * eligible is left. Each local change is pushed to the server through a matching Cmd call.
 * OnExtraStackSelected stores the unspent budget in extraBudgetDeterministics, and the next
 * budget-based draw reads it back, so leftover value carries from one offer to the next.
 */
using DG.Tweening;
using MyBox;
using Mirror;
using System;
using System.Linq;
using System.Collections.Generic;
using TerraScape.Gameplay;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TerraScape.Configs;
using Steamworks;

namespace TerraScape.Networking
{
    public partial class NetworkPlayer : NetworkBehaviour
    {
        #region DETERMINISTIC DATA

        // NOTE: Deterministics all need to get synced to the server in case that there is a host migration
        // Everything that should be immediately visible is synced with commands, e.g. new deck/building acquired, card used etc

        [Client]
        public CardStack GetCurrentSelectableExtraCards(ExtraCardType type)
        {
            // Without an active client this returns default(CardStack), whose fields are all
            // default values, instead of the zero-count stack built below for a missing type.
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'TerraScape.Configs.CardStack TerraScape.Networking.NetworkPlayer::GetCurrentSelectableExtraCards(TerraScape.Configs.ExtraCardType)' called when client was not active");
                return default(CardStack);
            }
            // FindIndex gives the first entry of the requested type, or -1 when the list has none.
            int index = currentSelectableExtraCards.FindIndex(x => x.cardType == type);
            if (index > -1)
            {
                return currentSelectableExtraCards[index];
            }
            // A type that is not offered still yields a stack with count 0, so callers can read
            // count without first checking that the type is present.
            return new CardStack(type, 0);
        }

        [Client]
        public bool HasCurrentSelectableExtraCard(ExtraCardType type)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Boolean TerraScape.Networking.NetworkPlayer::HasCurrentSelectableExtraCard(TerraScape.Configs.ExtraCardType)' called when client was not active");
                return default(bool);
            }
            // An entry of the right type with count 0 does not end the scan; the result is true
            // only if some entry of that type has a positive count.
            for (int i = 0; i < currentSelectableExtraCards.Count; i++)
            {
                if (currentSelectableExtraCards[i].cardType == type && currentSelectableExtraCards[i].count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        [Client]
        public int GetCurrentSelectableExtraCardCount(ExtraCardType type)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Int32 TerraScape.Networking.NetworkPlayer::GetCurrentSelectableExtraCardCount(TerraScape.Configs.ExtraCardType)' called when client was not active");
                return default(int);
            }
            // Returns the count of the first entry of the type, so an absent type and an exhausted
            // one both give 0.
            for (int i = 0; i < currentSelectableExtraCards.Count; i++)
            {
                if (currentSelectableExtraCards[i].cardType == type)
                {
                    return currentSelectableExtraCards[i].count;
                }
            }
            return 0;
        }

        [Client]
        public int GetNumberOfLeftDeckSelections(int? points = null)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Int32 TerraScape.Networking.NetworkPlayer::GetNumberOfLeftDeckSelections(System.Nullable`1<System.Int32>)' called when client was not active");
                return default(int);
            }
            // The base level is the player's own level; in cooperative multiplayer it is raised to
            // the highest level reached by any player when that is higher.
            int level = GetCurrentLevel();
            if (Gameplay.GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop && playerGameData.overallHighestPlayerLevel > currentLevel)
            {
                level = playerGameData.overallHighestPlayerLevel;
            }
            int offsetToNearest2 = level;
            int pointsToUse = GetCurrentPoints();
            if (points.HasValue)
            {
                // When points are passed in, counting starts from the level
                // GetLevelFromPoints_WrongCalc derives from those points rather than from the base
                // level, and those points are the ones tested against thresholds.
                offsetToNearest2 = GameHelper.GetLevelFromPoints_WrongCalc(points.Value, GameData.defaultGameSpeedPointsMultiplier);
                pointsToUse = points.Value;
            }
            if (pointsToUse > 0)
            {
                int next = offsetToNearest2;
                // The empty loop body is intended: next advances while the points still reach the
                // deck threshold for level next, so it stops at the first level whose threshold is
                // not met.
                for (; pointsToUse >= GameHelper.GetDeckThreshholdForLevel(next, GameData.defaultGameSpeedPointsMultiplier); next++)
                {
                }
                // The result is measured from the base level, not from the starting point.
                // Example: base level 3, points reaching the thresholds for 3 and 4 but not 5, so
                // next stops at 5 and the method returns 2.
                return next - level;
            }
            // Zero or negative points mean no selections are left, whatever the level.
            return 0;
        }

        [Client]
        public void SetCurrentSelectableExtras(List<CardStack> extraCardStacks)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::SetCurrentSelectableExtras(System.Collections.Generic.List`1<TerraScape.Configs.CardStack>)' called when client was not active");
                return;
            }
            // Stores a copy, so later edits to the caller's list do not change the offered extras,
            // then sends the new list to the server.
            currentSelectableExtraCardStacks = new List<CardStack>(extraCardStacks);
            CmdSetCurrentSelectableExtras(currentSelectableExtraCardStacks);
        }

        [Client]
        public void ResetCurrentSelectableExtras()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::ResetCurrentSelectableExtras()' called when client was not active");
                return;
            }
            // Clear works in place, so a list previously handed out by
            // GetCurrentSelectableExtraCardStacks is emptied as well, provided no Set call has
            // replaced the field since.
            currentSelectableExtraCardStacks.Clear();
            CmdSetCurrentSelectableExtras(currentSelectableExtraCardStacks);
        }

        [Client]
        public List<CardStack> GetCurrentSelectableExtraCardStacks()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Configs.CardStack> TerraScape.Networking.NetworkPlayer::GetCurrentSelectableExtraCardStacks()' called when client was not active");
                return default(List<CardStack>);
            }
            // Returns the field itself, not a copy; a caller that edits it changes local state
            // without a command being sent.
            return currentSelectableExtraCardStacks;
        }

        [Client]
        public void SetCurrentSelectableDecks(List<DeckType> randomDecks)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::SetCurrentSelectableDecks(System.Collections.Generic.List`1<TerraScape.Configs.DeckType>)' called when client was not active");
                return;
            }
            // Copies the list before storing and syncing it, the same way as the extras setter.
            currentSelectableDecks = new List<DeckType>(randomDecks);
            CmdSetCurrentSelectableDecks(currentSelectableDecks);
        }

        [Client]
        public void ResetCurrentSelectableDecks()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::ResetCurrentSelectableDecks()' called when client was not active");
                return;
            }
            // Clears in place and syncs the empty list, so the server also sees that no decks are
            // offered.
            currentSelectableDecks.Clear();
            CmdSetCurrentSelectableDecks(currentSelectableDecks);
        }

        [Client]
        public List<DeckType> DetermineRandomSelectableDecks(List<DeckType> guaranteedDecks = null, List<BuildingType> guaranteedBuildings = null, int maxDeckCount = 1)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Configs.DeckType> TerraScape.Networking.NetworkPlayer::DetermineRandomSelectableDecks(System.Collections.Generic.List`1<TerraScape.Configs.DeckType>,System.Collections.Generic.List`1<TerraScape.Configs.BuildingType>,System.Int32)' called when client was not active");
                return default(List<DeckType>);
            }
            // result is filled in priority order: guaranteed decks first, then decks derived from
            // guaranteed buildings, then random draws up to maxDeckCount.
            List<DeckType> result = new List<DeckType>();

            // only get unlocked decks
            List<DeckType> unlockedDecks = new List<DeckType>(GetUnlockedDecksWithoutKeep());

            // so at the start, get the ones that have not been picked yet
            var remaining_decks = deckDeterministics.Where(x => x.count == 0).ToList();

            // reset the deterministics for deck selection, if there are no remaining decks, to force equal syncying on all clients
            if (remaining_decks.Count == 0)
            {
                // When every deck has been offered in this cycle, all counts return to 0 so a new
                // cycle starts from the same state on every client.
                deckDeterministics.SetCountToAll(0);
            }
            foreach (var unlocked in unlockedDecks)
            {
                // Makes sure each unlocked deck has an entry in deckDeterministics; the filters
                // below only look at existing entries, so a deck without one could never be drawn.
                deckDeterministics.TryAddWithCount((int)unlocked, 0);
            }

            // set all guaranteed decks
            if (guaranteedDecks != null)
            {

                // A guaranteed deck is added only once and counted as offered. It is removed from
                // unlockedDecks so the random fill cannot pick it again. A guaranteed deck that is
                // not unlocked is still offered.
                foreach (var guaranteed in guaranteedDecks)
                {
                    if (guaranteed != DeckType.None)
                    {
                        if (!result.Contains(guaranteed))
                        {
                            result.Add(guaranteed);
                            deckDeterministics.AddCount((int)guaranteed, 1);
                        }
                        if (unlockedDecks.Contains(guaranteed))
                        {
                            unlockedDecks.Remove(guaranteed);
                        }
                    }
                }
            }

            if (guaranteedBuildings != null)
            {
                foreach (var guaranteed in guaranteedBuildings)
                {
                    if (guaranteed != BuildingType.None)
                    {
                        // A guaranteed building guarantees the deck its MainBuildingInDeck names,
                        // with the same duplicate and removal handling as guaranteed decks.
                        var deckType = Configurations._configs.buildings.GetBuildingByType(guaranteed).MainBuildingInDeck;
                        if (!result.Contains(deckType))
                        {
                            result.Add(deckType);
                            deckDeterministics.AddCount((int)deckType, 1);
                        }
                        if (unlockedDecks.Contains(deckType))
                        {
                            unlockedDecks.Remove(deckType);
                        }
                    }
                }
            }



            // Random fill only tops up to maxDeckCount. If the guaranteed entries already reach or
            // pass it, nothing is drawn and result is not trimmed.
            if (result.Count < maxDeckCount && unlockedDecks.Count > 0)
            {
                int max = maxDeckCount - result.Count;
                for (int i = 0; i < max && unlockedDecks.Count > 0; i++)
                {
                    // Eligibility is recomputed on each pass because the previous pass changed
                    // counts; Keep is left out of this emptiness check.
                    remaining_decks = deckDeterministics.Where(x => x.count == 0 && x.enumValue != (int)DeckType.Keep).ToList();
                    // if we ran out of remaining decks, we want to reset the deterministics (basically shuffle)
                    // reset the deterministics for deck selection, if there are no remaining decks, to force equal syncying on all clients
                    if (remaining_decks.Count == 0)
                    {
                        // set everything to 0, and then the ones that have been decided: set to 1
                        deckDeterministics.SetCountToAll(0);
                        // Example: all eligible counts are 1 and result holds deck A. Every count
                        // drops to 0 and A alone goes back to 1, so the new cycle cannot offer A
                        // twice in this draw.
                        foreach (var selected in result)
                        {
                            deckDeterministics.SetCount((int)selected, 1);
                        }
                    }

                    // A candidate must be both unused in this cycle and still in unlockedDecks,
                    // which already excludes guaranteed and previously drawn decks. If none
                    // qualifies, the pass adds nothing and fewer than maxDeckCount decks are
                    // offered.
                    remaining_decks = deckDeterministics.Where(x => x.count == 0 && unlockedDecks.Contains((DeckType)x.enumValue)).ToList();
                    if (remaining_decks.Count > 0)
                    {
                        // The random value is used as an index into remaining_decks, so each
                        // candidate is drawn from that list on equal terms.
                        int index = Helper.RandomRange(0, remaining_decks.Count);
                        DeckType selectedDeckType = (DeckType)remaining_decks[index].enumValue;
                        deckDeterministics.AddCount((int)selectedDeckType, 1);
                        result.Add(selectedDeckType);
                        unlockedDecks.Remove(selectedDeckType);
                    }
                }
            }
            // SetCurrentSelectableDecks stores and syncs a copy of result; the updated counters
            // are synced next, and the stored copy is what the caller receives.
            SetCurrentSelectableDecks(result);
            CmdSetDeckDeterministics(deckDeterministics);
            return currentSelectableDecks;

        }

        [Client]
        public List<DeckType> GetCurrentSelectableDeckTypes()
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Configs.DeckType> TerraScape.Networking.NetworkPlayer::GetCurrentSelectableDeckTypes()' called when client was not active");
                return default(List<DeckType>);
            }
            return currentSelectableDecks;
        }

        public bool HasSelectableDecks()
        {
            // Has no client guard and only reads the locally held list.
            if (currentSelectableDecks.Count > 0)
            {
                return true;
            }
            return false;
        }

        [Client]
        void OnDeckBuildingPicked(BuildingType deckBuilding, List<DeckBuilding> unlockedBuildings)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::OnDeckBuildingPicked(TerraScape.Configs.BuildingType,System.Collections.Generic.List`1<TerraScape.Configs.DeckBuilding>)' called when client was not active");
                return;
            }
            // The picked building's counter drops by its pickAfterCards, floored at 0, while every
            // other unlocked building gains 1 for being passed over. Example: count 5 with
            // pickAfterCards 3 becomes 2; count 2 becomes 0.
            foreach (var building in unlockedBuildings)
            {
                if (building.buildingType == deckBuilding)
                {
                    int left = Mathf.Max(0, buildingDeterministics.GetCount((int)building.buildingType) - building.pickAfterCards);
                    buildingDeterministics.SetCount((int)building.buildingType, left);
                }
                else
                {
                    buildingDeterministics.AddCount((int)building.buildingType, 1);
                }
            }

            // The whole building counter set is sent after the loop, so the server receives one
            // consistent update for the pick.
            CmdSetBuildingDeterministics(buildingDeterministics);
        }



        [Client]
        public List<CardStack> DetermineRandomSelectableExtraCardsByBudget(int maxExtraCount = 1)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Configs.CardStack> TerraScape.Networking.NetworkPlayer::DetermineRandomSelectableExtraCardsByBudget(System.Int32)' called when client was not active");
                return default(List<CardStack>);
            }
            // The spending budget is the deck budget for the current level plus the value left
            // over from the last extra pick.
            int levelPoints = GameHelper.GetDeckBudgetForLevel(GetCurrentLevel(), GameData.defaultGameSpeedPointsMultiplier);
            int additionalMoney = extraBudgetDeterministics;

            int remainingBudget = levelPoints + additionalMoney;

            var result = new List<CardStack>();
            if (maxExtraCount > 0)
            {

                var cats = new List<ExtraCardCategory>();
                var extraCategories = GameHelper.GetUnlockedExtraCategoriesTypesByKeepLevel(Game.currentGame.currentMapInfo, currentKeepLevel, true, true);
                // Taken before the new categories are registered, so the reset below only happens
                // when every existing category entry has been used in this cycle.
                var remainingCatsWithBudget = extraCategoryDeterministics.Where(x => x.count == 0).ToList();
                var extras = new List<ExtraCardType>();
                // Extra types unlocked at the current keep level; each gets an entry in
                // extraDeterministics below so it can be drawn.
                var unlockedExtrasByKeepLevel = GameHelper.GetUnlockedExtraTypesByKeepLevel(Game.currentGame.currentMapInfo, currentKeepLevel, true);

                // reset the deterministics for deck selection, if there are no remaining decks, to force equal syncying on all clients
                if (remainingCatsWithBudget.Count == 0)
                {
                    // Starts a new category cycle on all clients once every category has been
                    // offered.
                    extraCategoryDeterministics.SetCountToAll(0);
                }

                foreach (var unlocked in extraCategories)
                {
                    extraCategoryDeterministics.TryAddWithCount((int)unlocked, 0);
                }
                foreach (var unlocked in unlockedExtrasByKeepLevel)
                {
                    extraDeterministics.TryAddWithCount((int)unlocked, 0);
                }

                // cats starts empty, so this check passes whenever maxExtraCount is positive and
                // at least one category is unlocked.
                if (cats.Count < maxExtraCount && extraCategories.Count > 0)
                {
                    // Each pass picks at most one category. The loop also ends when
                    // extraCategories runs out, because each pick removes its category from that
                    // list.
                    for (int i = 0; i < maxExtraCount && extraCategories.Count > 0; i++)
                    {

                        // get the remaining cats that have not been selected yet AND have extras in budget
                        remainingCatsWithBudget = new List<Deterministics>();
                        // First pass: an unused category counts only if it holds at least one
                        // extra priced within the budget. This decides whether a reset is needed,
                        // and does not yet check unlocks.
                        foreach (var remaining in extraCategoryDeterministics)
                        {
                            if (remaining.count == 0)
                            {
                                // is this category even possible? Check this by going through the existing extras
                                bool inBudget = false;
                                var extrasInCat = Configurations._configs.extraCards.GetExtrasByCategory((ExtraCardCategory)remaining.enumValue);
                                for (int j = 0; j < extrasInCat.Count; j++)
                                {
                                    if (extrasInCat[j].ExtraValue <= remainingBudget)
                                    {
                                        // at least 1 extra in this category that is in the remaining budget
                                        inBudget = true;
                                        break;
                                    }
                                }

                                if (inBudget)
                                {
                                    remainingCatsWithBudget.Add(remaining);
                                }
                            }
                        }

                        // reset the deterministics for deck selection, if there are no remaining decks, to force equal syncying on all clients
                        if (remainingCatsWithBudget.Count == 0)
                        {
                            // No affordable unused category remains, so the cycle restarts with
                            // the categories already chosen in this call kept at 1, which prevents
                            // the same category appearing twice.
                            extraCategoryDeterministics.SetCountToAll(0);
                            foreach (var category in cats)
                            {
                                extraCategoryDeterministics.SetCount((int)category, 1);
                            }
                        }

                        remainingCatsWithBudget = new List<Deterministics>();

                        // Second pass, after a possible reset: this time the affordable extra must
                        // also be unlocked, so the category can really produce a card.
                        foreach (var remaining in extraCategoryDeterministics)
                        {
                            if (remaining.count == 0)
                            {
                                //check whether there are extras in this category that are in the budget and are unlocked, otherwise it shouldn't be selectable
                                bool inBudget = false;
                                var extrasInCat = Configurations._configs.extraCards.GetExtrasByCategory((ExtraCardCategory)remaining.enumValue);
                                for (int j = 0; j < extrasInCat.Count; j++)
                                {
                                    if (extrasInCat[j].ExtraValue <= remainingBudget && extrasInCat[j].isUnlocked(true))
                                    {
                                        inBudget = true;
                                        break;
                                    }
                                }

                                if (inBudget)
                                {
                                    remainingCatsWithBudget.Add(remaining);
                                }
                            }
                        }

                        // If nothing qualifies even after the reset, this pass picks nothing and
                        // fewer categories than maxExtraCount are offered.
                        if (remainingCatsWithBudget.Count > 0)
                        {
                            int index = Helper.RandomRange(0, remainingCatsWithBudget.Count);
                            ExtraCardCategory selectedCat = (ExtraCardCategory)remainingCatsWithBudget[index].enumValue;

                            // Removing the category shrinks the loop's extraCategories condition,
                            // and its counter is raised so later passes skip it.
                            extraCategories.Remove(selectedCat);
                            cats.Add(selectedCat);
                            extraCategoryDeterministics.AddCount((int)selectedCat, 1);
                        }
                    }
                }

                // For each chosen category, one concrete extra is drawn, because a category can
                // hold several extras of different value.
                for (int i = 0; i < cats.Count; i++)
                {
                    // after having determined the cats we now need to choose an extra with the cat, because some cats don't always contain the same extra
                    var extrasInCat = new List<Deterministics>();
                    for (int j = 0; j < extraDeterministics.Count; j++)
                    {
                        var currentCard = Configurations._configs.extraCards.GetExtraByType((ExtraCardType)extraDeterministics[j].enumValue);
                        // An extra is a candidate when it belongs to the category, costs no more
                        // than the budget, is unused in this cycle and is unlocked.
                        if (currentCard != null && currentCard.ExtraCategory == cats[i]
                            && currentCard.ExtraValue <= remainingBudget && extraDeterministics[j].count == 0
                            && currentCard.isUnlocked(true))
                        {
                            extrasInCat.Add(extraDeterministics[j]);
                        }
                    }

                    // there is no possible extra card with that criteria left, then we reset
                    if (extrasInCat.Count == 0)
                    {
                        // With no candidate left, every extra in this category goes back to 0.
                        // Extras already chosen in this call are then set back to 1 so they are
                        // not offered twice.
                        for (int j = 0; j < extraDeterministics.Count; j++)
                        {
                            var currentCard = Configurations._configs.extraCards.GetExtraByType((ExtraCardType)extraDeterministics[j].enumValue);
                            if (currentCard != null && currentCard.ExtraCategory == cats[i])
                            {
                                extraDeterministics.SetCount(extraDeterministics[j].enumValue, 0);
                            }
                        }
                        for (int j = 0; j < extras.Count; j++)
                        {
                            extraDeterministics.SetCount((int)extras[j], 1);
                        }
                    }

                    // The same filter as above runs again so that it sees the counts after a
                    // possible reset.
                    extrasInCat = new List<Deterministics>();
                    for (int j = 0; j < extraDeterministics.Count; j++)
                    {
                        var currentCard = Configurations._configs.extraCards.GetExtraByType((ExtraCardType)extraDeterministics[j].enumValue);
                        if (currentCard != null && currentCard.ExtraCategory == cats[i]
                            && currentCard.ExtraValue <= remainingBudget && extraDeterministics[j].count == 0
                            && currentCard.isUnlocked(true))
                        {
                            extrasInCat.Add(extraDeterministics[j]);
                        }
                    }

                    if (extrasInCat.Count > 0)
                    {
                        // Drawing only from candidates priced within the budget means the stack
                        // size computed later is at least 1 for a positive ExtraValue.
                        int index = Helper.RandomRange(0, extrasInCat.Count);
                        ExtraCardType selected = (ExtraCardType)extrasInCat[index].enumValue;
                        extraDeterministics.AddCount((int)selected, 1);
                        extras.Add(selected);
                        unlockedExtrasByKeepLevel.Remove(selected);

                        // decrease points of all cards, security but shouldn't be necessary, because selection is properly made I think?
                        var extraCardsOfSameType = Configurations._configs.extraCards.GetExtrasByCategory(cats[i]);
                        // The chosen extra's counter was raised, while the other extras in its
                        // category are lowered by their PickAfterCards, floored at 0, so they
                        // become eligible sooner. Example: count 4 with PickAfterCards 2 becomes
                        // 2.
                        for (int j = 0; j < extraCardsOfSameType.Count; j++)
                        {
                            if (extraCardsOfSameType[j].CardType != selected)
                            {
                                int left = Mathf.Max(0, extraDeterministics.GetCount((int)extraCardsOfSameType[j].CardType) - extraCardsOfSameType[j].PickAfterCards);
                                extraDeterministics.SetCount((int)extraCardsOfSameType[j].CardType, left);
                            }
                        }
                    }
                }


                // now extras are determined, we need to 'calculate' the cardstack type of each
                for (int i = 0; i < extras.Count; i++)
                {
                    // number of cards according to remaining budget
                    var cardStack = GetExtrasByBudget(extras[i]);

                    // Each chosen extra gets a stack sized from the whole budget, not a share of
                    // it, since the player takes only one stack and pays for it in
                    // OnExtraStackSelected.
                    result.Add(cardStack);
                }

                // Both counter sets are sent only after all picks, so the server gets the final
                // state of this draw.
                CmdSetExtraCategoryDeterministics(extraCategoryDeterministics);
                CmdSetExtraDeterministics(extraDeterministics);



            }
            // Runs even when maxExtraCount is 0 or less, which syncs an empty offer and clears the
            // previous one.
            SetCurrentSelectableExtras(result);
            return result;
        }

        [Client]
        public CardStack GetExtrasByBudget(ExtraCardType extraType)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'TerraScape.Configs.CardStack TerraScape.Networking.NetworkPlayer::GetExtrasByBudget(TerraScape.Configs.ExtraCardType)' called when client was not active");
                return default(CardStack);
            }
            int value = Configurations._configs.extraCards.GetExtraByType(extraType).ExtraValue;
            int levelPoints = GameHelper.GetDeckBudgetForLevel(GetCurrentLevel(), GameData.defaultGameSpeedPointsMultiplier);
            int additionalMoney = extraBudgetDeterministics;
            // Integer division sets the stack size to as many cards as the budget buys. Example:
            // budget 10 and value 3 give 3 cards. An ExtraValue of 0 would make this throw a
            // DivideByZeroException.
            int cardStack = (levelPoints + additionalMoney) / value;

            return new CardStack(extraType, cardStack);
        }

        [Client]
        public void OnExtraStackSelected(CardStack cardStack)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::OnExtraStackSelected(TerraScape.Configs.CardStack)' called when client was not active");
                return;
            }
            // Marks that the player used this turn's deck-or-extra choice before the stack is
            // applied.
            SetChoseDeckOrExtraThisTurn(true);

            // everything about building bonus should be handled in the extracards script, nothing special here
            var extraInfo = Configurations._configs.extraCards.GetExtraByType(cardStack.cardType);
            int levelPoints = GameHelper.GetDeckBudgetForLevel(GetCurrentLevel(), GameData.defaultGameSpeedPointsMultiplier);
            int additionalMoney = extraBudgetDeterministics;
            // The leftover is the full budget minus what the taken stack cost. Example: level
            // budget 8 plus carried 2, with 3 cards of value 3, leaves 1.
            int remainingBudget = levelPoints + additionalMoney - cardStack.count * extraInfo.ExtraValue;
            // The leftover replaces the carried amount, so the next budget-based draw and
            // GetExtrasByBudget start from it.
            extraBudgetDeterministics = remainingBudget;
            if (extraInfo.ExtraCategory.IsBuildingExtra())
            {
                // special handling for buildings!
                AddBuildings(new BuildingStack(extraInfo.BuildingType, extraInfo.LegendaryBuildingType, cardStack.count));
            }
            else
            {
                // Extras that are not buildings go to the card inventory unchanged; building
                // extras instead become a building stack keyed by their building and legendary
                // building types.
                AddExtraCards(cardStack);
            }


        }

        [Client]
        public void AddBuildings(List<BuildingStack> buildings)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::AddBuildings(System.Collections.Generic.List`1<TerraScape.Configs.BuildingStack>)' called when client was not active");
                return;
            }
            // Works on a copy of the current selectable buildings and stores the finished list in
            // one call at the end.
            List<BuildingStack> list = new List<BuildingStack>(GetCurrentSelectableBuildings());

            var newBuildings = new List<BuildingStack>();

            for (int j = 0; j < buildings.Count; j++)
            {
                bool existed = false;
                int indexToRemove = -1;
                for (int i = 0; i < list.Count; i++)
                {
                    // Stacks merge only when both buildingType and legendaryBuildingType match.
                    // Counts add together, so a negative input count removes cards, and the total
                    // is floored at 0.
                    if (buildings[j].buildingType == list[i].buildingType && buildings[j].legendaryBuildingType == list[i].legendaryBuildingType)
                    {
                        int newCardstackCount = Mathf.Max(0, list[i].count + buildings[j].count);
                        list[i] = new BuildingStack(buildings[j].buildingType, buildings[j].legendaryBuildingType, newCardstackCount);
                        existed = true;

                        if (newCardstackCount == 0)
                        {
                            indexToRemove = i;
                        }
                    }
                }

                // A type that did not exist yet is kept only when its count is positive. A merged
                // stack that reached 0 is removed right away, and later inputs search the
                // shortened list again.
                if (!existed && buildings[j].count > 0) newBuildings.Add(buildings[j]);
                else if (indexToRemove > -1)
                {
                    list.RemoveAt(indexToRemove);
                }
            }


            // New stacks are appended after all merges, so an input can never merge into a stack
            // that was only just added.
            list.AddRange(newBuildings);

            SetCurrentSelectableBuildings(list);
            // Only buildings new to the selectable list are registered as unlocked; increasing an
            // existing stack does not register it again.
            for (int i = 0; i < newBuildings.Count; i++)
            {
                AddToAllUnlockedBuildings(newBuildings[i].buildingType);

            }
        }

        [Client]
        public void AddBuildings(BuildingStack building)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::AddBuildings(TerraScape.Configs.BuildingStack)' called when client was not active");
                return;
            }
            // The single-stack version applies the same merge, floor and removal rules to one
            // input.
            List<BuildingStack> list = new List<BuildingStack>(GetCurrentSelectableBuildings());
            bool existed = false;
            int indexToRemove = -1;
            for (int i = 0; i < list.Count; i++)
            {
                if (building.buildingType == list[i].buildingType && building.legendaryBuildingType == list[i].legendaryBuildingType)
                {
                    int newCardstackCount = Mathf.Max(0, list[i].count + building.count);
                    list[i] = new BuildingStack(building.buildingType, building.legendaryBuildingType, newCardstackCount);
                    existed = true;

                    if (newCardstackCount == 0)
                    {
                        indexToRemove = i;
                    }
                }
            }

            // A new positive stack is appended and registered as unlocked immediately; a zero or
            // negative stack of an unknown type is ignored.
            if (!existed && building.count > 0)
            {
                list.Add(building);
                AddToAllUnlockedBuildings(building.buildingType);
            }
            else if (indexToRemove > -1)
            {
                list.RemoveAt(indexToRemove);
            }

            // The list is stored even when nothing changed, so a call with a count of 0 still
            // rewrites the selectable buildings.
            SetCurrentSelectableBuildings(list);

        }

        #endregion
    }


}
