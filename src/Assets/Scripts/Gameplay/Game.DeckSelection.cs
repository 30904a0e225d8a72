/*
 * Runs the local player's deck and card selection flow: rolling random deck and extra-card offers,
 * applying a chosen deck or extra stack, unlocking decks and buildings as deck levels change,
 * checking for keep upgrades, and selecting building or extra cards for placement. Most paths only
 * act in Free, MultiplayerVS and MultiplayerCoop modes. The methods share flags on the partial
 * class: rollNewRandomDecks asks for a fresh roll of the offer, deckSelectionTriggered tracks
 * whether the selection UI is open, and isNewDeckSelection marks that a pick has just been made.
 * The lists currentNewlyUnlockedDecks and currentNewlyUnlockedBuildingDecks collect unlock
 * highlights until they have been shown once. Actions that change the game record lastPlayerAction
 * last.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using Mirror;
using TerraScape.UI;
using TerraScape.Map;
using TerraScape.Configs;
using TerraScape.Networking;
using TerraScape.Buildings;
using TerraScape.Audio;
using TerraScape.TickSystem;
using TerraScape.WFC;
using TerraScape.Settings;

namespace TerraScape.Gameplay
{
    public partial class Game: MonoBehaviour
    {
        void AllowNewDeckSelection(bool allow, int points)
        {
            // The points argument is not read; every decision below comes from localPlayer,
            // configuration and the rollNewRandomDecks flag.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                if (allow)
                {
                    bool isStartDeckAvailable = true;
                    // At player level 0 or below, with the setting on, the configured start deck
                    // is applied directly instead of rolling an offer. In coop only the server
                    // player does this.
                    if (localPlayer.GetCurrentLevel() <= 0 && GameSettings.gameSettings.startWithLevel0Decks)
                    {
                        DeckType startDeck = Configurations._configs.decks.StartDeck;
                        if ((GameData.loadedData.GetCurrentGameMode() != GameMode.MultiplayerCoop || localPlayer.isServer) && startDeck != DeckType.None)
                        {
                            isStartDeckAvailable = false;
                            Debug.LogFormat("GAME - Auto start with Deck {0}", startDeck);
                            // Passing false skips the game-over check. Adding the deck to the
                            // unlocked set happens after the pick is applied.
                            OnDeckSelected(startDeck, false);
                            localPlayer.AddUnlockedDeck(startDeck);
                        }
                    }
                    // The flag stays true unless the start deck was applied above, so a normal
                    // offer is either checked or rolled here.
                    if (isStartDeckAvailable)
                    {
                        List<DeckType> currentSelectableDecks = localPlayer.GetCurrentSelectableDeckTypes();
                        List<DeckType> currentGuaranteedSelectableDecks = localPlayer.GetGuaranteedAndChosableDecks();
                        List<BuildingType> newUnlockedSelectableBuildings = localPlayer.GetNewlyUnlockedAndChosableBuildings();
                        List<DeckType> newlyUnlockedDecks = localPlayer.GetNewlyUnlockedDecks();

                        // An offer already exists and no reroll was requested, so the code only
                        // checks whether it is out of date. It does this by testing whether it is
                        // missing the main deck of a newly unlocked building or a newly unlocked
                        // deck. A mismatch only sets rollNewRandomDecks; the actual roll happens
                        // on a later call that reaches the else branch.
                        if (!rollNewRandomDecks && currentSelectableDecks.Count > 0)
                        {
                            if (!rollNewRandomDecks && newUnlockedSelectableBuildings.Count > 0)
                            {
                                foreach (BuildingType buildingType in newUnlockedSelectableBuildings)
                                {
                                    rollNewRandomDecks = rollNewRandomDecks || !currentSelectableDecks.Contains(Configurations._configs.buildings.GetBuildingByType(buildingType).MainBuildingInDeck);
                                }
                            }
                            if (!rollNewRandomDecks && newlyUnlockedDecks.Count > 0)
                            {
                                foreach (DeckType deckType in newlyUnlockedDecks)
                                {
                                    rollNewRandomDecks = rollNewRandomDecks || !currentSelectableDecks.Contains(deckType);
                                }
                            }
                        }
                        else
                        {
                            // Defaults used when the keep upgrade step does not set the counts:
                            // one deck and no extra cards.
                            int numberOfSelectableDecks = 1;
                            int numberOfSelectableExtraCards = 0;
                            int numberOfUnlockedExtraCardSlots = MetaProgression.GetData.ExtraCardsData.GetUnlockedExtraCardSlots();
                            if (Configurations._configs.decks.DetermineDeckSelectionCountByKeepUpgrade)
                            {
                                KeepUpgradeStep keepUpgradeStep = currentMapInfo.GetKeepUpgradeStepByKeepLevel(localPlayer.GetCurrentKeepLevel());
                                numberOfSelectableDecks = keepUpgradeStep.selectableDecks;
                                numberOfSelectableExtraCards = keepUpgradeStep.selectableExtras;
                                // Meta-unlocked extra slots are added to the keep step's extra
                                // count. Example: the step gives 0 extras and 2 slots are
                                // unlocked. With the setting on, the count stays 0. With it off,
                                // the count becomes 2. If the step gives 1, the result is 3 either
                                // way.
                                if (GameSettings.gameSettings.addUnlockedExtraSlotsOnlyIfMinOneAvailable && numberOfSelectableExtraCards > 0)
                                {
                                    numberOfSelectableExtraCards += numberOfUnlockedExtraCardSlots;
                                }
                                else if (!GameSettings.gameSettings.addUnlockedExtraSlotsOnlyIfMinOneAvailable)
                                {
                                    numberOfSelectableExtraCards += numberOfUnlockedExtraCardSlots;
                                }
                            }
                            // The configured DeckSelectionCount is used only when the keep step
                            // supplies zero or fewer decks. With keep-based counting off, the
                            // count stays 1 and this fallback is not reached.
                            if (numberOfSelectableDecks <= 0)
                            {
                                numberOfSelectableDecks = Configurations._configs.decks.DeckSelectionCount;
                            }
                            List<DeckType> selectableDecks = new List<DeckType>();
                            // This setting decides which decks are forced into the roll. When on,
                            // the player's guaranteed list is used with no building list. When
                            // off, the newly unlocked decks and newly unlocked buildings are
                            // passed.
                            if (GameSettings.gameSettings.guaranteeNewUnlocksOnlyOnce)
                            {
                                selectableDecks = localPlayer.DetermineRandomSelectableDecks(currentGuaranteedSelectableDecks, null, numberOfSelectableDecks);
                            }
                            else
                            {
                                selectableDecks = localPlayer.DetermineRandomSelectableDecks(newlyUnlockedDecks, newUnlockedSelectableBuildings, numberOfSelectableDecks);
                            }
                            localPlayer.DetermineRandomSelectableExtraCardsByBudget(numberOfSelectableExtraCards);
                            // If the roll produced no decks, the flag stays set so the next call
                            // rolls again. A non-empty result clears it until something requests a
                            // reroll.
                            rollNewRandomDecks = selectableDecks.Count <= 0; 
                            return;
                        }
                    }
                }
                else
                {
                    // Disallowing clears the remaining-selection counter and hides the offer, and
                    // sets the reroll flag so the next allowed call builds a fresh offer.
                    gameMenu.SetLeftDeckSelections(0);
                    gameMenu.HideNewDeckSelection();
                    rollNewRandomDecks = true;
                }
            }
        }

        // SELECTION CARDS


        public void ToggleDeckSelection()
        {
            // Closing only hides the panel. Opening rebuilds the offer first, so the lists read
            // below reflect it.
            if (deckSelectionTriggered)
            {
                gameMenu.HideNewDeckSelection();
            }
            else 
            {
                // In multiplayer the panel will not open while the current turn could be ended.
                // This early return also skips the flag toggle at the end.
                if (GameData.loadedData.IsCurrentGameModeMultiplayer() && CouldEndCurrentTurn())
                {
                    return;
                }
                CheckAllowNewDeckSelection(localPlayer.GetCurrentPoints());

                List<DeckType> newlyUnlockedDecks = localPlayer.GetNewlyUnlockedDecks();
                List<DeckType> newlyUnlockedBuildingDecks = localPlayer.GetNewlyUnlockedBuildingDecks();

                List<DeckType> currentSelectableDecks = localPlayer.GetCurrentSelectableDeckTypes();
                List<CardStack> currentSelectableExtraCardStacks = localPlayer.GetCurrentSelectableExtraCardStacks();

                // The Game-level highlight lists are passed before they are pruned below, so decks
                // unlocked since the last opening are marked on this showing.
                gameMenu.ShowDeckSelection(currentSelectableDecks, newlyUnlockedDecks, newlyUnlockedBuildingDecks, currentNewlyUnlockedDecks, currentNewlyUnlockedBuildingDecks, currentSelectableExtraCardStacks);

                // Building extras offered in this selection are added to the player's set of all
                // unlocked buildings as soon as they are shown, not when picked.
                for(int i = 0; i < currentSelectableExtraCardStacks.Count; i++)
                {
                    ExtraCard currentExtra = Configurations._configs.extraCards.GetExtraByType(currentSelectableExtraCardStacks[i].cardType);
                    if (currentExtra.ExtraCategory.IsBuildingExtra())
                    {
                        localPlayer.AddToAllUnlockedBuildings(currentExtra.BuildingType);
                    }
                }

                // Decks just shown are removed from the highlight lists, so each one is
                // highlighted only on the first opening that offers it.
                currentNewlyUnlockedDecks = currentNewlyUnlockedDecks.Except(currentSelectableDecks).ToList();
                currentNewlyUnlockedBuildingDecks = currentNewlyUnlockedBuildingDecks.Except(currentSelectableDecks).ToList();
            }
            deckSelectionTriggered = !deckSelectionTriggered;
            isNewDeckSelection = false;
        }

        /// <summary>
        /// Applies a picked deck. OnMadeSelection clears the old offer and closes the UI before the
        /// deck's buildings are rolled and the player level advances.
        /// </summary>
        public void OnDeckSelected(DeckType type, bool checkGameOver = true)
        {
            OnMadeSelection();

            AddDeck(type);
            AddToCurrentLevel();

            localPlayer.AddGameStats(type);

            // If points remain and the minimum deck points are reached, rollNewRandomDecks is
            // forced so AllowNewDeckSelection rolls a new offer at once. The counter shows how
            // many picks are left. Otherwise the counter is set to zero.
            if (localPlayer.GetCurrentPoints() > 0 && localPlayer.HasReachedMinDeckPoints())
            {
                rollNewRandomDecks = true;
                AllowNewDeckSelection(true, localPlayer.GetCurrentPoints());
                int leftDeckSelections = localPlayer.GetNumberOfLeftDeckSelections();
                gameMenu.SetLeftDeckSelections(leftDeckSelections);
            }
            else
            {
                gameMenu.SetLeftDeckSelections(0);
            }
            // Multiplayer uses the combined game-over and coop check, and single player uses its
            // own handler. Callers such as the auto start deck pass false to skip both.
            if (checkGameOver)
            {
                if (GameData.loadedData.IsCurrentGameModeMultiplayer())
                {
                    CheckGameOverAndCoopState();
                }
                else
                {
                    CheckAndHandleGameOverState();
                }
            }
            lastPlayerAction = new PlayerAction(type);
        }

        /// <summary>
        /// Same sequence as OnDeckSelected for an extra-card stack, except that no game stats are
        /// recorded for the pick.
        /// </summary>
        public void OnExtraCardStackSelected(CardStack cardStack, bool checkGameOver = true)
        {
            OnMadeSelection();

            AddExtraCardStack(cardStack);
            AddToCurrentLevel();

            if (localPlayer.GetCurrentPoints() > 0 && localPlayer.HasReachedMinDeckPoints())
            {
                rollNewRandomDecks = true;
                AllowNewDeckSelection(true, localPlayer.GetCurrentPoints());
                int leftDeckSelections = localPlayer.GetNumberOfLeftDeckSelections();
                gameMenu.SetLeftDeckSelections(leftDeckSelections);
            }
            else
            {
                gameMenu.SetLeftDeckSelections(0);
            }
            if (checkGameOver)
            {
                if (GameData.loadedData.IsCurrentGameModeMultiplayer())
                {
                    CheckGameOverAndCoopState();
                }
                else
                {
                    CheckAndHandleGameOverState();
                }
            }
            lastPlayerAction = new PlayerAction(cardStack.cardType);
        }

        /// <summary>
        /// Resets everything tied to the current offer: the UI open flag, card interactivity,
        /// tooltips, and the player's guaranteed, selectable-deck and selectable-extra lists.
        /// isNewDeckSelection is then set to mark that a pick was just made.
        /// </summary>
        void OnMadeSelection()
        {
            deckSelectionTriggered = false;
            gameMenu.SetSelectionDecksToNotInteractable();

            gameMenu.HideNewDeckSelection();

            TooltipPanel.Instance.HideTooltip();
            CardInfoDynamicPanel.Instance.HideInfo();
            
            localPlayer.ResetGetGuaranteedDecks();
            localPlayer.ResetCurrentSelectableDecks();
            localPlayer.ResetCurrentSelectableExtras();

            isNewDeckSelection = true;
        }

        /// <summary>
        /// Mirror's Client attribute: both overloads return early with a warning when no network
        /// client is active.
        /// </summary>
        [Client]
        public void CheckNewDeckChoice(bool triggerNotification = true)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Gameplay.Game::CheckNewDeckChoice(System.Boolean)' called when client was not active");
                return;
            }

            // Uses the player's current points as the threshold input for the overload below.
            CheckNewDeckChoice(localPlayer.GetCurrentPoints(), triggerNotification);
        }

        [Client]
        public void CheckNewDeckChoice(int points, bool triggerNotification = true)
        {
            if (!NetworkClient.active)
            {
                Debug.LogWarning("[Client] function 'System.Void TerraScape.Gameplay.Game::CheckNewDeckChoice(System.Int32,System.Boolean)' called when client was not active");
                return;
            }
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                List<BuiltBuilding> buildings = new List<BuiltBuilding>();
                // Coop counts every keep on the map, while other modes count only keeps owned by
                // this player. The upgrade logic runs only when exactly one keep is found; zero or
                // several reset the keep UI to level 0 with no progress.
                if (GameData.loadedData.GetCurrentGameMode() ==  GameMode.MultiplayerCoop) {
                    buildings = localPlayer.GetBuiltBuildings().GetAllByType(BuildingType.Keep);
                }
                else {
                    buildings = localPlayer.GetOwnBuiltBuildings().GetAllOwnByType(localPlayer.GetPlayerId(), BuildingType.Keep);
                }
                if (buildings.Count == 1)
                {
                    bool keepUpgradeAvailable = false;

                    BuiltBuilding playerKeepBuilding = buildings[0];
                    
                    HexCell occupiedCell = hexGrid.GetCell(playerKeepBuilding.coordinates);
                    // The pooled in-world button over the keep's cell shows the upgrade prompt or
                    // is hidden, depending on the result below.
                    BuildingButton buildingButton = gameMenu.inWorldUiPoolingSystem.GetPooledBuildingButton(occupiedCell);

                    KeepUpgradeStep currentKeepUpgradeStep = localPlayer.GetCurrentKeepUpgradeStep();
                    KeepUpgradeStep? nextKeepUpgradeStep = localPlayer.GetNextKeepUpgradeStep();
                    // An upgrade needs a next step whose player level is higher than the current
                    // step's. It is then available in one of two cases: the keep is at level 0 on
                    // a level-0 step, or the points reach the deck threshold for the next step's
                    // player level, scaled by the game speed multiplier. Example: if that
                    // threshold is 120, then 130 points qualify and 110 do not.
                    if ((nextKeepUpgradeStep != null) && currentKeepUpgradeStep.playerLevel < ((KeepUpgradeStep)nextKeepUpgradeStep).playerLevel)
                    {
                        if (localPlayer.GetCurrentKeepLevel() == 0 && currentKeepUpgradeStep.playerLevel == 0 || GameHelper.GetDeckThreshholdForLevel(((KeepUpgradeStep)nextKeepUpgradeStep).playerLevel, GameData.loadedData.gameSpeedPointsMultiplier) <= points)
                        {
                            keepUpgradeAvailable = true;

                            if (triggerNotification)
                            {
                                TriggerKeepUpgradeNotification((KeepUpgradeStep)nextKeepUpgradeStep);
                            }

                            // When an upgrade is available the keep progress bar is shown full.
                            buildingButton.SetContent(Configurations._configs.buildings.UpgradeLoca, Configurations._configs.buildings.UpgradeIcon);
                            gameMenu.SetKeepProgress(1.0f);
                        }
                    }

                    if (keepUpgradeAvailable)
                    {
                        // The deck tree opens automatically only if the player already has a
                        // pending deck choice.
                        if (localPlayer.HasDeckChoice())
                        {
                            OpenDeckTreePanel();
                        }
                    }
                    else
                    {
                        buildingButton.HidePooledObject();
                    }
                    gameMenu.SetKeepUpgradeButtonActive(keepUpgradeAvailable); 
                    gameMenu.SetKeepLevelButton(currentKeepUpgradeStep.keepLevel);
                }
                else
                {
                    gameMenu.SetKeepUpgradeButtonActive(false);
                    gameMenu.SetKeepProgress(0);
                    gameMenu.SetKeepLevelButton(0);
                }
            }
        }

        public void TriggerNewDeckChoice()
        {
            // Multiplayer, and Free mode on Kingdom maps, use the deck tree. Every other case uses
            // the plain deck choice panel.
            if (localPlayer.CanChooseNewDeck())
            {
                if (GameData.loadedData.IsCurrentGameModeMultiplayer() || (GameData.loadedData.GetCurrentGameMode() == GameMode.Free && currentMapInfo.IsKingdomTerra))
                {
                    OpenDeckTreePanel();
                }
                else
                {
                    OpenDeckChoicePanel();
                }
            }
        }
        void OpenDeckChoicePanel()
        {
            DeselectCurrentPreview();
            
            // Marks a pending choice and disables the random selection button while the choice is
            // open.
            localPlayer.SetHasDeckChoice(true);
            gameMenu.SetDeckSelectionButtonActive(false);

            // Choices are unlockable decks for the next keep level, drawn from the player's
            // unlocked decks without the keep.
            List<DeckType> deckChoices = GameHelper.GetUnlockableDeckTypesByKeepLevel(localPlayer.GetUnlockedDecksWithoutKeep(), currentMapInfo, localPlayer.GetNextKeepUpgradeStep().keepLevel, false, true);
            // On a scenario map with nothing left to choose, the keep is upgraded directly and the
            // selection state and points display are refreshed, with no panel shown. This return
            // also skips recording lastPlayerAction.
            if (currentMapInfo.IsScenarioTerra && deckChoices.Count == 0)
            {
                UpgradeKeep();
                CheckAllowNewDeckSelection(localPlayer.GetCurrentPoints());
                gameMenu.UpdateKeepPoints(localPlayer.GetCurrentPoints());
                return;
            }
            else if (deckChoices != null && deckChoices.Count > 0)
            {
                gameMenu.HideNewDeckSelection();
                gameMenu.SetCardsInteractable(false);
                gameMenu.ShowDeckChoice(deckChoices);
            }
            else
            {
                // With no choices on other maps, the choice panel is hidden and a reroll is
                // requested. DeckChoiceOpened is still recorded.
                gameMenu.HideDeckChoice();
                rollNewRandomDecks = true;
            }
            lastPlayerAction = new PlayerAction(PlayerAction.PlayerActionType.DeckChoiceOpened);
        }
        
        // SELECTED CARDS
        public void UnlockBuilding(Building building, Deck deck, int increasedPoints)
        {
            // The deck level changes first, so building unlocks and lost unlocks from the new
            // points are applied before the deck's own unlock state is checked.
            CheckNewlyUnlockedBuildings(building, increasedPoints);
            
            // A deck seen for the first time is added to the unlocked, guaranteed and newly
            // unlocked lists and to the highlight list, and the glossary is notified. An already
            // unlocked deck skips all of this.
            if (!currentGame.localPlayer.GetUnlockedDecks().Contains(deck.DeckType))
            {
                localPlayer.AddUnlockedDeck(deck.DeckType);
                localPlayer.AddGuaranteedDeck(deck.DeckType);
                localPlayer.AddNewlyUnlockedDeck(deck.DeckType);
                currentNewlyUnlockedDecks.Add(deck.DeckType);

                onDeckUnlockedUpdateGlossary?.Invoke(deck.DeckType);
            }
            DeckLevel deckLevel = localPlayer.GetCurrentDeckDeckLevel(deck.DeckType);
            localPlayer.AddNewlyUnlockedBuilding(building.BuildingType);

            CheckAllowNewDeckSelection(localPlayer.GetCurrentPoints());
            
            // The selection button is enabled only when selections remain and at least one deck is
            // unlocked. OnDeckChosen and ToggleDeckTreePanel use the same rule.
            bool active = localPlayer.GetNumberOfLeftDeckSelections(localPlayer.GetCurrentPoints()) > 0;
            gameMenu.SetDeckSelectionButtonActive(active && localPlayer.GetUnlockedDecks().Count > 0);
            
            gameMenu.UpdateKeepPoints(localPlayer.GetCurrentPoints());
            gameMenu.UpdateDeckProgress(deckLevel, true);

            CheckGameOverAndCoopState();
        }

        public void ToggleDeckTreePanel()
        {
            // Does nothing if no DeckTreePanel is registered with UiManager.
            if (UiManager.TryGetPanel(out DeckTreePanel deckTreePanel))
            {
                if (gameMenu.IsDeckTreeActive())
                {
                    // Closing clears the pending choice and restores card interaction and the
                    // selection button.
                    localPlayer.SetHasDeckChoice(false);
                    gameMenu.SetCardsInteractable(true);
                    bool active = localPlayer.GetNumberOfLeftDeckSelections(localPlayer.GetCurrentPoints()) > 0;
                    gameMenu.SetDeckSelectionButtonActive(active && localPlayer.GetUnlockedDecks().Count > 0);
                    gameMenu.SetTreeDecksToNotInteractable();
                    gameMenu.HideDeckTree();
                }
                else if (deckTreePanel.CanOpen())
                {
                    DeselectCurrentPreview();

                    gameMenu.SetDeckSelectionButtonActive(false);
                    gameMenu.HideNewDeckSelection();
                    gameMenu.SetCardsInteractable(false);
                    gameMenu.ShowDeckTree();
                }
            }
        }
        /// <summary>
        /// Opens the tree unconditionally and marks a pending deck choice. CheckNewDeckChoice and
        /// TriggerNewDeckChoice call this when a keep upgrade choice is due.
        /// </summary>
        public void OpenDeckTreePanel()
        {
            DeselectCurrentPreview();
            localPlayer.SetHasDeckChoice(true);
            gameMenu.SetDeckSelectionButtonActive(false);
            gameMenu.HideNewDeckSelection();
            
            gameMenu.SetCardsInteractable(false);
            gameMenu.ShowDeckTree();
            lastPlayerAction = new PlayerAction(PlayerAction.PlayerActionType.DeckTreeOpened);
        }
        /// <summary>
        /// Completes a keep upgrade choice from either the choice panel or the tree. The deck is
        /// unlocked, made guaranteed and flagged as newly unlocked.
        /// </summary>
        public void OnDeckChosen(DeckType chosenDeck)
        {
            localPlayer.AddUnlockedDeck(chosenDeck);
            localPlayer.AddNewlyUnlockedDeck(chosenDeck);
            localPlayer.AddGuaranteedDeck(chosenDeck);
            lastPlayerAction = new PlayerAction(PlayerAction.PlayerActionType.DeckChosen);
            localPlayer.SetHasDeckChoice(false);
            // The highlight list gets the deck only once, and the glossary event fires only on
            // that first addition.
            if (!currentNewlyUnlockedDecks.Contains(chosenDeck))
            {
                currentNewlyUnlockedDecks.Add(chosenDeck);
                onDeckUnlockedUpdateGlossary?.Invoke(chosenDeck);
            }
            DeckLevel deckLevel = localPlayer.GetCurrentDeckDeckLevel(chosenDeck);
            
            // Buildings already reachable at the deck's current level are marked as newly
            // unlocked, so a chosen deck that already has progress brings its buildings into the
            // next offer.
            List<BuildingType> newlyUnlockedBuildings = GameHelper.GetUnlockedBuildingsInDeck(chosenDeck, deckLevel.level, GameData.loadedData.gameSpeedPointsMultiplier);
            localPlayer.AddNewlyUnlockedBuildings(newlyUnlockedBuildings);

            // The keep is upgraded before the selection state is rechecked, so the check sees the
            // new keep level.
            UpgradeKeep();
            CheckAllowNewDeckSelection(localPlayer.GetCurrentPoints());
            TriggerDeckUnlockNotification(chosenDeck);

            bool active = localPlayer.GetNumberOfLeftDeckSelections(localPlayer.GetCurrentPoints()) > 0;
            gameMenu.SetDeckSelectionButtonActive(active && localPlayer.GetUnlockedDecks().Count > 0);
            
            gameMenu.UpdateKeepPoints(localPlayer.GetCurrentPoints());

            gameMenu.UpdateDeckProgress(deckLevel, true);
            
            // Both the choice panel and the tree are disabled and hidden here, because either one
            // may have been used to make the choice.
            gameMenu.SetChoiceDecksToNotInteractable();
            gameMenu.SetTreeDecksToNotInteractable();

            gameMenu.SetCardsInteractable(true);

            gameMenu.HideDeckChoice();
            gameMenu.HideDeckTree();
            CheckGameOverAndCoopState();
        }

        private void TriggerDeckUnlockNotification(DeckType newlyUnlockedDeck)
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                // Unlike CanTriggerUnlockNotification, this check leaves out the ScenarioJustWon
                // state, and it also ignores DeckType.None.
                if (localPlayer.GetGameOverState() == GameOverState.running || localPlayer.GetGameOverState() == GameOverState.SPWon || localPlayer.GetGameOverState() == GameOverState.MPWon)
                {
                    if (newlyUnlockedDeck != DeckType.None)
                    {
                        Debug.LogFormat("NEW DECK UNLOCKED: {0}", newlyUnlockedDeck);
                        gameMenu.TriggerDeckUnlockNotification(newlyUnlockedDeck);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a change in deck points from a building and adjusts the building unlocks to
        /// match. A null result from IncreaseDeckLevel means there is no deck to update and nothing
        /// happens.
        /// </summary>
        public void CheckNewlyUnlockedBuildings(Building building, int deckIncreasePoints)
        {
            DeckLevel oldDeckLevel = localPlayer.IncreaseDeckLevel(building, deckIncreasePoints);
            if (oldDeckLevel != null)
            {
                // The returned level is treated as the level after the change, and the earlier
                // level is derived from it. Example: level 5 after +2 gives an old level of 3, so
                // buildings unlocked between 3 and 5 are looked up.
                int newLevel = oldDeckLevel.level;
                int oldLevel = newLevel - deckIncreasePoints;
                gameMenu.UpdateDeckProgress(oldDeckLevel, true);

                List<BuildingType> currentNewlyUnlockedBuildings = GameHelper.GetNowNewlyUnlockedBuildingsInDeck(building.MainBuildingInDeck, oldLevel, newLevel, GameData.loadedData.gameSpeedPointsMultiplier);
                if (deckIncreasePoints > 0)
                {
                    // Each newly unlocked building's main deck is added to the building-deck
                    // highlights and to the guaranteed decks. Duplicates are not filtered out. A
                    // reroll is requested only if something was unlocked.
                    localPlayer.AddNewlyUnlockedBuildings(currentNewlyUnlockedBuildings);
                    TriggerBuildingUnlockNotifications(currentNewlyUnlockedBuildings, building.MainBuildingInDeck, newLevel);

                    foreach(BuildingType buildingType in currentNewlyUnlockedBuildings)
                    {
                        DeckType deckType = Configurations._configs.buildings.GetBuildingByType(buildingType).MainBuildingInDeck;
                        currentNewlyUnlockedBuildingDecks.Add(deckType);
                        localPlayer.AddGuaranteedDeck(deckType);
                    }

                    if (currentNewlyUnlockedBuildings.Count > 0)
                    {
                        gameMenu.HideNewDeckSelection();
                        rollNewRandomDecks = true;
                    }
                }
                else if (deckIncreasePoints < 0) // -> Level - 1
                {
                    List<BuildingType> currentLostUnlockedBuildings = GameHelper.GetNowNewlyUnlockedBuildingsInDeck(building.MainBuildingInDeck, newLevel, oldLevel, GameData.loadedData.gameSpeedPointsMultiplier);
                    bool selectableDeckChanged = false;
                    foreach (BuildingType buildingType in currentLostUnlockedBuildings)
                    {
                        if (!currentNewlyUnlockedBuildings.Contains(buildingType))
                        {
                            localPlayer.RemoveNewlyUnlockedBuilding(buildingType);
                            // The building's own main deck is the one removed from the guaranteed
                            // decks, not the main deck of each lost building.
                            localPlayer.RemoveGuaranteedDeck(building.MainBuildingInDeck);
                            selectableDeckChanged = true;
                        }
                    }
                    if (selectableDeckChanged)
                    {
                        gameMenu.HideNewDeckSelection();
                        rollNewRandomDecks = true;
                    }
                }
            }
        }

        private void TriggerBuildingUnlockNotifications(List<BuildingType> newlyUnlockedBuildings, DeckType deckType, int deckLevel)
        {
            // Every unlocked building is logged, but the UI gets one combined notification for the
            // deck and level.
            if (CanTriggerUnlockNotification() && newlyUnlockedBuildings.Count > 0)
            {
                foreach (BuildingType newlyUnlockedBuilding in newlyUnlockedBuildings)
                {
                    Debug.LogFormat("NEW BUILDING UNLOCKED: {0}", newlyUnlockedBuilding);
                }
                gameMenu.TriggerBuildingUnlockNotification(deckType, deckLevel, newlyUnlockedBuildings);
            }
        }
        public void TriggerKeepUpgradeNotification(KeepUpgradeStep keepUpgradeStep)
        {
            // Only notifies when the step's keep level differs from the current one and the menu's
            // recorded notification level is below the step's player level. This suppresses a
            // repeat prompt for a step that was already announced.
            if (CanTriggerUnlockNotification() && localPlayer.GetCurrentKeepLevel() != keepUpgradeStep.keepLevel && gameMenu.GetUpgradeKeepNotificationLevel() < keepUpgradeStep.playerLevel)
            {
                Debug.LogFormat("KEEP CAN BE UPGRADED TO LEVEL: {0}", keepUpgradeStep.keepLevel);
                gameMenu.TriggerKeepUpgradeNotification(keepUpgradeStep);
            }
        }

        private bool CanTriggerUnlockNotification()
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                // Notifications are allowed only in the three selection modes and only while
                // running or after a win, including a scenario just won.
                if (localPlayer.GetGameOverState() == GameOverState.running || localPlayer.GetGameOverState() == GameOverState.SPWon || localPlayer.GetGameOverState() == GameOverState.MPWon || localPlayer.GetGameOverState() == GameOverState.ScenarioJustWon)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddDeck(DeckType type)
        {
            // Sandbox and decks with no configuration add nothing. Otherwise the deck's buildings
            // are rolled, including any reroll flag and random unlocks. The menu receives them
            // with the previous and current deck thresholds for its progress display.
            if (GameData.loadedData.GetCurrentGameMode() != GameMode.Sandbox && Configurations._configs.decks.GetDeckByType(type) != null)
            {
                List<BuildingType> randomUnlockedBuildings = new List<BuildingType>();
                bool buildingRerolls = false;
                List <BuildingStack> randomDeckBuildings = localPlayer.DetermineRandomDeckBuildings(type, out buildingRerolls, out randomUnlockedBuildings);
                gameMenu.AddDeck(type, localPlayer.GetPreviousDeckThreshhold(), localPlayer.GetCurrentDeckThreshhold(), randomDeckBuildings, buildingRerolls, randomUnlockedBuildings);
            }
        }

        public void AddExtraCardStack(CardStack cardStack)
        {
            if (GameData.loadedData.GetCurrentGameMode() != GameMode.Sandbox)
            {
                // An extra type with no configuration is ignored. Building extras become a
                // building stack with the pick's count, while other extras go to the extra-card
                // hand. In both cases the player is told about the pick.
                ExtraCard currentExtra = Configurations._configs.extraCards.GetExtraByType(cardStack.cardType);
                if (currentExtra != null)
                {
                    if (currentExtra.ExtraCategory.IsBuildingExtra())
                    {
                        gameMenu.AddBuilding(new BuildingStack(currentExtra.BuildingType, currentExtra.LegendaryBuildingType, cardStack.count));
                    }
                    else
                    {
                        gameMenu.AddExtraCards(new List<CardStack>() { cardStack });
                    }
                    localPlayer.OnExtraStackSelected(cardStack);
                }
            }
        }

        public void AddBuilding(BuildingType buildingType, LegendaryBuildingType legendaryBuildingType, int count = 1, bool byCheat = false)
        {
            BuildingStack newBuilding = new BuildingStack(buildingType, legendaryBuildingType, count);
            AddDeckBuildings(new List<BuildingStack>() { newBuilding }, byCheat);
        }

        public void AddDeckBuildings(List<BuildingStack> buildingStacks, bool byCheat = false)
        {
            // In Sandbox, buildings are added only through cheats, and only for types the player
            // does not already hold. The new stack is built from the type and a true flag, so the
            // given count and legendary type are not used.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
            {
                if (byCheat)
                {
                    for (int i = 0; i < buildingStacks.Count; i++)
                    {
                        if (!localPlayer.HasCurrentSelectableBuilding(buildingStacks[i].buildingType, buildingStacks[i].legendaryBuildingType))
                        {
                            BuildingStack stack = new BuildingStack(buildingStacks[i].buildingType, true);
                            localPlayer.AddBuildings(stack);
                            gameMenu.AddBuilding(stack);
                        }
                    }
                }
            }
            else if (buildingStacks.Count > 0)
            {
                // Outside Sandbox, a non-empty list is added to both the player data and the menu.
                // An empty list adds nothing.
                localPlayer.AddBuildings(buildingStacks);
                gameMenu.AddBuildings(buildingStacks);
            }
            else if (buildingStacks.Count < 0)
            {
                localPlayer.AddBuildings(buildingStacks);
                gameMenu.AddBuildings(buildingStacks);
            }
        }

        public void AddExtra(ExtraCardType type, int count = 1, bool byCheat = false)
        {
            CardStack extraCardStack = new CardStack(type, count);
            AddExtraCards(new List<CardStack>() { extraCardStack }, byCheat);
        }

        void AddExtraCards(List<CardStack> cardStacks, bool byCheat = false)
        {
            // Follows the same Sandbox rule as AddDeckBuildings. A cheat adds a flagged stack per
            // extra type not yet held, ignoring the requested count.
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Sandbox)
            {
                if (byCheat)
                {
                    for (int i = 0; i < cardStacks.Count; i++)
                    {
                        if (!localPlayer.HasCurrentSelectableExtraCard(cardStacks[i].cardType))
                        {
                            CardStack stack = new CardStack(cardStacks[i].cardType, true);
                            localPlayer.AddExtraCards(stack);
                            gameMenu.AddExtraCards(new List<CardStack>() { stack });
                        }
                    }
                }
            }
            else if (cardStacks.Count > 0)
            {
                localPlayer.AddExtraCards(cardStacks);
                gameMenu.AddExtraCards(cardStacks);
            }
        }

        public void OnBuildingSelected(BuildingType type, LegendaryBuildingType legendaryBuildingType)
        {
            // Clicking the building that is already previewed, with the same legendary type,
            // deselects it. A different building replaces the preview. With no preview, the
            // building is simply selected.
            if (currentPreview != null)
            {
                if (currentBuildingData == null || ((BuildingData)currentBuildingData).buildingType != type || ((BuildingData)currentBuildingData).legendaryBuildingType != legendaryBuildingType)
                {
                    DeselectPreview(currentPreview.hexCell);
                    SelectBuilding(type, legendaryBuildingType);
                }
                else
                {
                    DeselectPreview(currentPreview.hexCell);
                }   
            }
            else
            {
                SelectBuilding(type, legendaryBuildingType);
            }
        }

        void SelectBuilding(BuildingType type, LegendaryBuildingType legendaryBuildingType)
        {
            // Clears any extra card, marker or ping selection, so only one placement mode is
            // active at a time.
            currentExtraCard = null;
            currentMarker = null;
            currentPing = null;

            foreach (BuildingStack bc in localPlayer.GetCurrentSelectableBuildings())
            {
                // A building is selectable only if the player holds a stack of that type and
                // legendary type with cards left. The first match returns after the preview is
                // created.
                if (bc.buildingType == type && bc.legendaryBuildingType == legendaryBuildingType && bc.count > 0)
                {
                    gameMenu.SelectBuildingCardButtonByType(type, legendaryBuildingType);

                    BuildingVariant specialVariant = BuildingVariant.Base;
                    // Keeps use the variant from the current keep upgrade step. Challenge mode
                    // takes it from GameManager, while other modes look it up by the player's keep
                    // level on the current map.
                    if (type == BuildingType.Keep)
                    {
                        KeepUpgradeStep currentKeepUpgradeStep;
                        if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge) {
                            currentKeepUpgradeStep = GameManager.GetChallengeKeepUpgradeStep();
                        }
                        else {
                            currentKeepUpgradeStep = currentMapInfo.GetKeepUpgradeStepByKeepLevel(localPlayer.GetCurrentKeepLevel());
                        }
                        specialVariant = currentKeepUpgradeStep.keepVariant;
                    }
                    Building building = Configurations._configs.buildings.GetBuildingByType(type);
                    // A random prefab is picked only from variants that are not meta-locked. It is
                    // stored with a random rotation in currentBuildingData, which
                    // OnBuildingSelected compares on the next click.
                    List<Building.WeightedPrefab> weightedPrefabs = building.WeightedPrefabs.GetAllNotMetaUnlockableOrMetaUnlocked();
                    int currentPrefabIndex = building.GetRandomPrefabIndex(weightedPrefabs, specialVariant);
                    currentBuildingData = new BuildingData(building, legendaryBuildingType, currentPrefabIndex);
                    currentRotation = GameHelper.GetRandomRotation(building.RotationStep);
                    CreatePreview(building.WeightedPrefabs[currentPrefabIndex].GetPrefab(currentSeasonalEventType));

                    if (UiManager.TryGetPanel(out BuildingPreviewPanel buildingPreviewPanel))
                    {
                        buildingPreviewPanel.SetContentActive(true);
                    }
                    return;
                }
            }

            // No matching stack with cards left: the card button and info panel are cleared and
            // any preview is removed.
            gameMenu.DeselectCurrentCardButton();
            CardInfoDynamicPanel.Instance.TryHideInfo();

            if (currentPreview != null)
            {
                DeselectPreview(currentPreview.hexCell);
            }
        }

        public void OnExtraCardSelected(ExtraCardType type)
        {
            // Same toggle rule as OnBuildingSelected: the same extra card deselects, another one
            // switches, and no preview means a plain selection.
            if (currentPreview != null)
            {
                if (currentExtraCard == null || currentExtraCard.CardType != type)
                {
                    DeselectPreview(currentPreview.hexCell);
                    SelectExtraCard(type);
                }
                else
                {
                    DeselectPreview(currentPreview.hexCell);
                }
            }
            else
            {
                SelectExtraCard(type);
            }
        }
    }
}
