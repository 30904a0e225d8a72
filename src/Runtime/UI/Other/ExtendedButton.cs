/*
 * Extends Unity's Button so that each selection-state change drives three things. First the base
 * transition runs. If enabled, a serialized list of extra graphics is tinted, has its sprite
 * swapped, or gets an animator trigger, each according to its own transition mode. Then per-state
 * lists of GameObjects are switched on or off. onInteractableChanged is raised when the state
 * differs from the last one seen, when the button is enabled, and with false when it is disabled.
 * Four serialized Selectable arrays are handed out through the ICustomExplicitNavigation getters.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{

    /// <summary>
    /// This class extends the default Button UI-Element and supports activating and deactivating gameobjects on button selection state changed plus custom explicit navigation.
    /// </summary>
    public class ExtendedButton : Button, ICustomExplicitNavigation
    {
        /// <summary>
        /// Gates only the loop over additionalButtonTransitions; the GameObject activation in
        /// ActivateGameObjects runs whether this is true or false.
        /// </summary>
        [Header("EXTENSIONS")]
        [SerializeField]
        private bool doAdditionalStateTransions = true;
        [SerializeField]
        private List<AdditionalButtonTransition> additionalButtonTransitions = new List<AdditionalButtonTransition>();   // add more transitions
        [SerializeField]
        private List<GameObject> activateOnStateNormal = new List<GameObject>();    // add gameobjects that should become active on selection state normal
        [SerializeField]
        private List<GameObject> activateOnStateHighlighted = new List<GameObject>();   // add gameobjects that should become active on selection state highlighted
        [SerializeField]
        private List<GameObject> activateOnStatePressed = new List<GameObject>();   // add gameobjects that should become active on selection state pressed
        [SerializeField]
        private List<GameObject> activateOnStateSelected = new List<GameObject>();    // add gameobjects that should become active on selection state selected
        [SerializeField]
        private List<GameObject> activateOnStateDisabled = new List<GameObject>();    // add gameobjects that should become active on selection state disabled
        [SerializeField]
        private bool invertOnStateNormal = false;               // inverts the action for state normal
        [SerializeField]
        private bool invertOnStateHighlighted = false;          // inverts the action for state highlighted
        [SerializeField]
        private bool invertOnStatePressed = false;              // inverts the action for state pressed
        [SerializeField]
        private bool invertOnStateSelected = false;             // inverts the action for state selected
        [SerializeField]
        private bool invertOnStateDisabled = false;             // inverts the action for state disabled

        /// <summary>
        /// Starts as Normal, so a first transition into Normal raises no event, while a first
        /// transition into Highlighted does.
        /// </summary>
        private SelectionState previousSelectionState = SelectionState.Normal;      // for interactible changed to avoid doing the action for each frame

        // Event for "Interactible Changed"
        public event Action<bool> onInteractableChanged;
        /// <summary>
        /// The four arrays below are not read by this class itself; they are only returned by the
        /// interface getters further down.
        /// </summary>
        [Header("Custom Explicit Navigation")]
        [Space(5)]
        [SerializeField]
        [Tooltip("Shows custom navigation gizmos")]
        private bool showVisuals = false;
        [SerializeField]
        private UnityEngine.UI.Selectable[] selectablesOnUp;
        [SerializeField]
        private UnityEngine.UI.Selectable[] selectablesOnDown;
        [SerializeField]
        private UnityEngine.UI.Selectable[] selectablesOnLeft;
        [SerializeField]
        private UnityEngine.UI.Selectable[] selectablesOnRight;

        private void OnDrawGizmosSelected()
        {
        }

        /// <summary>
        /// Called when state transition is executed
        /// </summary>
        /// <param name="state"></param>
        /// <param name="instant"></param>
        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            // Runs first so the button's own target graphic is updated before the extra graphics
            // and activation lists.
            base.DoStateTransition(state, instant);

            // Update previous selection state
            if (state != previousSelectionState)
            {
                // Any state change raises the event, not just a change of interactable, and it
                // carries the current interactable flag rather than the state. For example, Normal
                // to Highlighted invokes it with true.
                onInteractableChanged?.Invoke(interactable);
                previousSelectionState = state;
            }

            #region Additional Button Transition
            if (doAdditionalStateTransions)
            {
                foreach (var additional in additionalButtonTransitions)
                {
                    // Checked per entry. While the button is inactive in the hierarchy, no extra
                    // transitions play, but the GameObject activation below still happens.
                    if (gameObject.activeInHierarchy)
                    {
                        // All three targets (color, sprite, trigger) are computed for every entry,
                        // but only the one matching that entry's transition mode is used.
                        Color targetColor = state switch
                        {
                            SelectionState.Normal => additional.colors.normalColor,
                            SelectionState.Highlighted => additional.colors.highlightedColor,
                            SelectionState.Pressed => additional.colors.pressedColor,
                            SelectionState.Selected => additional.colors.selectedColor,
                            SelectionState.Disabled => additional.colors.disabledColor,
                            _ => Color.black,// not expected
                        };

                        // Normal maps to null, so the swap clears overrideSprite and the Image
                        // falls back to its own assigned sprite.
                        Sprite targetSprite = state switch
                        {
                            SelectionState.Normal => null,// this is ignored
                            SelectionState.Highlighted => additional.spriteState.highlightedSprite,
                            SelectionState.Pressed => additional.spriteState.pressedSprite,
                            SelectionState.Selected => additional.spriteState.selectedSprite,
                            SelectionState.Disabled => additional.spriteState.disabledSprite,
                            _ => null,// not expected
                        };

                        // The empty-string fallback makes TriggerAnimation skip the entry, since
                        // it ignores null or empty trigger names.
                        string triggerName = state switch
                        {
                            SelectionState.Normal => additional.animationTriggers.normalTrigger,
                            SelectionState.Highlighted => additional.animationTriggers.highlightedTrigger,
                            SelectionState.Pressed => additional.animationTriggers.pressedTrigger,
                            SelectionState.Selected => additional.animationTriggers.selectedTrigger,
                            SelectionState.Disabled => additional.animationTriggers.disabledTrigger,
                            _ => string.Empty,// not expected
                        };

                        // Transition.None matches no case, so such an entry does nothing.
                        switch (additional.transition)
                        {
                            case UnityEngine.UI.Selectable.Transition.ColorTint:
                                // Every channel is scaled, alpha included. For example,
                                // normalColor (0.5, 0.5, 0.5, 1) with colorMultiplier 2 gives (1,
                                // 1, 1, 2) before the fade.
                                StartColorTween(additional.graphic, targetColor * additional.colors.colorMultiplier, instant);
                                break;
                            case UnityEngine.UI.Selectable.Transition.SpriteSwap:
                                DoSpriteSwap(additional.graphic, targetSprite);
                                break;
                            case UnityEngine.UI.Selectable.Transition.Animation: // None not expected and the rest anyway
                                TriggerAnimation(additional.graphic, triggerName);
                                break;
                        }
                    }
                }
            }
            #endregion // Additional Button Transition

            // Always do activation transitions (even when OnEnabled is disabled)
            ActivateGameObjects(state);
        }

        /// <summary>
        /// A null graphic is allowed and simply skips the tint, so list entries without a graphic
        /// are harmless here.
        /// </summary>
        private void StartColorTween(Graphic graphic, Color targetColor, bool instant)
        {
            if (graphic == null)
                return;

            // Instant transitions use a zero duration. The two true arguments make the fade ignore
            // time scale and include alpha.
            graphic.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
        }

        /// <summary>
        /// Returns early on a null graphic, like StartColorTween.
        /// </summary>
        private void DoSpriteSwap(Graphic graphic, Sprite newSprite)
        {
            if (graphic == null)
                return;

            (graphic as Image).overrideSprite = newSprite;
        }

        private void TriggerAnimation(Graphic graphic, string triggername)
        {
            var animator = graphic.GetComponent<Animator>();
            // The trigger is set only when an Animator exists, is active and enabled, has bound
            // playables, and a non-empty trigger name was chosen.
            if (animator != null && animator.isActiveAndEnabled && animator.hasBoundPlayables && !string.IsNullOrEmpty(triggername))
            {
                // The five trigger names from this button's own animationTriggers are reset before
                // the new one is set, so a trigger queued by an earlier state cannot fire after
                // it.
                animator.ResetTrigger(animationTriggers.normalTrigger);
                animator.ResetTrigger(animationTriggers.highlightedTrigger);
                animator.ResetTrigger(animationTriggers.pressedTrigger);
                animator.ResetTrigger(animationTriggers.selectedTrigger);
                animator.ResetTrigger(animationTriggers.disabledTrigger);
                animator.SetTrigger(triggername);
            }
        }

        /// <summary>
        /// Activates child game objects on selected state
        /// </summary>
        /// <param name="state">The selection state</param>
        private void ActivateGameObjects(SelectionState state)
        {

            // Each list is visible exactly when the state equals its own state, and the matching
            // invert flag flips that. For example, in state Pressed with invertOnStateNormal true,
            // the Normal list is shown, because false is inverted to true.
            foreach (var item in activateOnStateNormal)
            {
                bool showItem = state == SelectionState.Normal;
                showItem = invertOnStateNormal ? !showItem : showItem;
                item.SetActive(showItem);
            }

            // Same rule for Highlighted. Lists are processed in a fixed order, so an object placed
            // in several lists ends with the value from the last list containing it.
            foreach (var item in activateOnStateHighlighted)
            {
                bool showItem = state == SelectionState.Highlighted;
                showItem = invertOnStateHighlighted ? !showItem : showItem;
                item.SetActive(showItem);
            }

            // Same rule for Pressed.
            foreach (var item in activateOnStatePressed)
            {
                bool showItem = state == SelectionState.Pressed;
                showItem = invertOnStatePressed ? !showItem : showItem;
                item.SetActive(showItem);
            }

            // Same rule for Selected.
            foreach (var item in activateOnStateSelected)
            {
                bool showItem = state == SelectionState.Selected;
                showItem = invertOnStateSelected ? !showItem : showItem;
                item.SetActive(showItem);
            }

            // Same rule for Disabled, which runs last and so wins for objects that are also in
            // earlier lists.
            foreach (var item in activateOnStateDisabled)
            {
                bool showItem = state == SelectionState.Disabled;
                showItem = invertOnStateDisabled ? !showItem : showItem;
                item.SetActive(showItem);
            }
        }

        /// <summary>
        /// Called when this compoment is enabled.
        /// </summary>
        protected override void OnEnable()
        {
            // Reports the current interactable flag once the base enable logic has run, so
            // listeners can sync on activation.
            base.OnEnable();

            onInteractableChanged?.Invoke(interactable);
        }

        /// <summary>
        /// Called when this compoment is disabled.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            // Reports false regardless of interactable, because a disabled component cannot be
            // used.
            onInteractableChanged?.Invoke(false); // Set to false since disabled
        }

        #region Interface Implements
        /// <summary>
        /// Returns the serialized array itself, so a caller that writes into it changes this
        /// button's navigation targets.
        /// </summary>
        public UnityEngine.UI.Selectable[] GetSelectablesOnRight()
        {
            return selectablesOnRight;
        }

        public UnityEngine.UI.Selectable[] GetSelectablesOnLeft()
        {
            return selectablesOnLeft;
        }

        public UnityEngine.UI.Selectable[] GetSelectablesOnUp()
        {
            return selectablesOnUp;
        }

        public UnityEngine.UI.Selectable[] GetSelectablesOnDown()
        {
            return selectablesOnDown;
        }
        #endregion // Interface Implements

        #region Nested
        /// <summary>
        /// Serializable so list entries can be edited in the inspector. Each entry carries its own
        /// graphic, mode, colors, sprites and triggers, independent of the button's main
        /// transition.
        /// </summary>
        [Serializable]
        private struct AdditionalButtonTransition
        {
            public Graphic graphic;
            /// <summary>
            /// Picks which of the three following blocks is applied for this entry.
            /// </summary>
            public Transition transition;
            public ColorBlock colors;
            public SpriteState spriteState;
            public AnimationTriggers animationTriggers;
        }
        #endregion // Nested
    }

}
