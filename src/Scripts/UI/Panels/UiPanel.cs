/*
 * Serves as the base for UI panels: it owns a content RectTransform whose active state stands for
 * the panel being open. Start reads the initial state, applies the start-up deactivations,
 * rebuilds the layout, links the panel to a parent panel and the UiManager, and computes the
 * longest DOTween time. ActivateContent is the main open/close entry point. When closing, it may
 * wait for a DoTweenHooks animation before calling SetContentActive, which updates isActive,
 * registers with UiManager, rebuilds the layout and raises the events. GetFirstSelection and
 * OnBack supply gamepad selection and back behaviour based on the serialized selectionType and
 * backActionType.
 */
using DG.Tweening;
using MyBox;
using System;
using System.Collections.Generic;
using TerraScape.Animations;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class Panel : MonoBehaviour, IFirstSelectHandler, IBackHandler
    {
        #region additional
        /// <summary>
        /// These objects are set inactive once in Start, after the optional content deactivation.
        /// </summary>
        [Tooltip("Add additional components (other than 'Content'!) that should be diabled at start")]
        [SerializeField]
        private List<GameObject> deactivatedAtStart = new List<GameObject>();

        [Header("Selection")]
        [SerializeField]
        private bool isSubPanel = true;

        [Header("Layout")]
        [SerializeField, Tooltip("Will be rebuild in this exact order!")]
        protected List<RectTransform> forcedRebuildTransforms = new List<RectTransform>();
        #endregion
        #region common
        [SerializeField]
        protected RectTransform content;
        [Tooltip("Check this if the main content of this panel (referenced as 'Content' below) should be deactivated on start")]
        [SerializeField]
        private bool deactivateContentAtStart;

        [SerializeField]
        [Tooltip("Will register the panel in the ui manager as an active panel and provide e.g. selection and back functionality")]
        protected bool registerAsActive;
        [SerializeField]
        protected bool unregisterAsActiveOnDisable;

        [SerializeField]
        [ConditionalField(nameof(registerAsActive))]
        protected BackActionType backActionType;

        [SerializeField]
        [ConditionalField(nameof(backActionType), false, BackActionType.ButtonEvents)]
        [Tooltip("This is the button used to cancel/close the panel, it is used for the back action to simulate the same actions. If none is set it will default back to just disabling the content.")]
        protected Button cancelButton;
        [SerializeField]
        [ConditionalField(nameof(backActionType), false, BackActionType.UnityEvent)]
        private UnityEvent backEvent;

        [SerializeField]
        [Tooltip("Will allow a first selection, some panels search dynamically for Selectables in their content, this prevents it.")]
        protected PanelSelectionType selectionType;

        [SerializeField]
        [ConditionalField(nameof(selectionType), false, PanelSelectionType.Manual)]
        [Tooltip("Set the first selected Gameobject which is used as a Selectable when the panel content is activated, when null the selection will not change, but keep in mind some panels might have dynamic content which is used to find a Selectable.")]
        protected GameObject firstSelected;
        [SerializeField]
        [ConditionalField(nameof(selectionType), false, PanelSelectionType.TabBarContent)]
        protected TabBar tabbar;
        [SerializeField]
        [Tooltip("Used when Selection Type is set to Select First Active And Interactable")]
        protected UnityEngine.UI.Selectable[] firstSelectables;

        [Header("Events")]
        [SerializeField]
        private UnityEvent onStartEvent;
        [SerializeField, Tooltip("Immediate")]
        private UnityEvent onActivateContentEvent;
        [SerializeField]
        private UnityEvent onContentActivatedEvent;
        [SerializeField, Tooltip("Immediate")]
        private UnityEvent onDeactivateContentEvent;
        [SerializeField]
        private UnityEvent onContentDeactivatedEvent;

        /// <summary>
        /// When set, SetContentActive waits until the end of the frame to rebuild, and Start
        /// rebuilds both at once and at the end of the frame.
        /// </summary>
        [SerializeField]
        protected bool rebuildDelayed;

        public Action onActivated;
        public Action onDeactivated;

        /// <summary>
        /// Mirrors whether content is active. SetContentActive sets it, and Start reads it from the
        /// hierarchy.
        /// </summary>
        public virtual bool isActive { get; protected set; }
        /// <summary>
        /// True from the start of a hook-driven close until its callback runs. While it is set,
        /// ActivateContent does not change the content directly.
        /// </summary>
        public bool isAnimatingDeactivation { get; private set; }
        /// <summary>
        /// The largest delay plus duration over dOTweenAnimations. WaitForAnimation waits this long
        /// before making the panel interactable again.
        /// </summary>
        private float doTweenMaxAnimationTime;
        protected Action onDoTweenComplete;
        private DoTweenHooks hooks;
        private bool isAnimating;
        private bool isPanelInteractable = true;

        public float DoTweenMaxAnimationTime { get { return doTweenMaxAnimationTime; } }
        public bool IsRegisteredAsActivePanel { get { return registerAsActive; } }

        private Type panelType;
        private Panel parentPanel;

        public virtual void Start()
        {
            // The state is read before deactivateContentAtStart is applied. If content is then
            // deactivated, SetContentActive(false) sets isActive back to false and the rebuild
            // below is skipped.
            isActive = content.gameObject.activeInHierarchy;

            if(hooks == null)
            {
                // The hook is looked up on the content object only. Without one, ActivateContent
                // closes the panel immediately.
                hooks = this.content.GetComponent<DoTweenHooks>();
            }
            if (deactivateContentAtStart)
            {
                SetContentActive(false);
            }

            foreach (var g in deactivatedAtStart)
            {
                g.SetActive(false);
            }

            if (isActive)
            {
                RebuildLayout();

                if (rebuildDelayed)
                {
                    RebuildLayoutAtEndOfFrame();
                }
            }

            onStartEvent?.Invoke();

            // InitializePanel runs after the active state has settled, so the registration it does
            // matches the final isActive.
            InitializePanel();
            InitializeDoTween();
        }

        protected virtual void OnDisable()
        {
            // The panel is unregistered only if it was active. Its isActive value is kept, so
            // nothing is re-registered on enable.
            if (unregisterAsActiveOnDisable && isActive)
            {
                RegisterAsActivePanel(false);
            }
        }

        protected virtual void OnDestroy()
        {
            // Cleared first, so a WaitForAnimation still running cannot invoke a callback for this
            // destroyed panel.
            onDoTweenComplete = null;

            if (isActive)
            {
                RegisterAsActivePanel(false);
            }

            if (isSubPanel)
            {

                if (parentPanel != null)
                {
                    parentPanel.RemoveSubPanel(gameObject);
                }
            }
            // Removes the reference added in InitializePanel.
            UiManager.RemoveUniquePanelReference(this);
        }

        #region DoTween & Interaction
        /// <summary>
        /// All dotween animations on the panel are counted and the max animation time is calculated. 
        /// The most time it will ever take for an Open/Close animation to play is saved.
        /// This is needed to correctly fade through windows without any user traps/faults
        /// </summary>
        private void InitializeDoTween()
        {
            // Keeps the largest delay plus duration. For example, animations of 0.2+0.5 and
            // 0.0+1.0 give 1.0 seconds.
            if (dOTweenAnimations != null && dOTweenAnimations.Count > 0)
            {
                foreach (DOTweenAnimation animation in dOTweenAnimations)
                {
                    if (animation != null && doTweenMaxAnimationTime < animation.delay + animation.duration)
                    {
                        doTweenMaxAnimationTime = animation.delay + animation.duration;
                    }
                }
            }

            // Because isPanelInteractable starts true, this returns at the equality check unless
            // the state was set to false before Start.
            SetPanelInteractable(true, true);
        }

        public bool IsPanelInteractable()
        {
            return isPanelInteractable;
        }

        public void SetInteractable(bool newState)
        {
            SetPanelInteractable(newState);
        }
        /// <summary>
        /// Setting false with auto starts WaitForAnimation, which sets the flag back to true after
        /// doTweenMaxAnimationTime. Setting true only changes the flag.
        /// </summary>
        protected virtual void SetPanelInteractable(bool state, bool auto = true)
        {
            if (isPanelInteractable == state)
            {
                return;
            }

            isPanelInteractable = state;

            // The isAnimating check stops a second timer from starting while one is already
            // running.
            if (auto && !state && !isAnimating)
            {
                StartCoroutine(WaitForAnimation());
            }
        }

        /// <summary>
        /// Waits out the longest animation, runs onDoTweenComplete, and then re-enables
        /// interaction.
        /// </summary>
        private System.Collections.IEnumerator WaitForAnimation()
        {
            isAnimating = true;
            yield return new WaitForSeconds(doTweenMaxAnimationTime);
            onDoTweenComplete?.Invoke();
            isPanelInteractable = true;
            isAnimating = false;

        }
        #endregion
        public void DoTweenActivateContent(bool activate)
        {
            // Forwards a single bool, using the default callback and the hook setting.
            ActivateContent(activate);
        }

        /// <summary>
        /// Opening always happens at once. Closing is animated through the hook when one exists,
        /// tryUseHook is set and the panel is currently active. Then SetContentActive and the
        /// callback run only after the animation.
        /// </summary>
        public virtual void ActivateContent(bool activate = true, Action callback = null, bool tryUseHook = true)
        {
            if (content == null)
            {
                return;
            }

            if (activate)
            {
                onActivateContentEvent?.Invoke();
            }
            else
            {
                onDeactivateContentEvent?.Invoke();
            }

            // If an earlier close animation is still running, its hook is told to finish its
            // callback at once before this request is handled.
            if (isAnimatingDeactivation)
            {
                hooks.FinishCallbackImmediately();
            }

            // The animated path is used only for a close request on an active panel with a hook
            // present and no close animation already running.
            if (tryUseHook && hooks != null && !activate && isActive != activate && !isAnimatingDeactivation)
            {
                isAnimatingDeactivation = true;
                hooks.DeactivateAfterAnimation(() =>
                {
                    SetContentActive(activate);
                    isAnimatingDeactivation = false;
                    callback?.Invoke();
                });
            }
            else
            {
                // If a close animation is still flagged as running, this request is dropped and
                // its callback is not invoked.
                if (!isAnimatingDeactivation)
                {

                    SetContentActive(activate);
                    callback?.Invoke();
                }

            }
        }

        /// <summary>
        /// There is no check for an unchanged state, so calling this with the current value still
        /// re-registers, rebuilds and raises the events again.
        /// </summary>
        public void SetContentActive(bool active)
        {
            if (content != null)
            {
                content.gameObject.SetActive(active);
                isActive = active;

                // Runs whether or not the state changed. RegisterAsActivePanel itself does nothing
                // unless registerAsActive is set.
                RegisterAsActivePanel(active);

                if (isActive)
                {
                    if (rebuildDelayed)
                    {
                        RebuildLayoutAtEndOfFrame();
                    }
                    else
                    {
                        RebuildLayout();
                    }

                    onContentActivatedEvent?.Invoke();
                    onActivated?.Invoke();
                }
                else
                {
                    onContentDeactivatedEvent?.Invoke();
                    onDeactivated?.Invoke();
                }
            }
        }

        protected void RebuildLayoutAtEndOfFrame(Action callback = null)
        {
            // A coroutine cannot start on an inactive GameObject. In that case the rebuild is
            // skipped and the callback is never invoked.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(RebuildLayoutAtEndOfFrameCoroutine(callback));
            }
        }

        protected System.Collections.IEnumerator RebuildLayoutAtEndOfFrameCoroutine(Action callback = null)
        {
            yield return new WaitForEndOfFrame();
            RebuildLayout();
            callback?.Invoke();
        }

        protected void RebuildLayout()
        {
            Helper.ForceRebuildLayouts(forcedRebuildTransforms);
        }

        /// <summary>
        /// Clears only the Action delegates. The serialized UnityEvents are left unchanged.
        /// </summary>
        public void DeleteCallbacks()
        {
            onActivated = null;
            onDeactivated = null;
        }

        private void RegisterAsActivePanel(bool active)
        {
            if (!registerAsActive)
            {
                return;
            }

            // If UiManager is not ready, the registration is deferred. DelayedRegisteration later
            // registers the value of isActive at that time, not the value passed here.
            if (!UiManager.Exists)
            {
                UiManager.OnInitializationComplete += DelayedRegisteration;
                return;
            }

            if (active)
            {
                UiManager.AddActivePanel(gameObject);
            }
            else
            {
                UiManager.RemoveActivePanel(gameObject);
            }
        }

        private void DelayedRegisteration()
        {
            // The handler unsubscribes itself first, so it runs once per subscription.
            UiManager.OnInitializationComplete -= DelayedRegisteration;
            RegisterAsActivePanel(isActive);
        }

        /// <summary>
        /// Returns the object to select when the panel gets focus, based on selectionType, or null
        /// when nothing suitable is found.
        /// </summary>
        public virtual GameObject GetFirstSelection()
        {
            if (selectionType == PanelSelectionType.None)
            {
                return null;
            }

            if (selectionType == PanelSelectionType.Manual)
            {
                if (firstSelected != null)
                {
                    return firstSelected;
                }
                else
                {
                    // After this warning, none of the later type checks match Manual, so the
                    // method returns null.
                    Debug.LogWarning("Panel: " + name + " Has Type Set To " + PanelSelectionType.Manual + " But Has No Assigned Element!");
                }
            }

            if (selectionType == PanelSelectionType.SearchAndSelectFirst)
            {
                UnityEngine.UI.Selectable s = content.GetComponentInChildren<UnityEngine.UI.Selectable>();
                if (s)
                {
                    return s.gameObject;
                }
            }

            if (selectionType == PanelSelectionType.TabBarContent)
            {
                // Hands the choice to the panel of the currently selected tab, which applies its
                // own selectionType.
                return tabbar.CurrentTabButton.TabPanel.GetFirstSelection();
            }
            if (selectionType == PanelSelectionType.SelectFirstActiveAndInteractable)
            {
                for (int i = 0; i < firstSelectables.Length; i++)
                {
                    GameObject g = firstSelectables[i].gameObject;
                    // The first entry in array order that is active itself, active in the
                    // hierarchy and interactable wins.
                    if (g.activeSelf && firstSelectables[i].interactable && g.activeInHierarchy)
                    {
                        return g;
                    }
                }
            }

            return null;
        }

        public virtual void OnBack()
        {
            if (backActionType == BackActionType.None)
            {
                return;
            }

            // With ButtonEvents but no cancelButton assigned, none of the later branches match, so
            // the back action does nothing.
            if (backActionType == BackActionType.ButtonEvents && cancelButton != null)
            {
                // Invokes the button's click listeners directly, so going back runs the same
                // actions as pressing cancel.
                cancelButton.onClick?.Invoke();
                return;
            }

            if (backActionType == BackActionType.UnityEvent)
            {
                backEvent?.Invoke();
                return;
            }

            if (backActionType == BackActionType.SetContentInactive)
            {
                // Uses ActivateContent, so a DoTweenHooks close animation plays if the content has
                // one.
                ActivateContent(false);
            }
        }

        public virtual void OnClose()
        {
            OnBack();
        }
        #region Initial Tasks

        /// <summary>
        /// Called from Start. It links the panel to its parent panel, registers an already-open
        /// panel with UiManager, and records the panel type for UiManager.
        /// </summary>
        private void InitializePanel()
        {
            if (isSubPanel)
            {
                parentPanel = this.FindParentPanel();

                if (parentPanel != null)
                {
                    parentPanel.AddSubPanel(gameObject);
                }
            }

            // Panels that start closed are not registered here. They register later when
            // SetContentActive(true) runs.
            if (isActive && registerAsActive)
            {
                RegisterAsActivePanel(isActive);
            }

            panelType = this.GetType();
            UiManager.AddUniquePanelReference(this);
        }

        public void AddSubPanel(GameObject panel)
        {
            subPanelGameObjects.Add(panel);
        }

        public void RemoveSubPanel(GameObject panel)
        {
            subPanelGameObjects.Remove(panel);
        }

        /// <summary>
        /// GameObjects of child panels that registered themselves in their own InitializePanel and
        /// removed themselves in OnDestroy.
        /// </summary>
        private List<GameObject> subPanelGameObjects = new List<GameObject>();

        public List<GameObject> GetSubPanels()
        {
            return subPanelGameObjects;
        }

        /// <summary>
        /// Toggles the GameObjects of the registered child panels, not the child panels' content.
        /// </summary>
        public void SetSubPanelState(bool state)
        {
            for (int i = 0; i < subPanelGameObjects.Count; i++)
            {
                subPanelGameObjects[i].SetActive(state);
            }
        }

        public bool CanOpen()
        {
            // The type is computed here as well, because CanOpen may be called before Start has
            // set panelType.
            if (panelType == null)
            {
                panelType = this.GetType();
            }

            return UiPanelDependencies.CanOpen(panelType);
        }
        #endregion
        /// <summary>
        /// Scanned once in InitializeDoTween to find doTweenMaxAnimationTime. Entries that are null
        /// are skipped.
        /// </summary>
        public List<DOTweenAnimation> dOTweenAnimations = new List<DOTweenAnimation>();
        #endregion
    }
}
