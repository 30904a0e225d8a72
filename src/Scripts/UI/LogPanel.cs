/*
 * Shows a fixed-size, rolling game log inside a scroll view. Initialize must run first: CreateLogs
 * builds a pool of maxEntries entries, then every log saved in GameData is replayed through
 * AddLog. AddLog never creates objects; it recycles the entry at the end of the list by moving it
 * to the front and filling it, so the oldest log is overwritten. Opening the panel, or switching
 * controls while in gamepad mode, snaps the scroll view back to its bottom. A static instance is
 * set in Awake for access from elsewhere.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using TerraScape.Gameplay;
using TerraScape.Configs;
using MyBox;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class LogPanel : Panel
    {
        [Header("Layout")]
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private float alphaOnNotification = 0.4f;
        [SerializeField] private RectTransform scrollview;
        [SerializeField] private ScrollRect scrollrect;
        [SerializeField] private Scrollbar scrollbar;
        /// <summary>
        /// Size of the entry pool, fixed once CreateLogs runs; it must be at least 1, or AddLog
        /// indexes -1 and throws.
        /// </summary>
        [SerializeField] private int maxEntries = 10;
        /// <summary>
        /// FormerlySerializedAs lets a prefab reference saved under the field name
        /// notificationEntryPrefab still load into this field.
        /// </summary>
        [SerializeField][FormerlySerializedAs("notificationEntryPrefab")] private LogEntry logEntryPrefab;
        [SerializeField] private Transform listEntryContainer;

        [Header("Events")]
        [SerializeField] private UnityEvent onAddLog;

        [SerializeField] private bool timedDeselect;
        /// <summary>
        /// MyBox's ConditionalField shows this duration in the inspector only while timedDeselect
        /// is ticked.
        /// </summary>
        [SerializeField][ConditionalField("timedDeselect")] private float deselectDuration = 1f;

        public static LogPanel instance;

        /// <summary>
        /// Pooled entries; index 0 holds the most recent log. The list stays null until CreateLogs
        /// runs.
        /// </summary>
        private List<LogEntry> logEntries;

        public bool IsSelected => isSelected;
        public bool isInitialized { get; private set; }

        [Header("locas")]

        [SerializeField] public string playerConnectedLoca = "[logplayername] joined the game";
        [SerializeField] public string playerReconnectingLoca = "[logplayername] is reconnecting...";
        [SerializeField] public string playerReconnectedLoca = "[logplayername] rejoined after disconnect";
        [SerializeField] public string playerDisconnectedUnexpectedlyLoca = "[logplayername] disconnected unexpectedly";
        [SerializeField] public string playerDisconnectedLoca = "[logplayername] left the game";
        [SerializeField] public string gamePausedForReconnectLoca = "Game is paused to wait for reconnect";
        [SerializeField] public string gamePausedForReconnectCancelledLoca = "Waiting for reconnect wass cancelled - Continue game";
        [SerializeField] public string playerEndedTurnLoca = "ui_log_player_ended_turn\r\n";
        [SerializeField] public string playerLostLoca = "[logplayername] lost";
        [SerializeField] public string playerWonLoca = "[logplayername] won";
        [SerializeField] public string playerReachedTarget = "ui_multiplayer_player_reached_target_score";
        [SerializeField] public string unlockDeckLoca = "[logplayername] unlocked Deck [deckname]";
        [SerializeField] public string unlockedBuildingLoca = "[logplayername] unlocked Building [buildingname]";

        [SerializeField] public string builtBuildingLoca = "[logplayername] built Building [buildingname] for [text] points";
        [SerializeField] public string builtMergedBuildingLoca = "[logplayername] built Merged Building [mergedbuildingname]";
        [SerializeField] public string builtExtraLoca = "[logplayername] placed Special [extracardforlog] for [text] points";
        
        [SerializeField] public string removedBuilding = "ui_log_removed_building";
        [SerializeField] public string removedMergedBuilding = "ui_log_removed_mergedbuilding";
        [SerializeField] public string removedFeature = "ui_log_removed_feature";

        [SerializeField] public string upgradedBuildingLoca = "[logplayername] upgraded their [buildingname] to level [text]";

        private bool isSelected;
        private bool deselect;
        private float deselectTimer;
        Coroutine deselectRoutine;

        private void Awake()
        {
            // Only the first panel to awaken claims the slot, but OnDestroy on any panel clears
            // it.
            if (instance == null)
                instance = this;
        }

        public override void Start()
        {
            base.Start();
            // Subscribes to a static event, so OnDestroy must unsubscribe or the event would keep
            // calling a destroyed panel.
            PlayerInput.onControlsChanged += OnControlsChanged;
        }

        protected override void OnDestroy()
        {
            instance = null;
            base.OnDestroy();
            PlayerInput.onControlsChanged -= OnControlsChanged;
            StopAllCoroutines();
        }

        public void Initialize()
        {
            CreateLogs();

            AddLogsFromGameData();

            isInitialized = true;
        }

        public void TogglePanel()
        {
            // isActive comes from Panel; routing through ActivateContent also resets the scroll
            // and layout.
            if (isActive)
                ActivateContent(false);
            else
                ActivateContent(true);
        }

        public void HideDuringNotification(bool hide)
        {
            if (hide)
            {
                // Dims the panel to alphaOnNotification (0.4 by default) and blocks input while a
                // notification is shown; passing false restores full opacity and input.
                canvasGroup.alpha = alphaOnNotification;
                canvasGroup.interactable = false;
            }
            else
            {
                canvasGroup.alpha = 1f;
                canvasGroup.interactable = true;
            }
        }

        /// <summary>
        /// With maxEntries 10, the entry at index 9 (the oldest) moves to index 0 and receives the
        /// new data, so the list always stays 10 long.
        /// </summary>
        public void AddLog(LogData logData)
        {
            LogEntry lastEntry = logEntries[maxEntries - 1];
            logEntries.RemoveAt(maxEntries - 1);
            logEntries.Insert(0, lastEntry);
            
            // Snaps the scrollbar to 0 so the newest entry is brought into view.
            scrollbar.value = 0f;

            lastEntry.Set(logData);
        }

        public void RemoveLog(int index)
        {
            // Only hides the entry; it stays in the pool and returns once AddLog rotates it to the
            // end.
            logEntries[index].gameObject.SetActive(false);
        }

        public void ClearLogs()
        {
            // The list itself is untouched, so later AddLog calls keep reusing these entries.
            foreach (LogEntry entry in logEntries.Where(x => x.gameObject.activeSelf))
            {
                entry.gameObject.SetActive(false);
            }
        }

        private void CreateLogs()
        {
            logEntries = new List<LogEntry>(maxEntries);

            for (int i = 0; i < maxEntries; i++)
            {
                LogEntry logEntry = Instantiate(logEntryPrefab, listEntryContainer);
                logEntry.Initialize();
                logEntries.Add(logEntry);
            }
        }

        private void AddLogsFromGameData()
        {
            int startIndex = 0;

            // Logs are replayed oldest first, so the last saved log ends up at index 0. With 12
            // saved logs and 10 entries, the 11th and 12th adds overwrite the entries that held
            // the first two.
            for (int i = startIndex; i < GameData.loadedData.logs.Count; i++)
            {
                AddLog(GameData.loadedData.logs[i]);
            }
        }

        private void OnControlsChanged(string device)
        {
            // Mouse or keyboard changes leave the scroll position alone.
            if (SelectionManager.Mode == SelectionMode.Gamepad)
            {
                ResetScrollPosition();
            }
        }

        public override void ActivateContent(bool activate = true, System.Action callback = null, bool tryUseHook = true)
        {
            // Resets the scroll and schedules a layout rebuild before the base class runs, whether
            // the panel is opening or closing.
            ResetScrollPosition();

            RebuildLayoutAtEndOfFrame(null);

            base.ActivateContent(activate, callback, tryUseHook);
        }


        public void ResetScrollPosition()
        {
            // A normalized vertical position of 0 is the bottom of the ScrollRect's content.
            scrollrect.verticalNormalizedPosition = 0f;
        }
    }
}
