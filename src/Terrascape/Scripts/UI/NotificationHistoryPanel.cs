/*
 * Drives a notification history panel that slides vertically between a closed and an open world Y
 * limit, by drag, click or animation, and shows a fixed pool of recycled notification entries. A
 * mouse press over the panel starts Timer, which starts DragUpdate. DragUpdate makes the handle
 * follow the mouse each frame until TriggerOnMouseUp or a snap resets the state. A short press
 * that barely moved is treated as a click and toggles the panel. The panelState field gates all of
 * this: animations, drags and the Disabled state block each other. Toggle filters decide which
 * stored entries are shown, and their states are saved to settings.
 */
using TerraScape.Gameplay ;
using TerraScape.Settings ;
using TerraScape.Configs ;
using TerraScape.Loca ;
using System.Linq ;

using System.Collections ;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic ;

using UnityEngine ;
using MyBox ;

namespace TerraScape.UI
{
    public class NotificationHistoryPanel : Panel
    {
        /// <summary>
        /// The current interaction mode; NONE is the only state in which IsInteractable is true.
        /// </summary>
        public enum State {NONE, PrepareDrag, OpenAnimation, CloseAnimation, Drag, Disabled};
        
        #region DEFINITIONS
        
        [Header("Base")]
        #pragma warning disable 0649
        [SerializeField]
        private Canvas canvas ;
        
        [Header("Panel")]
        [SerializeField]
        private RectTransform panelTransform ;
        /// <summary>
        /// Offsets in canvas units added to the panel's starting Y: x gives the open limit and y
        /// the closed limit, both multiplied by the canvas scale factor.
        /// </summary>
        [SerializeField, Tooltip("The local Y range of the entire panel. Can be tested by just moving it in the vertical axis and seeing what the min/max value should be.")]
        private Vector2 panelMoveRange = new Vector2(0, 100) ;
        
        [Header("Scrollview")]
        [SerializeField]
        private RectTransform scrollview ;
        [SerializeField]
        private Scrollbar scrollbar;
        /// <summary>
        /// The scroll view's top inset equals this value times ClosePercentage, so a fully closed
        /// panel is inset by the whole value and an open one by zero.
        /// </summary>
        [SerializeField, Tooltip("Set the offset of the top value which resizes it based on the closed percentage of the panel.")]
        private float scrollViewTopOffset = 100;

        [Header("Animation")]
        [SerializeField, Tooltip("Animating Opening/Closing of the panel")]
        private bool usePanelAnimation = true ;
        [SerializeField, ConditionalField(nameof(usePanelAnimation))]
        private float panelAnimationTime = 0.25f ;

        [SerializeField, Tooltip("The time required to register it as a valid click")]
        private float clickWaitTime = 0.1f;

        [SerializeField]
        private bool dragSnapping = true ;
        [SerializeField, ConditionalField(nameof(dragSnapping))]
        private float dragSnappingPercentage = 0.85f ;
        /// <summary>
        /// Compared against the change in ClosePercentage since the drag started; a larger move
        /// turns the press into a drag rather than a click.
        /// </summary>
        [SerializeField, Tooltip("The percentage difference when the panel was dragged which prevents the mouse up to trigger")]
        private float cancelClickPercentage = 0.2f ;
        [SerializeField, Tooltip("When true it is possible to click on the handle area and open/close it.")]
        private bool handleClickToggle = true ;

        [Header("Handle")]
        [SerializeField]
        private RectTransform buttonTransform ;
        [SerializeField]
        private GameObject dragRayCastBlocker ;

        [Header("Entries")]
        [SerializeField]
        private GameObject listEntryPrefab ;
        [SerializeField]
        private Transform listEntryContainer ;
        [SerializeField]
        private int maxEntries = 10 ;

        [Header("Entry Filtering")]
        [SerializeField]
        private GameObject filterToggleContainer ;
        [SerializeField]
        private List<NotificationFilterToggle> notificationFilterToggles = new List<NotificationFilterToggle>();

        [Header("Events")]
        [SerializeField]
        private UnityEvent onAddNotification ;
        [SerializeField, Tooltip("When a notification is added and the panel is closed")]
        private UnityEvent onAddAndClosedNotification ;
        [SerializeField, Tooltip("Triggered on start dragging the panel")]
        private UnityEvent onOpeningPanel ;
        [SerializeField, Tooltip("Triggered when the panel is fully opened")]
        private UnityEvent onFullyOpenPanel ;
        [SerializeField, Tooltip("Triggered when the panel is fully closed")]
        private UnityEvent onClosePanel ;
        #pragma warning restore 0649
        #endregion

        #region PROPERTIES
        
        /// <summary>
        /// Pooled entries ordered newest first; index 0 holds the latest notification and the last
        /// index is the next one to be recycled.
        /// </summary>
        private List<NotificationEntry> listEntries ;
        /// <summary>
        /// Entries that currently hold a notification, so UpdateShownEntries never reveals a pooled
        /// entry that was never filled or was cleared.
        /// </summary>
        private HashSet<NotificationEntry> filledEntries = new HashSet<NotificationEntry>() ;
        
        private bool onPanel = false ;

        /// <summary>
        /// World Y of the panel and the canvas scale factor captured in Init; every limit is
        /// derived from them, so they must be set before any open or close call.
        /// </summary>
        private float defaultPanel_Y ;
        private float defaultCanvasRatio ;

        /// <summary>
        /// Y recorded at the start of each ClosePanel call, restored by OpenPanelAtLastPosition.
        /// </summary>
        private float lastPositionValue;

        public bool IsClosed => panelTransform.position.y >= GetMaxPanelWorldLimit() ;
        public bool IsOpen => panelTransform.position.y > GetMinPanelWorldLimit() && panelTransform.position.y < GetMaxPanelWorldLimit() ;
        public bool IsFullyOpen => panelTransform.position.y <= GetMinPanelWorldLimit() ;
        
        public bool IsInteractable => panelState == (State.NONE) ;

        private State panelState = State.NONE ;
        /// <summary>
        /// Example with defaultPanel_Y 500, both scale factors 1 and panelMoveRange (0, 100): the
        /// limits are 500 and 600, so a Y of 585 gives 85 / 100 = 0.85. It spans 0 to 1 between the
        /// limits only when panelMoveRange.x is 0.
        /// </summary>
        public float ClosePercentage => ((panelTransform.position.y - (defaultPanel_Y * GetCanvasRelativeRatio())) / (GetMaxPanelWorldLimit() - GetMinPanelWorldLimit())) ;
        public float OpenPercentage => 1f - ClosePercentage ;

        public State GetState => panelState;

        /// <summary>
        /// True only while this panel itself has switched edge scrolling off, so it restores only
        /// what it disabled.
        /// </summary>
        private bool tempDisabledEdgeScrolling = false;
        /// <summary>
        /// True during the first clickWaitTime seconds of a press, until the panel moves beyond
        /// cancelClickPercentage; while true, releasing over the panel counts as a click.
        /// </summary>
        private bool canCancelDrag;
        private Coroutine timerRoutine;
        #endregion
        
        #region METHODS
        void Awake()
        {
            CreateNotifications() ;
            onPanel = false ;
            panelState = State.NONE ;
        }
        
        /// <summary>
        /// The default Y and scale factor must be read before ClosePanel(true), because the closed
        /// limit it snaps to is computed from them.
        /// </summary>
        public void Init()
        {
            Start();
            defaultCanvasRatio = canvas.scaleFactor ;
            defaultPanel_Y = panelTransform.position.y ;
            ClosePanel(true) ;

            string filterStates = CurrentSettings.ReadCurrentNotificationFilter();
            // Each toggle parses the space-separated string written by SaveToggleStates.
            notificationFilterToggles.ForEach(x => x.OnInitialize(filterStates));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopAllCoroutines();
        }

        //called when entering / exiting mouse from panel
        public void OnPanel(bool state)
        {
            onPanel = state ;

            // During a drag, leaving the panel does not restore edge scrolling here; SetToNone
            // does it when the drag ends and the pointer is outside.
            if(panelState == State.Disabled || panelState == State.Drag)
                return;

            SetPanelState(state);
        }

        public void OnHandle(bool state)
        {
            if(state && panelState != State.Disabled)
            {
                SetCursor(GameCursorIcons.CursorType.DragMap);
                return;
            }
            
            // On exit during a drag the drag cursor is kept; SetToNone resets it once the drag
            // ends.
            if(!state && panelState != State.Drag)
            {
                SetCursor(GameCursorIcons.CursorType.Main);
            }
        }
        /// <summary>
        /// True (pointer entered) turns edge scrolling off if the setting has it on; false turns it
        /// back on only if this panel had turned it off.
        /// </summary>
        private void SetPanelState(bool state)
        {
            if(state)
            {
                //only trigger if setting adapter for edge scrolling is done fo avoid weird orders on game start
                if(!tempDisabledEdgeScrolling && CurrentSettings.ReadCurrentEdgeScrollingToggledAsBoolean())
                {
                    SetEdgeScrollingState(false);
                }
            }
            else if(!state)
            {
                if(tempDisabledEdgeScrolling)
                    SetEdgeScrollingState(true);
            }            
        }
        
        private void SetEdgeScrollingState(bool state)
        {
            tempDisabledEdgeScrolling = !state;
            CurrentSettings.SetEdgeScrollingToggled(state);
        }
        
        /// <summary>
        /// Ending a drag or click by setting NONE also stops the DragUpdate loop; cursor and edge
        /// scrolling are restored only if the pointer has already left the panel.
        /// </summary>
        private void SetToNone()
        {
            panelState = State.NONE ;

            if(!onPanel)
            {
                SetCursor(GameCursorIcons.CursorType.Main);

                if(tempDisabledEdgeScrolling)
                    SetEdgeScrollingState(true);
            }
        }
        public void TriggerOnMouseDown()
        {
            if(panelState == State.Disabled)
                return;

            // A new press restarts the click timer so an older Timer cannot clear canCancelDrag
            // early.
            if(onPanel && panelState == State.NONE)
            {
                if(timerRoutine != null)
                    StopCoroutine(timerRoutine);

                timerRoutine = StartCoroutine(Timer());
            }
        }
        public void TriggerOnMouseUp()
        {
            // Still within clickWaitTime and moved less than cancelClickPercentage: the drag ends
            // and the press is handled as a click on the handle.
            if(onPanel && canCancelDrag)
            {
                if(panelState == State.Drag)
                    SetToNone() ;

                OnHandleClick();
                return;
            }

            if(panelState == State.Drag)
            {
                SetToNone() ;
            }
        }

        private void OnHandleClick()
        {
            if(!handleClickToggle)
                return;

            // A panel at most 10% open, for example OpenPercentage 0.05, opens; anything more open
            // closes.
            if(OpenPercentage <= 0.1)
            {
                OpenPanel();
                return;
            }

            if(IsFullyOpen || IsOpen)
            {
                ClosePanel();
                return;
            }
        }

        public void TogglePanel()
        {
            if(IsFullyOpen || IsOpen)
            {
                ClosePanel();
                return;
            }

            OpenPanel();
        }

        /// <summary>
        /// Blocks drags, clicks and both open and close calls; in this class only
        /// OpenPanelAtLastPosition forces the state back to NONE.
        /// </summary>
        public void DisablePanelInteraction()
        {
            panelState = State.Disabled;
        }

        private void SetCursor(GameCursorIcons.CursorType cursorType)
        {
            Configurations._configs.gameCursorIcons.SetHardwareCursor(cursorType);
        }
        public void ClosePanel(bool instant = false)
        {
            if(panelState == State.OpenAnimation || panelState == State.CloseAnimation || panelState == State.Disabled || panelTransform == null)
                return ;
            
            // Saved before any movement so OpenPanelAtLastPosition returns to where the panel was
            // when closing began.
            lastPositionValue = panelTransform.position.y;

            if (!instant && usePanelAnimation)
            {
                StartCoroutine(CloseAnimation()) ;
            }
            else
            {
                // The instant path fires onClosePanel at once; the animated path fires it when
                // CloseAnimation reaches the limit.
                panelState = State.NONE ;
                SetPanelAtPosition(GetMaxPanelWorldLimit()) ;
            
                UpdateScrollViewSize();
                CloseFilterToggleContainer();
                onClosePanel?.Invoke();
            }
        }
        public void OpenPanel()
        {
            if(panelState == State.OpenAnimation || panelState == State.CloseAnimation || panelState == State.Disabled)
                return ;

            if(usePanelAnimation)
            {
                StartCoroutine(OpenAnimation()) ;
            }
            else
            {
                panelState = State.NONE ;
                SetPanelAtPosition(GetMinPanelWorldLimit()) ;
                
                UpdateScrollViewSize();
                onFullyOpenPanel?.Invoke();
            }
        }

        /// <summary>
        /// Ignores the current state, including Disabled and running animations, and jumps without
        /// animation or events.
        /// </summary>
        public void OpenPanelAtLastPosition()
        {
            panelState = State.NONE ;
            SetPanelAtPosition(lastPositionValue);
        }

        private void SetPanelAtPosition(float postionValue)
        {
            if(panelTransform == null)
                return;

            // Only Y changes; x and z are kept, and the scroll view inset follows the new
            // ClosePercentage.
            panelTransform.position = new Vector3(panelTransform.position.x, postionValue, panelTransform.position.z);
            UpdateScrollViewSize();
        }
        
        private void UpdateConditions(float lastPercentage)
        {
            if(IsFullyOpen)
            {
                // With snapping on, reaching the open limit ends the drag by leaving the Drag
                // state.
                if(dragSnapping)
                    panelState = State.NONE;

                onFullyOpenPanel?.Invoke();
            }

            if(IsClosed)
            {
                CloseFilterToggleContainer();
                onClosePanel?.Invoke();
            }

            // Snaps closed when more than dragSnappingPercentage closed and still moving toward
            // closed, for example 0.9 after 0.88. NONE is set first so the drag loop stops and
            // ClosePanel is not refused.
            if(dragSnapping && ClosePercentage > dragSnappingPercentage && lastPercentage < ClosePercentage)
            {
                panelState = State.NONE;
                ClosePanel();
            }
        }
        
        private float GetMinPanelWorldLimit() => (defaultPanel_Y * GetCanvasRelativeRatio()) + (panelMoveRange.x * canvas.scaleFactor) ;
        private float GetMaxPanelWorldLimit() => (defaultPanel_Y * GetCanvasRelativeRatio()) + (panelMoveRange.y * canvas.scaleFactor) ;
        /// <summary>
        /// Ratio of the current to the initial scale factor, so limits follow canvas rescaling; for
        /// example a change from 1 to 2 doubles the stored default Y.
        /// </summary>
        private float GetCanvasRelativeRatio() => canvas.scaleFactor / defaultCanvasRatio ;

        private void UpdateScrollViewSize()
        {
            scrollview.offsetMax = new Vector2(scrollview.offsetMax.x, -scrollViewTopOffset * ClosePercentage);
        }

        private IEnumerator DragUpdate()
        {
            panelState = State.Drag ;
            onOpeningPanel?.Invoke();
            dragRayCastBlocker.SetActive(true);
            
            float lastPercentage = ClosePercentage;
            float startPercentage = ClosePercentage;

            while(panelState == State.Drag)
            {
                if(panelState != State.Drag)
                    yield return null ;
                
                // Keeps the panel's offset from the handle, so the handle tracks the mouse Y
                // rather than the panel pivot.
                float distance = panelTransform.position.y - buttonTransform.position.y ;

                if(PlayerInput.CurrentMouse != null)
                {
                    // Uses the new input system mouse when present, otherwise the legacy mouse
                    // position; either way the result is clamped between the open and closed
                    // limits.
                    SetPanelAtPosition(Mathf.Clamp(PlayerInput.CurrentMouse.position.ReadValue().y + distance, GetMinPanelWorldLimit(), GetMaxPanelWorldLimit()));
                }
                else
                {
                    SetPanelAtPosition(Mathf.Clamp(UnityEngine.Input.mousePosition.y + distance, GetMinPanelWorldLimit(), GetMaxPanelWorldLimit()));
                }
                
                UpdateScrollViewSize();
                UpdateConditions(lastPercentage);

                lastPercentage = ClosePercentage;

                if(canCancelDrag)
                {
                    // Once the close fraction moves more than cancelClickPercentage either way
                    // from its start, the press can no longer count as a click.
                    if(ClosePercentage - startPercentage > cancelClickPercentage || ClosePercentage - startPercentage < -cancelClickPercentage)
                    {
                        canCancelDrag = false;
                    }
                }
                
                yield return null ;
            }
            // Reached on the first frame after the state leaves Drag, lifting the raycast blocker
            // used during the drag.
            dragRayCastBlocker.SetActive(false);
        }

        private IEnumerator Timer()
        {
            // The drag begins at once; the timer only bounds how long the release may still count
            // as a click.
            StartCoroutine(DragUpdate());
            canCancelDrag = true;
            float timer = 0;

            while(timer < clickWaitTime)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            canCancelDrag = false;
            timerRoutine = null;
        }

        private IEnumerator OpenAnimation()
        {
            panelState = State.OpenAnimation;
            float timer = 0 ;
            float start_Y = panelTransform.position.y ;

            // Duration scales with the remaining distance; with panelAnimationTime 0.25 and a
            // panel 60% closed it takes 0.15 seconds. Lerp clamps at 1, so the loop ends exactly
            // at the open limit.
            float time = panelAnimationTime * (ClosePercentage);

            while(!IsFullyOpen)
            {
                timer += Time.deltaTime;
                var new_Y = Mathf.Lerp(start_Y, GetMinPanelWorldLimit(), timer / time) ;
                SetPanelAtPosition(new_Y) ;
                yield return null ;
            }

            onFullyOpenPanel?.Invoke();
            panelState = State.NONE ;
        }
        private IEnumerator CloseAnimation()
        {
            // The filter container is hidden before closing starts, not when it finishes.
            CloseFilterToggleContainer();

            panelState = State.CloseAnimation ;
            
            float timer = 0 ;
            float start_Y = panelTransform.position.y ;

            // Duration scales with how open the panel is, mirroring OpenAnimation, and the loop
            // ends on reaching the closed limit.
            float time = panelAnimationTime * (OpenPercentage);

            while(!IsClosed)
            {
                timer += Time.deltaTime;
                var new_Y = Mathf.Lerp(start_Y, GetMaxPanelWorldLimit(), timer / time) ;
                SetPanelAtPosition(new_Y) ;
                yield return null ;
            }

            onClosePanel?.Invoke();
            panelState = State.NONE ;
        }

        /// <summary>
        /// Needs a pool of at least one entry, which Awake creates. The oldest pooled entry, at the
        /// last index, moves to index 0 and is overwritten; with 10 entries the eleventh
        /// notification replaces the first.
        /// </summary>
        public void AddNotificationEntry(NotificationType notificationType, string notificationLocaID, LocaTag[] locaParams)
        {
            NotificationEntry entryToShow = listEntries[maxEntries - 1] ;
            listEntries.RemoveAt(maxEntries - 1) ;
            listEntries.Insert(0, entryToShow) ;

            scrollbar.value = 0 ;
            
            entryToShow.Set(notificationType, notificationLocaID, locaParams) ;
            filledEntries.Add(entryToShow) ;

            // Records the data with the game, unlike the overload that takes stored data.
            Game.currentGame.AddNotificationEntryData(entryToShow.NotificationEntryData);

            // A type with no matching toggle, or a toggle that is off, stores the entry but keeps
            // it hidden.
            NotificationFilterToggle toggleToUpdate = notificationFilterToggles.FirstOrDefault(x => x.NotificationType.Equals(notificationType)) ;
            if(toggleToUpdate && toggleToUpdate.State)
            {
                entryToShow.Activate();
                onAddNotification?.Invoke();

                // Fires in addition to onAddNotification when the panel is fully closed.
                if(IsClosed)
                {
                    onAddAndClosedNotification?.Invoke();
                }
            }
            else
            {
                entryToShow.Deactivate();
            }
        }
        /// <summary>
        /// Fills an entry from existing data without recording it with the game or firing any add
        /// events.
        /// </summary>
        public void AddNotificationEntry(NotificationEntryData notificationEntryData)
        {
            NotificationEntry entryToShow = listEntries[maxEntries - 1] ;
            listEntries.RemoveAt(maxEntries - 1) ;
            listEntries.Insert(0, entryToShow) ;

            scrollbar.value = 0 ;
            
            notificationEntryData.UpdateToColorStyle();
            entryToShow.Set(notificationEntryData) ;
            filledEntries.Add(entryToShow) ;
            
            NotificationFilterToggle toggleToUpdate = notificationFilterToggles.FirstOrDefault(x => x.NotificationType.Equals(notificationEntryData.notificationType)) ;
            if(toggleToUpdate && toggleToUpdate.State)
            {
                entryToShow.Activate();
            }
            else
            {
                entryToShow.Deactivate();
            }
        }
        
        /// <summary>
        /// Hides the entry at that index without reordering the pool, so the slot is reused when it
        /// reaches the last index.
        /// </summary>
        public void RemoveNotification(int index)
        {
            filledEntries.Remove(listEntries[index]) ;
            listEntries[index].gameObject.SetActive(false) ;
        }
        
        public void ClearNotifications()
        {
            filledEntries.Clear() ;
            // Cleared entries stay in the pool and are recycled by later additions.
            var activeList = listEntries.Where(x => x.gameObject.activeSelf) ;

            foreach(var element in activeList)
                element.gameObject.SetActive(false) ;
        }

        public List<NotificationEntryData> GetEntryData()
        {
            var dataList = new List<NotificationEntryData>();
            // Collects only entries whose GameObject is active, newest first, following the pool
            // order.
            dataList.AddRange(listEntries.Where(x => x.gameObject.activeSelf).Select(n => n.NotificationEntryData));

            return dataList;    
        }

        //Used by creating new notification when panel awakes
        private void CreateNotifications()
        {
            // Builds the fixed pool once in Awake; its size sets both the history length and the
            // valid RemoveNotification indices.
            listEntries = new List<NotificationEntry>(maxEntries) ;

            for(int i = 0; i < maxEntries; i++)
            {
                NotificationEntry entryInstance = Instantiate(listEntryPrefab, listEntryContainer).GetComponent<NotificationEntry>() ;
                listEntries.Add(entryInstance) ;
            }
        }

        public void UpdateShownEntries()
        {            
            for (int i = listEntries.Count - 1; i >= 0; i--)
            {
                bool active = false;
                foreach (var filterToggle in notificationFilterToggles)
                {
                    // Shows an entry only if it holds a notification and its type matches a toggle
                    // that is on; the first matching toggle decides.
                    if(filledEntries.Contains(listEntries[i]) && listEntries[i].NotificationEntryData.notificationType.Equals(filterToggle.NotificationType) && filterToggle.State)
                    {
                        active = true;
                        listEntries[i].Activate();
                        break;
                    }
                }

                if(!active)
                {
                    listEntries[i].Deactivate();
                }
            }

            SaveToggleStates();
        }

        private void SaveToggleStates()
        {
            // Each toggle adds its active or inactive code followed by a space, in toggle list
            // order, which is the order Init reads back.
            string allToggleState = "";
            foreach (var filterToggle in notificationFilterToggles)
            {
                allToggleState += filterToggle.State ? filterToggle.ActiveStateCode : filterToggle.InActiveStateCode;
                allToggleState += " ";
            }

            CurrentSettings.SetNotificationFiltersValue(allToggleState);
        }

        public void ToggleFilterContainer()
        {
            filterToggleContainer.SetActive(!filterToggleContainer.activeSelf);
        }

        private void CloseFilterToggleContainer()
        {
            if(filterToggleContainer.activeSelf)
                filterToggleContainer.SetActive(false);
        }
        #endregion
    }
}
