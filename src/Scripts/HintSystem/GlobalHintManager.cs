/*
 * Singleton that builds, initializes and sequences hints. On Start it reads hint settings from the
 * configuration and instantiates, as children, the prefabs whose type is enabled and whose
 * CanCreateEvent passes. It initializes them, waiting for the game's initialization at game start
 * and for unpause, then raises onAfterInitialization. Hints that may trigger enqueue themselves,
 * only the queue head is triggered, and completing it removes it and triggers the next. Most
 * static members use the instance field directly and assume Awake has run. The tooltip panel and
 * position helper are found in the scene or instantiated once, then reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Settings;
using TerraScape.TickSystem;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public class GlobalHintManager : MonoBehaviour
    {
        [SerializeField] private HintPositionHelper hintPositionHelperPrefab;

        [Header("Debug")]
        [SerializeField] private bool clearHints;

        /// <summary>
        /// Set by Awake; static methods read this field directly, so only the Instance property
        /// falls back to a scene search.
        /// </summary>
        private static GlobalHintManager instance;

        /// <summary>
        /// Hints created in this run, parented under this object; Clear destroys them and
        /// GetHintByID searches them.
        /// </summary>
        private List<GameEvent> hints = new List<GameEvent>();

        /// <summary>
        /// Hints waiting in arrival order; index 0 is the only one TryTriggerNextHint triggers and
        /// the only one OnContinue completes.
        /// </summary>
        private List<GameEvent> hintsQueue = new List<GameEvent>();

        private HintData hintData;
        private Hints hintsDB;

        private HintTooltipPanelHelper tooltip;

        private HintPositionHelper hintPositionHelper;

        /// <summary>
        /// True from OnInitialize until hints are initialized, which can span several ticks while
        /// paused; ResetHints is ignored meanwhile.
        /// </summary>
        private bool isInitializing;

        public static GlobalHintManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<GlobalHintManager>();
                }

                return instance;
            }
        }

        /// <summary>
        /// Raised after every created hint's Initialize has run;
        /// SpecificHintNotCompletedHintCondition defers destroying its hint to it.
        /// </summary>
        public Action onAfterInitialization;

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            OnInitialize(true);
        }

        private void OnValidate()
        {
            // Inspector debug toggle: it resets itself, wipes saved and live hints, and rebuilds
            // them at once with gameStart false.
            if (clearHints)
            {
                clearHints = false;
                Clear();
                OnInitialize(false);
                HideTooltip();
            }
        }

        public static void AddHintData(Hint hint)
        {
            // Does nothing when no manager has woken up yet.
            if (instance == null)
            {
                return;
            }

            instance.hintData.Add(new HintData.HintInstance(hint.ID, hint.IsCompleted));
        }

        /// <summary>
        /// Called from Hint.OnCompleteHint: drops the finished hint from the queue wherever it
        /// sits, then triggers the new head unless it is already active.
        /// </summary>
        public static void RemoveHintFromQueueAndTriggerNext(GameEvent hintEvent)
        {
            instance.hintsQueue.Remove(hintEvent);

            TryTriggerNextHint();
        }

        public static void DestroyHint(GameEvent hintEvent)
        {
            // Removed from the live list before its GameObject is destroyed, so later lookups and
            // Clear no longer see it.
            instance.hints.Remove(hintEvent);

            Destroy(hintEvent.gameObject);
        }

        public static void ShowTooltip(string titleLocaID, string textLocaID, LocaTag[] textLocaParams, Vector2 position, bool buttonState = false)
        {
            instance.tooltip.ShowTooltip(titleLocaID, textLocaID, textLocaParams, position, buttonState);
        }

        public static void ShowTooltip(string titleLocaID, string textLocaID, LocaTag[] textLocaParams, Vector2 position, HintDirection hintDirection, bool buttonState = false, bool hideGameMenuWhileActive = false, bool dontShowToggleState = false)
        {
            instance.tooltip.ShowTooltip(titleLocaID, textLocaID, textLocaParams, position, hintDirection, buttonState, hideGameMenuWhileActive, dontShowToggleState);
        }

        public static void ShowTooltip(string titleLocaID, string textLocaID, LocaTag[] textLocaParams, Vector2 position, HintDirection hintDirection, Sprite sprite, bool buttonState = false, bool hideGameMenuWhileActive = false, bool dontShowToggleState = false)
        {
            instance.tooltip.ShowTooltip(titleLocaID, textLocaID, textLocaParams, position, hintDirection, sprite, buttonState, hideGameMenuWhileActive, dontShowToggleState);
        }

        public static void HideTooltip()
        {
            if (instance != null && instance.tooltip != null)
            {
                instance.tooltip.HideTooltip();
            }
        }

        public static void SetTooltipPanelState(bool state)
        {
            if (instance != null && instance.tooltip != null)
            {
                instance.tooltip.SetPanelState(state);
            }
        }

        public static void OnContinue()
        {
            // Nothing to complete when no hint is queued.
            if (instance.hintsQueue.Count == 0)
            {
                return;
            }

            //Fix: Procedural hints must priorize first a selection and then hide the menu in order to position next hints correctly => because of how the input does use the confirm input - it also selects inside the menu because the hide does execute a frame later
            if (PlayerInput.IsGamepad)
            {
                instance.StartCoroutine(instance.DelayedHideTooltipAndComplete());

                return;
            }

            // With other input, hiding and completion happen in the same frame.
            instance.HideTooltipAndComplete();
        }

        /// <summary>
        /// Hides first, so a tooltip shown while completing the head triggers the next hint is not
        /// hidden afterwards.
        /// </summary>
        private void HideTooltipAndComplete()
        {
            HideTooltip();
            instance.hintsQueue[0].OnComplete();
        }

        public static void Clear()
        {
            // Also erases the saved completion records and writes that to settings, so previously
            // completed hints can be created again.
            instance.hintData.Clear();

            for (int i = 0; i < instance.hints.Count; i++)
            {
                Destroy(instance.hints[i].gameObject);
            }

            instance.hints.Clear();
            instance.hintsQueue.Clear();

            HideTooltip();
        }

        /// <summary>
        /// Ignored while an initialization is pending; otherwise clears everything and rebuilds
        /// right away, without waiting for game initialization.
        /// </summary>
        public static void ResetHints()
        {
            if (instance.isInitializing)
            {
                return;
            }

            Clear();
            instance.OnInitialize(false);
        }

        public static void AddToHintQueueAndTryTrigger(GameEvent hintEvent)
        {
            instance.hintsQueue.Add(hintEvent);

            TryTriggerNextHint();
        }

        /// <summary>
        /// Example: with A at the head and active, adding B leaves B waiting; when A completes,
        /// RemoveHintFromQueueAndTriggerNext triggers B.
        /// </summary>
        public static void TryTriggerNextHint()
        {
            // An active head blocks the queue, so hints triggered through here run one at a time.
            if (instance.hintsQueue.Count == 0 || instance.hintsQueue[0].IsActive)
            {
                return;
            }

            instance.hintsQueue[0].OnTrigger();
        }

        /// <summary>
        /// Only the Tutorial type has a stored switch; HintData reports every other type as off, so
        /// CreateHint skips those hints.
        /// </summary>
        public static void SetHintTypeState(HintType hintType, bool state)
        {
            instance.hintData.SetHintState(hintType, state);
        }

        public static bool GetHintTypeState(HintType hintType)
        {
            return instance.hintData.GetHintState(hintType);
        }

        public void OnInitialize(bool gameStart)
        {
            // Set first so a ResetHints during a deferred initialization is ignored.
            isInitializing = true;
            hintsDB = Configurations._configs.hints;

            // A fresh HintData each time, so its one-time load from settings runs again after a
            // reset.
            hintData = new HintData();
            hintData.Initialize();

            GameAndNonGameInit(gameStart);
        }

        private void GameAndNonGameInit(bool gameStart)
        {
            CreatTooltipPanel();
            CreateUiReferenceHelperOverlay();

            // Outside a game, or when rebuilding after a reset, hints are created and initialized
            // immediately. At game start both wait for the game's initialization event, with
            // creation subscribed first so initialization sees the created hints.
            if (Game.currentGame == null || !gameStart)
            {
                TryCreateHints();
                InitializeHints();

                return;
            }

            Game.currentGame.onGameInitializationComplete += TryCreateHints;
            Game.currentGame.onGameInitializationComplete += InitializeHints;
        }

        private void TryCreateHints()
        {
            // Goes through every configured setting; CreateHint filters out the ones that must not
            // exist.
            for (int i = 0; i < hintsDB.GetAllSettings().Count; i++)
            {
                CreateHint(hintsDB.GetAllSettings()[i]);
            }
        }

        private void InitializeHints()
        {
            // While paused, initialization is retried on a sub-second tick until unpaused, and
            // isInitializing stays true meanwhile.
            if (Settings.CurrentSettings.isPaused)
            {
                TimeTickSystem.Instance.Add(TickType.under_one_sec, DelayedInitialization);
                return;
            }

            hints.ForEach(x => { x.Initialize(); });

            onAfterInitialization?.Invoke();

            isInitializing = false;
        }

        private void DelayedInitialization()
        {
            // Each paused tick returns early and tries again; the callback unregisters itself only
            // after initializing.
            if (Settings.CurrentSettings.isPaused)
            {
                return;
            }

            isInitializing = false;
            hints.ForEach(x => { x.Initialize(); });

            onAfterInitialization?.Invoke();

            TimeTickSystem.Instance.Remove(TickType.under_one_sec, DelayedInitialization);
        }

        private void CreateHint(GameEventSetting hintSetting)
        {
            if (hintSetting.GetPrefab == null)
            {
                Debug.LogWarning(hintSetting.GetName + " has no prefab assigned.");
                return;
            }

            // Checks use the prefab's Hint before instantiating: the hint type must be enabled,
            // and CanCreateEvent must pass, which rejects hints recorded as completed.
            Hint referenceHint = hintSetting.GetPrefab.GetComponent<Hint>();

            if (!GetHintTypeState(referenceHint.GetHintType) || !referenceHint.CanCreateEvent()) { return; }

            GameObject go = Instantiate(hintSetting.GetPrefab);
            go.name = hintSetting.GetName;
            go.transform.parent = this.transform;

            GameEvent hint = go.GetComponent<GameEvent>();

            hints.Add(hint);
        }

        private void CreatTooltipPanel()
        {
            // Reuses a panel already referenced or present in the scene. Only when none exists is
            // the configured prefab instantiated, so repeated initializations share one panel.
            if (tooltip != null) { return; }

            tooltip = FindObjectOfType<HintTooltipPanelHelper>();

            if (tooltip == null)
            {
                tooltip = Instantiate(hintsDB.GetTooltipPrefab()).GetComponent<HintTooltipPanelHelper>();
            }
        }

        private void CreateUiReferenceHelperOverlay()
        {
            // Same find-or-create rule as the tooltip panel, using the serialized prefab.
            if (hintPositionHelper != null) { return; }

            hintPositionHelper = FindObjectOfType<HintPositionHelper>();

            if (hintPositionHelper == null)
            {
                hintPositionHelper = Instantiate(hintPositionHelperPrefab);
            }
        }

        private IEnumerator DelayedHideTooltipAndComplete()
        {
            //NOTE: Delay of hiding needed for:  Make sure next hint positions calculation is correct - else it positions too low when triggering a opening menu 
            //Example: Open menu -> select future building -> placing animation
            // without the delay the tooltip is not locked correctly
            yield return null;
            HideTooltipAndComplete();
        }

        /// <summary>
        /// Both helper methods forward to the overlay created during initialization, so
        /// OnInitialize must have run first.
        /// </summary>
        public static void AddUiReferenceHelper(UIReferenceHelper uIReferenceHelper)
        {
            instance.hintPositionHelper.AddUiReferenceHelper(uIReferenceHelper);
        }

        public static UIReferenceHelper GetUIReferenceHelperByType(UIReferenceHelper.UiElementType type)
        {
            return instance.hintPositionHelper.GetUIReferenceHelperByType(type);
        }

        public static GameEvent GetHintByID(string id)
        {
            // Linear search of the created hints. It returns null for hints never instantiated,
            // such as ones skipped as completed or disabled, and the first match if IDs repeat.
            for (int i = 0; i < instance.hints.Count; i++)
            {
                if (instance.hints[i].ID == id)
                {
                    return instance.hints[i];
                }
            }

            return null;
        }

        public static bool HasHintBeenCompletedById(string id)  //NOTE: HAS to be saved inside hint data - do not check hint.IsComplete because the hint is instantiated on save/load with default values before the global hint is created
        {
            // Any saved entry counts, whatever its state flag.
            if (instance.hintData.GetHintInstanceByID(id) == null)
            {
                return false;
            }

            return true;
        }
    }
}
