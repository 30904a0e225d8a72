/*
 * Acts as the facade for the in-game UI: gameplay code calls its methods, and most of them pass
 * straight through to one serialized panel, to the points manager, or to a singleton such as
 * NoticeManager, CardInfoStaticPanel or DialogPanel. Start swaps the overlay, notice manager and
 * pooling-system fields for their static instances before it activates the overlay. Pause, console
 * and game-over state meet here: pausing toggles the hint tooltips, an active console makes the
 * deck selection and buildings panels non-interactable, and once the settings mark the game as
 * over, ToggleIngamePanels does nothing. It also owns the hide-all-UI toggle and wires the undo
 * and finish-game buttons.
 */
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.HintSystem;
using TerraScape.Loca;
using TerraScape.Map;
using TerraScape.Objectives;
using TerraScape.WFC;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TerraScape.UI
{
    /// <summary>
    /// Unity adds a Canvas and a CanvasGroup automatically when this component is put on a
    /// GameObject that lacks them.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    [RequireComponent(typeof(CanvasGroup))]
    public class GameMenu : MonoBehaviour
    {
        /// <summary>
        /// Read only through GetCanvasScaleFactor, so it has to be assigned in the inspector before
        /// that property is used.
        /// </summary>
        [SerializeField]
        private Canvas canvas;

        [SerializeField]
        private ConsolePanel consolePanel;

        [SerializeField]
        private PointsManager pointsManager;

        [SerializeField]
        private IngameMultiplayerPanel ingameMultiplayerPanel;

        /// <summary>
        /// FormerlySerializedAs lets scenes and prefabs saved under the old field name keep their
        /// reference after the rename.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("decksPanel")]
        private DeckSelectionPanel deckSelectionPanel;

        [SerializeField]
        private DeckChoicePanel deckChoicePanel;

        [SerializeField]
        private DeckTreePanel deckTreePanel;

        [SerializeField]
        private BuildingsPanel buildingsPanel;

        [SerializeField]
        private DeckProgressPanel deckProgressPanel;

        [SerializeField]
        private GlossaryPanel glossaryPanel;

        [SerializeField]
        [FormerlySerializedAs("challengeNamePanel")]
        private ChallengeInfoPanel challengeInfoPanel;

        [SerializeField]
        private WorldTooltipPanel worldTooltipPanel;

        [SerializeField]
        private WorldTooltipSystem worldTooltipSystem;

        [SerializeField]
        private TutorialPanel tutorialPanel;

        /// <summary>
        /// The old serialized name is kept so existing references survive the rename.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("unlockDeckNotification")]
        private UnlockDeckAndBuildingNotification unlockDeckAndBuildigNotification;

        [SerializeField]
        private UpgradeKeepNotification upgradeKeepNotification;

        /// <summary>
        /// The inspector value is replaced by OverlayPanel.Instance in SetReferences when Start
        /// runs.
        /// </summary>
        [SerializeField]
        private OverlayPanel overlay;

        [SerializeField]
        private NotificationHistory notificationHistory;

        /// <summary>
        /// Replaced by NoticeManager.Instance in SetReferences, so every notice call made after
        /// Start goes to the singleton.
        /// </summary>
        [SerializeField]
        private NoticeManager noticeManager;

        [SerializeField]
        private MapRatingPanel mapRatingPanel;

        [SerializeField]
        private DeckButtonPanel deckButtonPanel;

        [SerializeField]
        private KeepButtonPanel keepButtonPanel;

        /// <summary>
        /// Public and serialized, but overwritten in SetReferences with the static
        /// pointsLabelPoolingSystem instance.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("pointsLabelPoolingSystem")]
        public InWorldUiPoolingSystem inWorldUiPoolingSystem;

        [SerializeField]
        private TerraScape.Objectives.ObjectivePanel objectivePanel;

        [SerializeField]
        private EOGRecyclingPanel eogRecyclingPanel;

        [SerializeField]
        private Button undoButton;

        [SerializeField]
        private Button finishGameButton;

        [SerializeField]
        private GameObject cheatHint;

        /// <summary>
        /// ToggleShowAllUIElements activates or deactivates these GameObjects; null entries are
        /// skipped.
        /// </summary>
        [SerializeField]
        private RectTransform[] toggableUIContent;

        /// <summary>
        /// Handled the same way as toggableUIContent by ToggleShowAllUIElements.
        /// </summary>
        [SerializeField]
        private RectTransform[] toggableCanvasContent;

        /// <summary>
        /// Localization IDs for the heading and question of the Yes/No dialog opened by
        /// SelectFinishGame.
        /// </summary>
        [SerializeField]
        private string finishGameDialogHeadingLocaId = "ui_finish_game";

        [SerializeField]
        private string finishGameDialogDescriptionLocaId = "ui_finish_game_question";

        /// <summary>
        /// Starts true, meaning all UI is visible; only ToggleShowAllUIElements flips it.
        /// </summary>
        private bool showAllUIElements = true;

        public PointsManager PointsManager { get => pointsManager; }
        /// <summary>
        /// Named like a method but a property; it returns the current scale factor of the Canvas.
        /// </summary>
        public float GetCanvasScaleFactor { get => canvas.scaleFactor; }

        public bool ShowAllUiElements { get => showAllUIElements; }

        /// <summary>
        /// Mirrors the console panel's active flag, which also decides panel interactability after
        /// each console view change.
        /// </summary>
        public bool isConsoleActive { get => consolePanel.isActive; }

        /// <summary>
        /// SetReferences must run before the overlay is activated, because it replaces the overlay
        /// field with OverlayPanel.Instance.
        /// </summary>
        private void Start()
        {
            SetReferences();

            overlay.ActivateContent(true, null, true);
        }

        /// <summary>
        /// Resolves the singletons at Start rather than relying on inspector links.
        /// </summary>
        private void SetReferences()
        {
            overlay = OverlayPanel.Instance;
            noticeManager = NoticeManager.Instance;

            inWorldUiPoolingSystem = InWorldUiPoolingSystem.pointsLabelPoolingSystem;
        }

        /// <summary>
        /// Not called from Start; the caller decides when the glossary and the settings panel of
        /// the Esc menu are set up.
        /// </summary>
        public void Initialize()
        {
            glossaryPanel.Initialize();
            EscMenuPanel.Instance.SettingsPanel.Intitialize();
        }

        public void OnClick()
        {

        }

        /// <summary>
        /// Returns silently when UiManager has no EscMenuPanel or that panel refuses to open; only
        /// then is pause toggled.
        /// </summary>
        public void OnEsc()
        {
            EscMenuPanel escMenuPanel;
            if (UiManager.TryGetPanel(out escMenuPanel) == false)
                return;
            if (escMenuPanel.CanOpen() == false)
                return;

            TogglePause();
        }

        public void TogglePause()
        {
            GameManager.TogglePause();
        }

        /// <summary>
        /// Passing controlEscPanel false changes only the in-game panels and leaves the Esc menu
        /// alone. In-game panels are turned on only when not paused and not over, e.g. paused false
        /// with isOver false gives ToggleIngamePanels(true).
        /// </summary>
        public void SetPaused(bool paused = true, bool controlEscPanel = true)
        {
            if (controlEscPanel)
            {
                EscMenuPanel.Instance.ActivateMenuPanel(paused);
            }

            ToggleIngamePanels(!paused && !Settings.CurrentSettings.isOver);
        }

        /// <summary>
        /// The map rating panel is always opened in game-over mode; show affects only
        /// ToggleIngamePanels, which returns early once the game is over. The finish button is
        /// disabled when the game is already over.
        /// </summary>
        public void ShowGameOverPanel(bool show = true)
        {
            mapRatingPanel.OpenPanelGameOver();
            ToggleIngamePanels(show);
            if (Settings.CurrentSettings.isOver)
            {
                SetFinishGameInteractable(false);
            }
        }

        /// <summary>
        /// Leaves the finish button usable exactly while the game is not over.
        /// </summary>
        public void ShowScenarioMapRatingPanel()
        {
            mapRatingPanel.ShowScenarioMapRatingPanel();
            ToggleIngamePanels(true);
            SetFinishGameInteractable(!Settings.CurrentSettings.isOver);
        }

        /// <summary>
        /// Unlike ToggleIngamePanels this is not gated by the game-over flag, and it hides panel
        /// content instead of deactivating GameObjects.
        /// </summary>
        public void HideInGamePanels()
        {
            //Toggle ingame panel
            buildingsPanel.ActivateContent(false, null, true);
            deckProgressPanel.ActivateContent(false, null, true);

            unlockDeckAndBuildigNotification.HideNotification();
            upgradeKeepNotification.HideNotification();

            mapRatingPanel.ShowPanel(false);

            deckSelectionPanel.ShowSelectionPanel(false, false);

            //Toggle hint tooltip
            GlobalHintManager.SetTooltipPanelState(false);
        }

        /// <summary>
        /// Once the game is over nothing changes, so tooltip state stays as it was. Otherwise both
        /// notifications are hidden whether active is true or false; only the hint tooltip panel
        /// follows active.
        /// </summary>
        public void ToggleIngamePanels(bool active)
        {
            if (Settings.CurrentSettings.isOver)
                return;

            unlockDeckAndBuildigNotification.HideNotification();
            upgradeKeepNotification.HideNotification();

            GlobalHintManager.SetTooltipPanelState(active);
        }

        /// <summary>
        /// Deactivates the panels' whole GameObjects; the map overlay takes a hide flag, hence the
        /// negation.
        /// </summary>
        public void ShowIngamePanels(bool active)
        {
            glossaryPanel.gameObject.SetActive(active);
            notificationHistory.gameObject.SetActive(active);
            buildingsPanel.gameObject.SetActive(active);
            deckProgressPanel.gameObject.SetActive(active);

            MapOverlayManager.HideUI(!active);
        }

        /// <summary>
        /// Flips the flag first, then applies it to both content arrays and the map overlay.
        /// </summary>
        public void ToggleShowAllUIElements()
        {
            showAllUIElements = !showAllUIElements;

            // When hiding, the current placement preview is deselected so none stays on the map
            // while the UI is hidden.
            if (showAllUIElements == false)
            {
                Game.currentGame.DeselectCurrentPreview();
            }

            foreach (var rectTransform in toggableUIContent)
            {
                if (rectTransform != null)
                {
                    rectTransform.gameObject.SetActive(showAllUIElements);
                }
            }

            foreach (var rectTransform in toggableCanvasContent)
            {
                if (rectTransform != null)
                {
                    rectTransform.gameObject.SetActive(showAllUIElements);
                }
            }

            // MapOverlayManager.HideUI expects a hide flag, so the visibility flag is negated.
            MapOverlayManager.HideUI(!showAllUIElements);
        }

        /// <summary>
        /// After cycling to the next view, the deck selection and buildings panels are interactable
        /// only while the console is inactive.
        /// </summary>
        public void ToggleNextConsoleView()
        {
            consolePanel.ToggleNextView();

            SetComponentsInteractable(!consolePanel.isActive);
        }

        /// <summary>
        /// Always passes ConsoleView.inactive to the console panel, then sets interactability from
        /// the console's resulting active state.
        /// </summary>
        public void ToggleConsoleView(ConsoleView view)
        {
            consolePanel.ToggleView(ConsoleView.inactive);

            SetComponentsInteractable(!consolePanel.isActive);
        }

        public void ProcessConsoleInput()
        {
            consolePanel.ProcessConsoleInput();
        }

        public void ClearConsole()
        {
            consolePanel.ClearConsole();
        }

        public void AppendToConsoleOutput(string text)
        {
            consolePanel.AppendToConsoleOutput(text);
        }

        /// <summary>
        /// Both callbacks are optional and forwarded unchanged to the console panel.
        /// </summary>
        public void WaitForYNInput(string text, Action callbackYes = null, Action callbackNo = null)
        {
            consolePanel.WaitForYNInput(text, callbackYes, callbackNo);
        }

        public void NavigateTroughConsoleHistory(ConsoleHistoryNavigation direction)
        {
            consolePanel.NavigateTroughHistory(direction);
        }

        public NotificationHistoryPanel GetNotificationHistoryPanel()
        {
            return notificationHistory.GetNotificationHistoryPanel;
        }

        public LogPanel GetMultiplayerLogPanel()
        {
            return notificationHistory.GetMultiplayerLogPanel;
        }

        /// <summary>
        /// Hides at most one notification per call: the unlock notification if it is hideable,
        /// otherwise the keep-upgrade notification if that one is.
        /// </summary>
        public void OnHideNotification()
        {
            if (unlockDeckAndBuildigNotification.isHideable)
            {
                unlockDeckAndBuildigNotification.HideNotification();
            }
            else if (upgradeKeepNotification.isHideable)
            {
                upgradeKeepNotification.HideNotification();
            }
        }

        public void OnHideNotificationFilters()
        {
            notificationHistory.HideNotificationFilters();
        }

        /// <summary>
        /// Sets the pause flag on the notification history.
        /// </summary>
        public void PauseNotifications(bool state)
        {
            notificationHistory.IsPaused = state;
        }

        public void AddKeepHasBeenUpgradedNotificationEntry(int level)
        {
            upgradeKeepNotification.KeepHasBeenUpgradedNotificationEntry(level);
        }

        /// <summary>
        /// Queues into the notification history instead of showing the notification directly; the
        /// other Trigger methods below do the same.
        /// </summary>
        public void TriggerDeckUnlockNotification(DeckType newlyUnlockedDeck)
        {
            notificationHistory.QueueDeckUnlockNotification(newlyUnlockedDeck);
        }

        public void TriggerBuildingUnlockNotification(DeckType deckType, int deckLevel, List<BuildingType> newlyUnlockedBuildings)
        {
            notificationHistory.QueueBuildingUnlockNotification(deckType, deckLevel, newlyUnlockedBuildings);
        }

        public void TriggerKeepUpgradeNotification(KeepUpgradeStep keepUpgradeStep)
        {
            notificationHistory.QueueKeepUpgradeNotification(keepUpgradeStep);
        }

        public void TriggerQuestCompletedNotification(QuestObjective questObjective)
        {
            notificationHistory.QueueQuestCompletedNotification(questObjective);
        }

        public int GetUpgradeKeepNotificationLevel()
        {
            return upgradeKeepNotification.KeepUpgradeNotificationLevel;
        }

        /// <summary>
        /// True when either the unlock or the keep-upgrade notification is active.
        /// </summary>
        public bool IsAnyNotificationActive()
        {
            if (unlockDeckAndBuildigNotification.isActive || upgradeKeepNotification.isActive)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Type codes: 0 means any, 1 the deck/building unlock notification, 2 the keep-upgrade
        /// notification; any other value, e.g. 3, returns false.
        /// </summary>
        public bool IsNotificationActive(int type)
        {
            if (type == 0)
                return IsAnyNotificationActive();
            else if (type == 1)
                return unlockDeckAndBuildigNotification.isActive;
            else if (type == 2)
                return upgradeKeepNotification.isActive;
            return false;
        }

        public void SetUpgradeKeepNotificationPanelLevel(int level)
        {
            upgradeKeepNotification.KeepUpgradeNotificationLevel = level;
        }

        public void AddNotificationEntry(NotificationType notificationType, string locaID, LocaTag[] locaParams)
        {
            notificationHistory.AddNotificationEntry(notificationType, locaID, locaParams);
        }

        /// <summary>
        /// Logs the count, then adds the entries one by one in list order.
        /// </summary>
        public void AddNotificationsEntries(List<NotificationEntryData> notificationEntryDatas)
        {            
            Debug.Log("Notification Entries Loading Instance: "+notificationEntryDatas.Count);
            foreach (var notificationEntryData in notificationEntryDatas)
            {
                notificationHistory.AddNotificationEntry(notificationEntryData);
            }
        }

        /// <summary>
        /// Does nothing when the history has no notification history panel.
        /// </summary>
        public void InitNotificationPanel()
        {
            if (notificationHistory.GetNotificationHistoryPanel != null)
            {
                notificationHistory.GetNotificationHistoryPanel.Init();
            }
        }

        public void ToggleNotificationPanel()
        {
            notificationHistory.ToggleNotificationPanel();
        }

        /// <summary>
        /// Builds a General notification from the merge loca ID in the configs, with one style tag
        /// carrying the merged building's loca, tagged as Building, in white.
        /// </summary>
        public void AddMergedBuildingNotificationEntry(MergedBuilding mergedBuilding)
        {
            AddNotificationEntry(NotificationType.General, Configurations._configs.mergedBuildings.MergeNotificationLocaID,
                new LocaTag[] { new LocaTagStyle(mergedBuilding.MergedBuildingLoca, LocaTagType.Building, Color.white, true) });
        }

        public void ShowMedalNotice(MapRanking ranking)
        {
            noticeManager.ShowMedalNotice(ranking);
        }

        public void ShowTierNotice(TierType tierType)
        {
            noticeManager.ShowTierNotice(tierType);
        }

        /// <summary>
        /// This notice and the two extra-slot notices below are anchored at the points manager's
        /// keep level transform.
        /// </summary>
        public void ShowDeckSelectionSlotNotice()
        {
            noticeManager.ShowDeckSelectionSlotNotice(pointsManager.KeepLevelTransform);
        }

        public void ShowExtraSelectionSlotNotice()
        {
            noticeManager.ShowExtraSelectionSlotNotice(pointsManager.KeepLevelTransform);
        }

        public void ShowExtraSelectionSlotNoticeWithDelay()
        {
            noticeManager.ShowExtraSelectionSlotNoticeWithDelay(pointsManager.KeepLevelTransform);
        }

        public void ShowMergedBuildingNotice(MergedBuilding mergedBuilding, MergedBuildingFormationOnMap formationOnMap, Vector3 mergedBuildingCenterPosition)
        {
            noticeManager.ShowMergedBuildingNotice(mergedBuilding, formationOnMap, mergedBuildingCenterPosition);
        }

        public void ShowRecyclingNoticeAtCard(BuildingType buildingType, int points)
        {
            noticeManager.ShowRecyclingNoticeAtCard(buildingType, points);
        }

        public void ShowRecyclingNoticeAtCard(ExtraCardType cardType, int points)
        {
            noticeManager.ShowRecyclingNoticeAtCard(cardType, points);
        }

        /// <summary>
        /// Only the deck selection and buildings panels are affected; the console toggles call
        /// this.
        /// </summary>
        public void SetComponentsInteractable(bool interactible)
        {
            deckSelectionPanel.SetInteractable(interactible);
            buildingsPanel.SetInteractable(interactible);
        }

        /// <summary>
        /// Applies the same flag to the keep-upgrade button first, then to the deck selection
        /// button.
        /// </summary>
        public void SetDeckAndKeepButtonActive(bool enabled = true)
        {
            SetKeepUpgradeButtonActive(enabled);
            SetDeckSelectionButtonActive(enabled);
        }

        public void SetDeckSelectionButtonActive(bool enabled = true)
        {
            pointsManager.SetDeckButtonActive(enabled);
        }

        public void SetLeftDeckSelections(int leftDeckSelections)
        {
            pointsManager.SetDeckButtonCount(leftDeckSelections);
        }

        /// <summary>
        /// Only enabled reaches the points manager.
        /// </summary>
        public void SetKeepUpgradeButtonActive(bool enabled = true, Action onClicked = null)
        {
            pointsManager.SetKeepButtonActive(enabled);
        }

        public void SetDeckTreeButtonActive(bool interactable)
        {
            pointsManager.SetDeckTreeButtonActive(interactable);
        }

        public bool IsKeepButtonActive()
        {
            return pointsManager.IsKeepButtonActive();
        }

        public void SetKeepLevelButton(int level)
        {
            pointsManager.SetKeepButtonCounter(level);
        }

        public void SetKeepFocusButton(bool enabled)
        {
            pointsManager.SetKeepFocusButton(enabled);
        }

        public void SetKeepCurrentProgress(int points)
        {
            pointsManager.SetKeepCurrentProgress(points);
        }

        public void SetKeepProgress(float progress)
        {
            pointsManager.SetKeepProgress(progress);
        }

        /// <summary>
        /// Ignored when the choice panel is already open or the list is null or empty. The panel is
        /// opened before the decks are added to it.
        /// </summary>
        public void ShowDeckChoice(List<DeckType> unlockableDecks)
        {
            if (deckChoicePanel.isActive == false && unlockableDecks != null && unlockableDecks.Count > 0)
            {
                deckChoicePanel.ShowChoicePanel(true);
                deckChoicePanel.AddDeckChoice(unlockableDecks);
            }
        }

        public void HideDeckChoice()
        {
            deckChoicePanel.ShowChoicePanel(false);
        }

        public bool IsDeckChoiceActive()
        {
            return deckChoicePanel.isActive;
        }

        public void SetChoiceDecksToNotInteractable()
        {
            deckChoicePanel.SetDecksToNotInteractable();
        }

        /// <summary>
        /// Opens the tree only when it is not already active.
        /// </summary>
        public void ShowDeckTree()
        {
            if (deckTreePanel.isActive == false)
            {
                deckTreePanel.ShowTreePanel(true);
            }
        }

        public void HideDeckTree()
        {
            deckTreePanel.ShowTreePanel(false);
        }

        public bool IsDeckTreeActive()
        {
            return deckTreePanel.isActive;
        }

        public void SetTreeDecksToNotInteractable()
        {
            deckTreePanel.SetDecksToNotInteractable();
        }

        public void InitializeDeckTreePanel()
        {
            deckTreePanel.Initialize();
        }

        /// <summary>
        /// Nothing happens when decks is null or empty; the other lists are passed on unchanged.
        /// </summary>
        public void ShowDeckSelection(List<DeckType> decks, List<DeckType> newlyUnlockedDecks, List<DeckType> newlyUnlockedBuildingDecks, List<DeckType> currentNewlyUnlockedDecks, List<DeckType> currentNewlyUnlockedBuildingDecks, List<CardStack> currentSelectableExtraCardStacks)
        {
            if (decks != null && decks.Count > 0)
            {
                deckSelectionPanel.ShowSelectionPanel(true);
                deckSelectionPanel.AddDeckSelection(decks, newlyUnlockedDecks, newlyUnlockedBuildingDecks, currentNewlyUnlockedDecks, currentNewlyUnlockedBuildingDecks, currentSelectableExtraCardStacks);
            }
        }

        /// <summary>
        /// Besides closing the selection panel, it makes the deck button panel non-interactable and
        /// hides the dynamic card info.
        /// </summary>
        public void HideNewDeckSelection()
        {
            deckSelectionPanel.ShowSelectionPanel(false);

            deckButtonPanel.SetInteractable(false);

            CardInfoDynamicPanel.Instance.HideInfo();
        }

        public void SelectDeck(int index)
        {
            deckSelectionPanel.SelectDeck(index);
        }

        public void SetSelectionDecksToNotInteractable()
        {
            deckSelectionPanel.SetDecksToNotInteractable();
        }

        public void DeckButtonPanelSelect()
        {
            deckButtonPanel.SelectButton();
        }

        public void KeepButtonSelect()
        {
            keepButtonPanel.SelectDeckTreeButton();
        }

        public bool IsDeckSelectionActive()
        {
            return deckSelectionPanel.isActive;
        }

        /// <summary>
        /// Buildings are added only when the deck configuration knows this type; otherwise the call
        /// does nothing.
        /// </summary>
        public void AddDeck(DeckType type, int previousDeckThreshhold, int currentDeckThreshhold, List<BuildingStack> deckBuildings, bool isNewlyUnlockedDeck = false, List<BuildingType> newlyUnlockedBuildingsInDeck = null)
        {
            if (Configurations._configs.decks.GetDeckByType(type) != null)
            {
                buildingsPanel.AddDeckBuildings(deckBuildings, isNewlyUnlockedDeck, newlyUnlockedBuildingsInDeck);
                buildingsPanel.ActivateContent(true, null, true);
            }
        }

        /// <summary>
        /// Each add or set call below also activates the buildings panel content so the cards
        /// become visible.
        /// </summary>
        public void AddBuilding(BuildingStack deckBuilding)
        {
            buildingsPanel.AddDeckBuilding(deckBuilding);
            buildingsPanel.ActivateContent(true, null, true);
        }

        public void AddBuildings(List<BuildingStack> deckBuildings)
        {
            buildingsPanel.AddDeckBuildings(deckBuildings);
            buildingsPanel.ActivateContent(true, null, true);
        }

        public void SetCurrentSelectableBuildings(List<BuildingStack> buildings)
        {
            buildingsPanel.SetCurrentSelectableBuildings(buildings);
            buildingsPanel.ActivateContent(true, null, true);
        }

        public void SetCurrentSelectableExtraCards(List<CardStack> extraCards)
        {
            buildingsPanel.SetCurrentSelectableExtraCards(extraCards);
            buildingsPanel.ActivateContent(true, null, true);
        }

        public void AddExtraCards(List<CardStack> extraCards)
        {
            buildingsPanel.AddExtraCards(extraCards);
            buildingsPanel.ActivateContent(true, null, true);
        }

        public void SetCardsInteractable(bool interactable)
        {
            buildingsPanel.SetCardsInteractable(interactable);
        }

        /// <summary>
        /// Closes deck selection first, then lets the buildings panel run its game-over hiding.
        /// </summary>
        public void HideBuildingsPanelOnGameOver()
        {
            deckSelectionPanel.ShowSelectionPanel(false);
            buildingsPanel.HideOnGameOver();
        }

        public void SortCards()
        {
            buildingsPanel.SortCards();
        }

        public void SortCardsWithBuildingValues()
        {
            buildingsPanel.SortCardsWithBuildingValues();
        }

        public CardButton GetBuildingCardButtonBySortedIndex(int index)
        {
            return buildingsPanel.GetCardButtonBySortedIndex(index);
        }

        public CardButton GetBuildingButtonCardByType(BuildingType type)
        {
            return buildingsPanel.GetBuildingButtonCardByType(type);
        }

        public CardButton GetExtraButtonCardByType(ExtraCardType type)
        {
            return buildingsPanel.GetExtraButtonCardByType(type);
        }

        /// <summary>
        /// Returns whatever the buildings panel reports for the reduction; count defaults to one
        /// card.
        /// </summary>
        public bool ReduceBuildingCount(BuildingType type, LegendaryBuildingType legendaryType, int count = 1, bool useDisappearVFX = false)
        {
            return buildingsPanel.ReduceBuildingCount(type, legendaryType, count, useDisappearVFX);
        }

        public bool ReduceExtraCardCount(ExtraCardType type, int count = 1, bool useDisappearVFX = false)
        {
            return buildingsPanel.ReduceExtraCardCount(type, count, useDisappearVFX);
        }

        /// <summary>
        /// Also hides the static card info so no info stays up for a deselected card.
        /// </summary>
        public void DeselectCurrentCardButton()
        {
            buildingsPanel.DeselectCurrentButtonCard();
            CardInfoStaticPanel.Instance.HideInfo();
        }

        /// <summary>
        /// Keeps the card button selection and the static info panel in step: selecting shows the
        /// building's info, deselecting hides it.
        /// </summary>
        public void SelectBuildingCardButtonByType(BuildingType type, LegendaryBuildingType legendaryBuildingType, bool selected = true)
        {
            buildingsPanel.SelectBuildingButtonCardByType(type, legendaryBuildingType, selected);

            if (selected)
            {
                CardInfoStaticPanel.Instance.ShowBuildingInfo(type, legendaryBuildingType);
            }
            else
            {
                CardInfoStaticPanel.Instance.HideBuildingInfo(type, legendaryBuildingType);
            }
        }

        /// <summary>
        /// Same pairing as for buildings, using the extra-card info.
        /// </summary>
        public void SelectExtraCardButtonByType(ExtraCardType type, bool selected = true)
        {
            buildingsPanel.SelectExtraButtonCardByType(type, selected);

            if (selected)
            {
                CardInfoStaticPanel.Instance.ShowExtraCardInfo(type);
            }
            else
            {
                CardInfoStaticPanel.Instance.HideExtraCardInfo(type);
            }
        }

        /// <summary>
        /// The progress-bar callbacks receive an int and are optional; the sandbox flag is
        /// forwarded as given.
        /// </summary>
        public void InitializePointsPanel(int startPoints, Action<int> onProgressBarFilledCallback = null, Action<int> onKeepProgressBarFilledCallback = null, bool isSandboxMode = false)
        {
            pointsManager.Initialize(startPoints, onProgressBarFilledCallback, onKeepProgressBarFilledCallback, isSandboxMode);
        }

        public void SetTargetMapPoints(int points)
        {
            pointsManager.SetTargetMapPoints(points);
        }

        public void InitializeTargetMapTier(int startPoints, MapTier targetMapTier)
        {
            pointsManager.InitializeTargetMapTier(startPoints, targetMapTier);
        }

        public void SetCurrentPoints(int points, bool animate = true, Action callback = null)
        {
            pointsManager.SetCurrentPoints(points, animate, callback);
        }

        public void UpdateKeepPoints(int points)
        {
            pointsManager.UpdateKeepProgressBar(points);
        }

        /// <summary>
        /// The same current and preview pair drives both the deck and the keep preview.
        /// </summary>
        public void SetPreviewPoints(int currentPoints, int previewPoints)
        {
            pointsManager.SetDeckPreviewPoints(currentPoints, previewPoints);
            pointsManager.SetKeepPreviewPoints(currentPoints, previewPoints);
        }

        public DeckProgress AddDeckProgress(DeckLevel deckLevel)
        {
            return deckProgressPanel.AddDeckProgress(deckLevel);
        }

        public DeckProgress GetDeckProgressByType(DeckType deckType)
        {
            return deckProgressPanel.GetDeckProgressByType(deckType);
        }

        public DeckProgress GetActiveDeckProgressByType(DeckType deckType)
        {
            return deckProgressPanel.GetActiveDeckProgressByType(deckType);
        }

        public List<DeckProgress> GetActiveDeckProgresses()
        {
            return deckProgressPanel.GetActiveDeckProgresses();
        }

        public void UpdateDeckProgress(DeckLevel deckLevel, bool withAnimation = true)
        {
            deckProgressPanel.UpdateDeckProgress(deckLevel, withAnimation);
        }

        public bool IsDeckButtonProgressUpdating()
        {
            return deckButtonPanel.IsProgressBarUpdating;
        }

        public void ShowWorldTooltip(List<WorldTooltipSystem.TooltipInstance> tooltipInstances, Vector2 position)
        {
            worldTooltipPanel.ShowTooltip(tooltipInstances, position);
        }

        public void HideWorldTooltip()
        {
            worldTooltipPanel.HideTooltip();
        }

        /// <summary>
        /// Passes the active state on together with the cell to the world tooltip system.
        /// </summary>
        public void ShowWorldTooltipAndHighlight(HexCell hexCell, bool activeState)
        {
            worldTooltipSystem.ShowTooltipAndHighlight(hexCell, activeState);
        }

        public void HideWorldTooltipAndHighlight(HexCell hexCell, bool activeState)
        {
            worldTooltipSystem.HideTooltipAndHighlight(hexCell, activeState);
        }

        public void ShowMultiplayerPanel(bool show = true)
        {
            ingameMultiplayerPanel.SetContentActive(show);
        }

        public void InitializeMapRatingPanel(bool enableRating = true)
        {
            mapRatingPanel.Init(enableRating);
        }

        public void ShowMapRatingPanel(bool show = true)
        {
            mapRatingPanel.ShowPanel(show);
        }

        public MapRanking HighestMapRanking()
        {
            return mapRatingPanel.HighestMapRanking;
        }

        public bool GetMapRatingPanelState()
        {
            return mapRatingPanel.isActive;
        }

        /// <summary>
        /// Whether the panel actually opens is decided by the map rating panel.
        /// </summary>
        public void TryUpdateAndOpenMapRatingPanel()
        {
            mapRatingPanel.TryUpdateRatingAndOpenPanel();
        }

        public bool ShownGameOverPanel()
        {
            return mapRatingPanel.ShownGameOverPanel;
        }

        public void SetShownGameOverPanel(bool state)
        {
            mapRatingPanel.ShownGameOverPanel = state;
        }

        public ProgressBarMarker GetMedalMarker(MapRanking ranking)
        {
            return mapRatingPanel.GetMedalMarker(ranking);
        }

        public TerraScape.Objectives.ObjectivePanel GetObjectivePanel()
        {
            return objectivePanel;
        }

        public void SetChallengeInfo(Challenge challenge)
        {
            challengeInfoPanel.SetChallengeInfo(challenge);
        }

        public void SetUndoInteractable(bool interactable)
        {
            undoButton.interactable = interactable;
        }

        /// <summary>
        /// The button always starts non-interactable; a listener is added only when enabled and a
        /// callback is given. Later interactability comes from SetUndoInteractable.
        /// </summary>
        public void InitializeUndoButton(bool enalbe, Action undoCallback = null)
        {
            undoButton.interactable = false;

            if (enalbe && undoCallback != null)
            {
                undoButton.onClick.AddListener(() => { undoCallback?.Invoke(); });
            }
        }

        public void SetFinishGameInteractable(bool interactable)
        {
            finishGameButton.interactable = interactable;
        }

        /// <summary>
        /// Starts the recycle animation from zero values.
        /// </summary>
        public void InitRecyclePointsAnimation()
        {
            eogRecyclingPanel.InitRecyclePointsAnimation(0, 0, 0);
        }

        public void SetRecyclePoints(int allPoints, int cardPoints, int keepPoints, int drawPoints)
        {
            eogRecyclingPanel.SetRecyclePoints(allPoints, cardPoints, keepPoints, drawPoints);
        }

        /// <summary>
        /// Only the Positive option acts: the finish button is disabled before RecycleAll starts,
        /// so it cannot be pressed again while recycling runs.
        /// </summary>
        public void SelectFinishGame()
        {
            DialogPanel.Instance.ShowDialog(DialogType.YesNo, finishGameDialogHeadingLocaId, finishGameDialogDescriptionLocaId,
                (option, inputValue) =>
                {
                    if (option == DialogOption.Positive)
                    {
                        SetFinishGameInteractable(false);
                        Game.currentGame.RecycleAll();
                    }
                }, true, "");
        }

        /// <summary>
        /// Logs the message on every call, including when the hint is being hidden.
        /// </summary>
        public void ActivateCheatHint(bool setActive = true)
        {
            Debug.LogFormat("DUDE! STOP CHEATING!");
            cheatHint.SetActive(setActive);
        }
        /// <summary>
        /// Reports whether the glossary panel is active.
        /// </summary>
        public bool GetGlossaryPanelState()
        {
            return glossaryPanel.isActive;
        }
    }
}
