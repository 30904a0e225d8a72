/*
 * Shows an icon for one input action and hides or shows its content object. It shows only when an
 * icon resolves, an image is assigned and every InputOverlayCondition passes. The prompt can run
 * in one of three ways: selfUpdate keeps it live while the component is enabled, showOnSelect
 * keeps it live while its UI object is selected, or other code drives it through TryActivate and
 * UpdateElement. Setup waits for GameManager, then initializes the conditions, hold detection and
 * the submit listener. Callbacks are added on enable or select and removed on disable or deselect.
 * For hold bindings, a slider fills over the hold duration.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyBox;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Interactions;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class InputOverlayElement : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        [Header("Input")]
        [SerializeField] private InputActionReference inputActionReference = null;

        [Header("Content")]
        [SerializeField]
        private GameObject content = null;
        [SerializeField]
        private Image image = null;
        [SerializeField]
        private Slider holdSlider = null;

        [Header("Settings")]
        [SerializeField, Tooltip("By default it will get the first active control as an icon path, change index to match defined binding index in InputActions.")]
        private int controlIndex = 0;

        /// <summary>
        /// The Inspector hides each of selfUpdate and showOnSelect while the other is set, but the
        /// code reads the two flags independently.
        /// </summary>
        [SerializeField, ConditionalField(nameof(showOnSelect), inverse: true)]
        private bool selfUpdate = false;

        [SerializeField, ConditionalField(nameof(selfUpdate), inverse: true)]
        private bool showOnSelect = false;

        /// <summary>
        /// When set, OnSubmit raises doNotDeselect, so the next OnDeselect is ignored until
        /// OnSelect or OnDisable clears it.
        /// </summary>
        [SerializeField, ConditionalField(nameof(showOnSelect)), Tooltip("Only use when experiencing problems. In case on submit the overlay gets toggled or is stuck due to double selections or events being fired twice this will prevent it.")]
        private bool submitBlocker = false;

        [SerializeField, ConditionalField(nameof(submitBlocker), nameof(showOnSelect)), Tooltip("Button that is triggered which is required to assure that On Select and On Deslect works properly.")]
        private Button submitButton = null;

        /// <summary>
        /// Makes OnEnable wait one frame before adding callbacks and making the first show attempt.
        /// </summary>
        [SerializeField, ConditionalField(nameof(selfUpdate))]
        private bool oneFrameDelay = false;

        [Header("Conditions")]
        [SerializeField]
        private InputOverlayCondition[] conditions = null;

        /// <summary>
        /// Lets the private Initialize run once, and makes OnSelect do nothing until setup is done.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// Set only when a holdSlider is assigned and some binding lists a Hold interaction; it
        /// gates the hold event subscriptions.
        /// </summary>
        private bool isHoldAction = false;
        private bool isContentActive = false;
        private Coroutine holdCoroutine = null;
        private bool isSelected = false;
        /// <summary>
        /// Set by OnSubmit to make the next OnDeselect do nothing.
        /// </summary>
        private bool doNotDeselect = false;

        /// <summary>
        /// An empty or null conditions array always allows the prompt; otherwise every condition
        /// must pass.
        /// </summary>
        public bool CanBeEnabled { get => conditions == null || conditions.Length == 0 ? true : CheckConditions(); }

        /// <summary>
        /// Starts hidden so nothing shows before setup and the first validation.
        /// </summary>
        private void Awake()
        {
            HideContent();
        }

        public void Initialize(InputActionReference inputActionReference, bool selfUpdate)
        {
            this.inputActionReference = inputActionReference;
            Initialize(selfUpdate);
        }

        /// <summary>
        /// Drops any hold subscriptions and resets isHoldAction before setup. If GameManager does
        /// not exist yet, setup is deferred to onInitializationComplete.
        /// </summary>
        public void Initialize(bool selfUpdate)
        {
            this.selfUpdate = selfUpdate;

            if (isHoldAction)
            {
                this.inputActionReference.action.started -= Hold_Started;
                this.inputActionReference.action.canceled -= Hold_Canceled;
                isHoldAction = false;
            }

            if (GameManager._gameManager == null)
            {
                GameManager.onInitializationComplete += (GameManager instance) => { Initialize(); };
                return;
            }

            Initialize();
        }

        /// <summary>
        /// Conditions are initialized first so their owner is set before any TryActivate call. For
        /// selfUpdate, OnEnable is called by hand because Unity may have run it before setup
        /// finished; by then isInitialized is true, so it goes on to subscribe.
        /// </summary>
        private void Initialize()
        {
            if (isInitialized) return;

            isContentActive = content.activeSelf;

            InitializeConditions();
            InitializeHold();
            InitializeSelect();

            UpdateIcon();
            TryActivate(false);

            isInitialized = true;

            if (selfUpdate)
            {
                OnEnable();
            }

            // Replays a selection noted before this point; otherwise the prompt stays hidden until
            // OnSelect.
            if (showOnSelect)
            {
                if (isSelected)
                {
                    OnSelect(null);
                    return;
                }

                TryActivate(false);
            }
        }

        private void InitializeConditions()
        {
            if (conditions == null) return;

            for (int i = 0; i < conditions.Length; i++)
            {
                conditions[i].Initialize(this);
            }
        }

        /// <summary>
        /// Before setup, only selfUpdate or showOnSelect components start it here; Initialize then
        /// re-enters this method for selfUpdate.
        /// </summary>
        private void OnEnable()
        {
            if (!isInitialized)
            {
                if (selfUpdate || showOnSelect)
                {
                    Initialize();
                    return;
                }
            }

            if (selfUpdate)
            {
                if (oneFrameDelay)
                {
                    StartCoroutine(OneFrameDelayedValidation());
                    return;
                }

                AddCallbacks();
                TryActivate(true);
            }
        }

        /// <summary>
        /// Used by both OnEnable (selfUpdate) and OnSelect (showOnSelect). RemoveCallbacks undoes
        /// each subscription made here.
        /// </summary>
        private void AddCallbacks()
        {
            EnableConditions();

            if (showOnSelect || selfUpdate)
            {
                Gameplay.PlayerInput.onControlsChanged += OnControlsChanged;
            }

            if (isHoldAction)
            {
                inputActionReference.action.started += Hold_Started;
                inputActionReference.action.canceled += Hold_Canceled;
            }

            KeybindManager.onBindingChanged += KeybindManager_onBindingChanged;
        }

        /// <summary>
        /// Resets the selection flags, so the component starts unselected the next time it is
        /// enabled.
        /// </summary>
        private void OnDisable()
        {
            RemoveCallbacks();

            TryActivate(false);
            isSelected = false;
            doNotDeselect = false;
        }

        private void RemoveCallbacks()
        {
            DisableConditions();

            if (showOnSelect || selfUpdate)
            {

                Gameplay.PlayerInput.onControlsChanged -= OnControlsChanged;
            }

            if (isHoldAction)
            {
                inputActionReference.action.started -= Hold_Started;
                inputActionReference.action.canceled -= Hold_Canceled;
            }

            KeybindManager.onBindingChanged -= KeybindManager_onBindingChanged;
        }

        private void OnDestroy()
        {
            content = null;
        }

        /// <summary>
        /// Refreshes the icon only when the changed path equals this action's first control path.
        /// </summary>
        private void KeybindManager_onBindingChanged(string deviceLayoutName, string controlPath)
        {
            if (inputActionReference == null) return;

            string controlBindingPath = InputIconsManager.GetFirstControlPath(inputActionReference);

            if (controlPath != controlBindingPath) return;

            UpdateIcon();
        }

        private void OnControlsChanged(string device)
        {
            TryActivate(true);
        }

        private void OnSelectionModeChanged(SelectionMode mode)
        {
            TryActivate(true);
        }

        /// <summary>
        /// A false state or any failing condition hides the content. A true state shows it only if
        /// UpdateIcon finds an icon and the image is assigned.
        /// </summary>
        public void TryActivate(bool state)
        {
            if (!state || !CanBeEnabled)
            {
                HideContent();
                return;
            }

            if (UpdateIcon())
                ShowContent();
        }

        public void UpdateElement(InputActionReference inputActionReference)
        {
            this.inputActionReference = inputActionReference;
            TryActivate(true);
        }

        public void UpdateElement()
        {
            if (UpdateIcon())
                ShowContent();
        }

        /// <summary>
        /// A null icon hides the content through TryActivate(false); that path never calls back
        /// into UpdateIcon, so there is no loop. The sprite is reassigned only when it differs.
        /// </summary>
        private bool UpdateIcon()
        {
            Sprite icon = InputIconsManager.GetInputActionIcon(inputActionReference, controlIndex);

            if (icon == null)
            {
                TryActivate(false);
                return false;
            }

            if (image != null)
            {
                if (image.sprite != icon)
                {
                    image.sprite = icon;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// ShowContent and HideContent toggle the object only when its state actually changes.
        /// </summary>
        private void HideContent()
        {
            if (content != null && content.activeSelf)
            {
                isContentActive = false;
                content.SetActive(false);
            }
        }

        private void ShowContent()
        {
            if (content != null && !content.activeSelf)
            {
                isContentActive = true;
                content.SetActive(true);
            }
        }

        /// <summary>
        /// Scans every binding's interaction string for "Hold" and stops at the first match.
        /// Without a holdSlider the action is never treated as a hold action.
        /// </summary>
        private void InitializeHold()
        {
            if (isHoldAction || holdSlider == null) return;

            for (int i = 0; i < inputActionReference.action.bindings.Count; i++)
            {
                if (inputActionReference.action.bindings[i].interactions.Contains("Hold"))
                {
                    isHoldAction = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Hides the slider when the interaction that started is not a HoldInteraction; otherwise
        /// it fills the slider over that interaction's duration.
        /// </summary>
        private void Hold_Started(InputAction.CallbackContext context)
        {
            HoldInteraction holdInteraction = context.interaction as HoldInteraction;

            if (holdInteraction == null)
            {
                holdSlider.gameObject.SetActive(false);
                return;
            }

            holdSlider.gameObject.SetActive(true);
            holdCoroutine = StartCoroutine(HoldSliderRoutine(holdInteraction.duration));
        }

        private void Hold_Canceled(InputAction.CallbackContext context)
        {
            CompleteHoldRoutine();
        }

        private void CompleteHoldRoutine()
        {
            if (holdCoroutine == null) return;

            StopCoroutine(holdCoroutine);
            holdCoroutine = null;

            holdSlider.value = 0f;
            holdSlider.gameObject.SetActive(false);
        }

        /// <summary>
        /// Stops 0.01 s short of the duration. With a duration of 0.5, the loop ends once the timer
        /// reaches 0.49, when the slider is at about 0.98; the slider is then reset to 0 and
        /// hidden. With a duration of 0.01 or less, the loop never runs and nothing is divided.
        /// </summary>
        private IEnumerator HoldSliderRoutine(float duration)
        {
            float timer = 0f;

            while (timer < duration - 0.01f)
            {
                timer += Time.deltaTime;
                holdSlider.value = timer / duration;
                yield return null;
            }

            CompleteHoldRoutine();
        }

        private void InitializeSelect()
        {
            if (!showOnSelect) return;

            if (submitBlocker && submitButton != null)
            {
                submitButton.onClick.AddListener(OnSubmit);
            }
        }

        /// <summary>
        /// Clears a pending doNotDeselect, and ignores repeated selects while already selected so
        /// callbacks are not added twice.
        /// </summary>
        public void OnSelect(BaseEventData eventData)
        {
            if (!showOnSelect || !isInitialized) return;

            if (doNotDeselect)
            {
                doNotDeselect = false;
            }

            if (isSelected) return;

            isSelected = true;
            AddCallbacks();
            TryActivate(true);
        }

        /// <summary>
        /// Ignored right after a submit when submitBlocker is in use, so the prompt stays shown.
        /// </summary>
        public void OnDeselect(BaseEventData eventData)
        {
            if (!showOnSelect || doNotDeselect) return;

            isSelected = false;
            RemoveCallbacks();
            TryActivate(false);
        }

        public void OnSubmit()
        {
            if (!showOnSelect) return;

            doNotDeselect = true;
        }

        /// <summary>
        /// Stops at the first failing condition, so conditions after it are not evaluated on that
        /// call.
        /// </summary>
        private bool CheckConditions()
        {
            if (conditions == null || conditions.Length == 0) return true;

            for (int i = 0; i < conditions.Length; i++)
            {
                if (!conditions[i].IsValid()) return false;
            }

            return true;
        }

        private void DisableConditions()
        {
            if (conditions == null || conditions.Length == 0) return;

            for (int i = 0; i < conditions.Length; i++)
            {
                conditions[i].DisableCondition();
            }
        }

        private void EnableConditions()
        {
            if (conditions == null || conditions.Length == 0) return;

            for (int i = 0; i < conditions.Length; i++)
            {
                conditions[i].EnableCondition();
            }
        }

        /// <summary>
        /// Waits one frame, then adds callbacks and attempts to show the prompt.
        /// </summary>
        private IEnumerator OneFrameDelayedValidation()
        {
            yield return null;

            AddCallbacks();
            TryActivate(true);
        }
    }
}
