/*
 * Turns pointer enter, exit and click, and gamepad select, deselect and submit, into delayed calls
 * to an abstract OnHover plus inspector events. Each delay runs as a coroutine whose callback
 * re-checks pointerHover when it fires. A later enter therefore cancels a pending exit, and vice
 * versa, without stopping coroutines. Select, deselect and submit are ignored while keyboard input
 * is active, or while the BuildingPreviewPanel is the last panel. A gamepad selection subscribes
 * to control changes so that switching to keyboard deselects the element; the subscription is
 * dropped on deselect or disable.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using TerraScape.Gameplay;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace TerraScape.UI
{
    public abstract class Hoverable<T> : MonoBehaviour,
        IPointerEnterHandler,
        IPointerExitHandler,
        IPointerClickHandler,
        ISubmitHandler,
        ISelectHandler,
        IDeselectHandler
        where T : Component
    {
        /// <summary>
        /// When false, gamepad select and submit still raise the inspector events but never call
        /// OnHover.
        /// </summary>
        [SerializeField] private bool performHoverActionOnGamepadSelection = true;
        /// <summary>
        /// The sibling component of type T; its pointer enter and exit handlers are invoked along
        /// with this one's.
        /// </summary>
        private T                     component;
        [SerializeField, FormerlySerializedAs("waitForSeconds")] protected float waitForSecondsOnEnter;
        [SerializeField]                                         protected float waitForSecondsOnExit;
        /// <summary>
        /// Extra delay before the exit delay; a pointer exit waits the sum of both, e.g. 0.2 plus
        /// 0.3 gives 0.5 seconds before OnHover(false).
        /// </summary>
        [SerializeField]                                         protected float waitForSecondsOnHoverExit;
        /// <summary>
        /// After a click or submit, true keeps the hover state and false ends it immediately.
        /// </summary>
        [SerializeField]                                         protected bool  keepHoverOnClick;
        [SerializeField]                                         protected UnityEvent onPointerEnter;
        [SerializeField]                                         protected UnityEvent onPointerExit;
        [SerializeField]                                         protected UnityEvent onPointerClick;
        protected                                                bool pointerHover;
        /// <summary>
        /// True while subscribed to PlayerInput.onControlsChanged, so OnDisable knows to
        /// unsubscribe.
        /// </summary>
        protected                                                bool onDeviceChange;

        private void Awake()
        {
            this.component = GetComponent<T>();
        }

        protected virtual void OnDisable()
        {
            if (this.onDeviceChange)
            {
                RemoveOnDeviceChange();
            }
        }

        private void OnDestroy()
        {
            // Stops pending delay coroutines so their callbacks no longer run.
            this.StopAllCoroutines();
        }

        private async Task StartCountdownTask(float waitForSeconds, Action callback)
        {
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(waitForSeconds));
            callback?.Invoke();
        }

        private IEnumerator StartCountdownCoroutine(float waitForSeconds, Action callback)
        {
            yield return new WaitForSeconds(waitForSeconds);
            callback?.Invoke();
        }

        protected abstract void OnHover(bool hover, PointerEventData eventData,
            bool                                isGamepadHoverEmulation = false);

        public void OnPointerEnter(PointerEventData eventData)
        {
            this.pointerHover = true;
            StartCoroutine(StartCountdownCoroutine(waitForSecondsOnEnter,
                () =>
                {
                    // Checked when the delay ends, so leaving before waitForSecondsOnEnter elapses
                    // means OnHover(true) never fires for this enter.
                    if (pointerHover)
                    {
                        OnHover(true, eventData);
                    }
                }));

            if (this.component != null && this.component is IPointerEnterHandler handler)
            {
                handler.OnPointerEnter(eventData);
            }

            this.onPointerEnter?.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            this.pointerHover = false;
            StartCoroutine(StartCountdownCoroutine(waitForSecondsOnHoverExit,
                () =>
                {
                    StartCoroutine(StartCountdownCoroutine(waitForSecondsOnExit,
                        () =>
                        {
                            // An enter during the combined exit delay sets pointerHover back to
                            // true and skips the exit.
                            if (!pointerHover)
                            {
                                OnHover(false, eventData);
                            }
                        }));
                }));

            if (this.component != null && this.component is IPointerExitHandler handler)
            {
                handler.OnPointerExit(eventData);
            }

            this.onPointerExit?.Invoke();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData == null || eventData.selectedObject == null || !this.gameObject.activeSelf)
            {
                return;
            }

            // Unlike enter and exit, a click updates the hover state at once, with no delay.
            this.pointerHover = keepHoverOnClick;
            OnHover(pointerHover, eventData);

            if (this.component != null &&
                this.component.gameObject != this.gameObject &&
                this.component is IPointerClickHandler handler)
            {
                handler.OnPointerClick(eventData);
            }

            this.onPointerClick?.Invoke();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            // While keyboard input is active or the building preview is the last panel, gamepad
            // selection emulates no hover.
            if (PlayerInput.IsKeyboard ||
                (UiManager.TryGetActivePanel<BuildingPreviewPanel>(out var panel) &&
                 UiManager.IsLastPanel(panel.gameObject)))
            {
                return;
            }

            if (eventData == null || eventData.selectedObject == null || !this.gameObject.activeSelf)
            {
                return;
            }

            this.pointerHover = true;
            // Stays subscribed until deselected or disabled, so a switch to keyboard can end the
            // emulated hover.
            AddOnDeviceChange();

            if (performHoverActionOnGamepadSelection)
            {
                StartCoroutine(StartCountdownCoroutine(waitForSecondsOnEnter,
                    () => { OnHover(true, GeneratePointerEventData(eventData), true); }));
            }

            this.onPointerEnter?.Invoke();
        }

        private void OnDeviceChange(string deviceName)
        {
            if (PlayerInput.IsKeyboard)
            {
                // Passing null makes GeneratePointerEventData return null, so OnHover then
                // receives null event data.
                Deselect(null);
            }
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            if (PlayerInput.IsKeyboard ||
                (UiManager.TryGetActivePanel<BuildingPreviewPanel>(out var panel) &&
                 UiManager.IsLastPanel(panel.gameObject)))
            {
                return;
            }

            if (eventData == null || eventData.selectedObject == null)
            {
                return;
            }

            Deselect(eventData);
        }

        private void Deselect(BaseEventData eventData)
        {
            this.pointerHover = false;
            RemoveOnDeviceChange();

            // this == null is Unity's destroyed-object check; StartCoroutine cannot run on a
            // destroyed or inactive object, so the delayed exit and onPointerExit are skipped
            // there.
            if (this == null || this.gameObject == null || !this.gameObject.activeInHierarchy)
            {
                return;
            }

            StartCoroutine(StartCountdownCoroutine(waitForSecondsOnHoverExit,
                () =>
                {
                    // Rechecked after the first delay because the object may have been deactivated
                    // meanwhile.
                    if (!this.gameObject.activeInHierarchy)
                    {
                        return;
                    }

                    StartCoroutine(StartCountdownCoroutine(waitForSecondsOnExit,
                        () =>
                        {
                            if (!pointerHover)
                            {
                                OnHover(false, GeneratePointerEventData(eventData), true);
                            }
                        }));
                }));
            // Raised immediately, before the delayed OnHover(false).
            this.onPointerExit?.Invoke();
        }

        public void OnSubmit(BaseEventData eventData)
        {
            if (PlayerInput.IsKeyboard ||
                (UiManager.TryGetActivePanel<BuildingPreviewPanel>(out var panel) &&
                 UiManager.IsLastPanel(panel.gameObject)))
            {
                return;
            }

            if (eventData == null || eventData.selectedObject == null || !this.gameObject.activeSelf)
            {
                return;
            }

            this.pointerHover = keepHoverOnClick;

            if (performHoverActionOnGamepadSelection)
            {
                // Submit applies the new hover state at once, with isGamepadHoverEmulation true.
                OnHover(pointerHover, GeneratePointerEventData(eventData), true);
            }

            this.onPointerClick?.Invoke();
        }

        /// <summary>
        /// Builds a synthetic PointerEventData for gamepad paths, placed at the selected object's
        /// RectTransform world position; returns null with no event data or no current EventSystem.
        /// </summary>
        private PointerEventData GeneratePointerEventData(BaseEventData eventData)
        {
            if (eventData == null || EventSystem.current == null)
            {
                return null;
            }

            var genEventData = new PointerEventData(EventSystem.current);
            genEventData.selectedObject = eventData.selectedObject;

            if (eventData.selectedObject != null)
            {
                genEventData.position = eventData.selectedObject.GetComponent<RectTransform>().position;
            }

            return genEventData;
        }

        private void AddOnDeviceChange()
        {
            PlayerInput.onControlsChanged += OnDeviceChange;
            this.onDeviceChange           =  true;
        }

        private void RemoveOnDeviceChange()
        {
            PlayerInput.onControlsChanged -= OnDeviceChange;
            this.onDeviceChange           =  false;
        }
    }
}
