/*
 * Decides whether an input prompt may be shown, based on one condition kind picked in the
 * Inspector, and pushes changes back to the InputOverlayElement that owns it. The element calls
 * Initialize, which stores the owner and subscribes to the event source for that kind: button or
 * transition interactability, or active-panel changes. DisableCondition removes those
 * subscriptions. The element polls IsValid whenever it tries to show itself. The event handlers
 * call the owner's TryActivate, either with a freshly evaluated result or with the reported state.
 */
using System.Collections;
using MyBox;
using TerraScape.Configs;
using TerraScape.UI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Interactions;


using Helper = TerraScape.Utilities.Helper;

namespace TerraScape.UI
{
    [System.Serializable]
    public class InputOverlayCondition : ISerializationCallbackReceiver
    {
        /// <summary>
        /// Kinds that name several panels are true when the last active panel is of any one of the
        /// listed types.
        /// </summary>
        public enum InputOverlayConditionType
        {
            // Dont change item order to keep serialized information!
            NONE,
            ExtendedButtonActive,
            AdditionalTransitionsActive,
            SelectionModeGamepad,
            SelectionModeKeyboard,
            BuildingsPanelIsLast,
            HasPriorElement,
            HasNextElement,
            IsNotKeep,
            GlossaryOpen,
            GlossaryClosed,
            LogOpen,
            LogClosed,
            BuildingsOrGlossaryPanelIsLast,
            BuildingsOrGlossaryOrAnyRadialPanelIsLast,
            BuildingsOrGlossaryOrAnyRadialPanelOrBuildingPreviewIsLast,
            BuildingsOrGlossaryOrAnyRadialPanelOrBuildingPreviewOrDeckSelectionIsLast,
        }

        /// <summary>
        /// Rewritten from condition in OnBeforeSerialize, so the stored text always follows the
        /// chosen kind and is never edited by hand.
        /// </summary>
        [SerializeField, HideInInspector] private string name = string.Empty;
        [SerializeField] private InputOverlayConditionType condition;
        /// <summary>
        /// MyBox's ConditionalField shows each reference only for the kinds listed. IsValid and
        /// EnableCondition dereference extendedButton and additionalTransitions without a null
        /// check, so they must be assigned when their kind is chosen.
        /// </summary>
        [SerializeField, ConditionalField(nameof(condition), inverse: false, InputOverlayConditionType.ExtendedButtonActive)] private ExtendedButton extendedButton;
        [SerializeField, ConditionalField(nameof(condition), inverse: false, InputOverlayConditionType.AdditionalTransitionsActive)] private UiAdditionalTransitions additionalTransitions;
        /// <summary>
        /// Shared by HasNextElement and HasPriorElement; leaving it null makes both kinds pass.
        /// </summary>
        [SerializeField, ConditionalField(nameof(condition), inverse: false, InputOverlayConditionType.HasNextElement, InputOverlayConditionType.HasPriorElement)] private Transform elementRoot;
        /// <summary>
        /// Only HasPriorElement reads this, and the sibling index must be strictly greater than it.
        /// With startIndex 1, index 1 fails and index 2 passes.
        /// </summary>
        [SerializeField, Tooltip("In case there are elements that should be ignored!."), ConditionalField(nameof(condition), inverse: false, InputOverlayConditionType.HasPriorElement)] private int startIndex;
        [SerializeField, ConditionalField(nameof(condition), inverse: false, InputOverlayConditionType.IsNotKeep)] private BuildingCardButton buildingCardButton;
        [SerializeField, ConditionalField(nameof(condition), inverse: false, InputOverlayConditionType.GlossaryOpen)] private GameObject glossaryContent;

        /// <summary>
        /// Owner set by Initialize; the event handlers do nothing while it is null.
        /// </summary>
        private InputOverlayElement element;

        /// <summary>
        /// The owner is stored before subscribing, so an event fired right after subscription can
        /// already reach it.
        /// </summary>
        public void Initialize(InputOverlayElement inputOverlayElement)
        {
            element = inputOverlayElement;

            EnableCondition();
        }

        /// <summary>
        /// Evaluated fresh on every call with no caching; NONE and any kind not listed fall to the
        /// default and pass.
        /// </summary>
        public bool IsValid()
        {
            switch (condition)
            {
                case InputOverlayConditionType.ExtendedButtonActive:
                    return extendedButton.interactable && extendedButton.gameObject.activeSelf;

                case InputOverlayConditionType.AdditionalTransitionsActive:
                    return additionalTransitions.Interactable && additionalTransitions.gameObject.activeSelf;

                case InputOverlayConditionType.SelectionModeGamepad:
                    return SelectionManager.Mode == SelectionMode.Gamepad;

                case InputOverlayConditionType.SelectionModeKeyboard:
                    // Passes only when the selection mode is None.
                    return SelectionManager.Mode == SelectionMode.None;

                case InputOverlayConditionType.BuildingsPanelIsLast:
                    return UiManager.IsLastActivePanelOfType<BuildingsPanel>();

                case InputOverlayConditionType.BuildingsOrGlossaryPanelIsLast:
                    return UiManager.IsLastActivePanelOfType<BuildingsPanel>() ||
                           UiManager.IsLastActivePanelOfType<GlossaryPanel>();

                case InputOverlayConditionType.BuildingsOrGlossaryOrAnyRadialPanelIsLast:
                    return UiManager.IsLastActivePanelOfType<BuildingsPanel>() || UiManager.IsLastActivePanelOfType<GlossaryPanel>() || UiManager.IsLastActivePanelOfType<RadialPanel>();

                case InputOverlayConditionType.BuildingsOrGlossaryOrAnyRadialPanelOrBuildingPreviewIsLast:
                    return
                           UiManager.IsLastActivePanelOfType<BuildingsPanel>() ||
                           UiManager.IsLastActivePanelOfType<GlossaryPanel>() ||
                           UiManager.IsLastActivePanelOfType<RadialPanel>() ||
                           UiManager.IsLastActivePanelOfType<BuildingPreviewPanel>();

                case InputOverlayConditionType.BuildingsOrGlossaryOrAnyRadialPanelOrBuildingPreviewOrDeckSelectionIsLast:
                    return
                           UiManager.IsLastActivePanelOfType<BuildingsPanel>() ||
                           UiManager.IsLastActivePanelOfType<GlossaryPanel>() ||
                           UiManager.IsLastActivePanelOfType<RadialPanel>() ||
                           UiManager.IsLastActivePanelOfType<BuildingPreviewPanel>() ||
                           UiManager.IsLastActivePanelOfType<DeckSelectionPanel>();

                // A null button passes. If no building is assigned yet, this fails and waits for
                // OnBuildingChanged; otherwise only a Keep fails.
                case InputOverlayConditionType.IsNotKeep:
                    if (buildingCardButton == null)
                    {
                        return true;
                    }

                    if (buildingCardButton.Building == null)
                    {
                        buildingCardButton.OnBuildingChanged += BuildingCardButton_OnBuildingChanged;
                        return false;
                    }

                    return buildingCardButton != null && buildingCardButton.Building != null && buildingCardButton.Building.BuildingType != BuildingType.Keep;

                // Example: with startIndex 0, the first child (index 0) fails and the second
                // (index 1) passes.
                case InputOverlayConditionType.HasPriorElement:
                    if (elementRoot == null)
                    {
                        return true;
                    }

                    if (elementRoot.GetSiblingIndex() > startIndex)
                    {

                        return true;
                    }

                    return false;

                // Passes unless elementRoot is its parent's last child. With 4 siblings, index 3
                // fails and index 2 passes.
                case InputOverlayConditionType.HasNextElement:
                    if (elementRoot == null)
                    {
                        return true;
                    }

                    if (elementRoot.GetSiblingIndex() < elementRoot.parent.childCount - 1)
                    {

                        return true;
                    }

                    return false;

                // An assigned glossaryContent decides on its own; otherwise the glossary panel
                // must exist, be active and not be animating out. A missing panel fails.
                case InputOverlayConditionType.GlossaryOpen:
                    if (glossaryContent != null)
                    {
                        return glossaryContent.activeSelf;
                    }

                    if (UiManager.TryGetPanel<GlossaryPanel>(out var panel) && panel.isActive && !panel.isAnimatingDeactivation)
                    {
                        return true;
                    }

                    return false;

                // A missing glossary panel fails here as well, so GlossaryOpen and GlossaryClosed
                // can both be false at once.
                case InputOverlayConditionType.GlossaryClosed:
                    if (UiManager.TryGetPanel<GlossaryPanel>(out var panel2))
                    {
                        if (!panel2.isActive || panel2.isAnimatingDeactivation)
                        {
                            return true;
                        }
                    }

                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Unsubscribes first so that it reacts to one building change only. Only a Keep hides the
        /// owner, and only while the owner's object is active; any other building leaves it as it
        /// is.
        /// </summary>
        private void BuildingCardButton_OnBuildingChanged(Building building)
        {
            buildingCardButton.OnBuildingChanged -= BuildingCardButton_OnBuildingChanged;

            if (building.BuildingType != BuildingType.Keep) return;

            if (element == null || !element.gameObject.activeSelf) return;

            element.TryActivate(false);
        }

        /// <summary>
        /// Only the interactability kinds and the panel kinds subscribe. Every other kind is
        /// checked only when the owner polls IsValid. All panel kinds share IsLastActivePanel,
        /// which re-runs IsValid in full.
        /// </summary>
        public void EnableCondition()
        {
            switch (condition)
            {
                case InputOverlayConditionType.ExtendedButtonActive:
                    extendedButton.onInteractableChanged += OnActiveChange;
                    break;

                case InputOverlayConditionType.BuildingsPanelIsLast:
                case InputOverlayConditionType.BuildingsOrGlossaryPanelIsLast:
                case InputOverlayConditionType.GlossaryOpen:
                case InputOverlayConditionType.GlossaryClosed:
                case InputOverlayConditionType.BuildingsOrGlossaryOrAnyRadialPanelIsLast:
                case InputOverlayConditionType.BuildingsOrGlossaryOrAnyRadialPanelOrBuildingPreviewIsLast:
                case InputOverlayConditionType.BuildingsOrGlossaryOrAnyRadialPanelOrBuildingPreviewOrDeckSelectionIsLast:
                    UiManager.AddListenerOnActivePanelChanged(IsLastActivePanel);
                    break;

                case InputOverlayConditionType.AdditionalTransitionsActive:
                    additionalTransitions.onInteractableChanged += OnActiveChange;
                    break;
            }
        }

        /// <summary>
        /// Mirrors EnableCondition. Removal works because the same method groups are used, and C#
        /// delegates built from the same method and target compare equal.
        /// </summary>
        public void DisableCondition()
        {
            switch (condition)
            {
                case InputOverlayConditionType.ExtendedButtonActive:
                    extendedButton.onInteractableChanged -= OnActiveChange;
                    break;

                case InputOverlayConditionType.BuildingsPanelIsLast:
                case InputOverlayConditionType.BuildingsOrGlossaryPanelIsLast:
                case InputOverlayConditionType.GlossaryOpen:
                case InputOverlayConditionType.GlossaryClosed:
                case InputOverlayConditionType.BuildingsOrGlossaryOrAnyRadialPanelIsLast:
                case InputOverlayConditionType.BuildingsOrGlossaryOrAnyRadialPanelOrBuildingPreviewIsLast:
                case InputOverlayConditionType.BuildingsOrGlossaryOrAnyRadialPanelOrBuildingPreviewOrDeckSelectionIsLast:
                case InputOverlayConditionType.IsNotKeep:
                    UiManager.RemoveListenerOnActivePanelChanged(IsLastActivePanel);
                    break;

                case InputOverlayConditionType.AdditionalTransitionsActive:
                    additionalTransitions.onInteractableChanged -= OnActiveChange;
                    break;
            }
        }

        public void OnAfterDeserialize()
        {

        }

        /// <summary>
        /// Unity calls this before saving, which keeps name equal to the enum member's text.
        /// </summary>
        public void OnBeforeSerialize()
        {
            name = condition.ToString();
        }

        /// <summary>
        /// Re-evaluates and pushes the result. TryActivate(true) still checks every condition of
        /// the owner through CanBeEnabled, so another failing condition keeps the prompt hidden.
        /// </summary>
        private void IsLastActivePanel()
        {
            if (element == null) return;

            if (IsValid())
            {
                element.TryActivate(true);
                return;
            }

            element.TryActivate(false);
        }

        /// <summary>
        /// Forwards the reported interactable flag as is. A true value is still checked against all
        /// of the owner's conditions, and an owner whose object is inactive is left alone.
        /// </summary>
        private void OnActiveChange(bool state)
        {
            if (element == null || !element.gameObject.activeSelf) return;

            element.TryActivate(state);
        }

        /// <summary>
        /// Waits one frame, then applies IsValid to the owner. It is an iterator, so it has to be
        /// run with a MonoBehaviour's StartCoroutine.
        /// </summary>
        private IEnumerator DelayedValidationRoutine()
        {
            yield return null;

            element.TryActivate(IsValid());
        }
    }
}
