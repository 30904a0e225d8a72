/*
 * Adds extra visual transitions to a Selectable beyond Unity's single built-in one. Awake caches
 * the Selectable on the same object, and callers of DoAdditionalTransition pass a selectable and
 * its current state. Each configured entry then tints, swaps the sprite of, or triggers an
 * animator on its own Graphic, and afterwards the per-state object lists are switched on or off.
 * The onInteractableChanged event is raised on enable, on disable, and whenever the passed state
 * differs from the previous one.
 */
using System;
using System.Collections.Generic;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.UI;
using Selectable = UnityEngine.UI.Selectable;

/// <summary>
/// is attached to a Selectable and allows a few more additional Transitions than the Unity default
/// </summary>
public class UiAdditionalTransitions : MonoBehaviour, IUiTransitions {
	//additionalTransitions need to be manually applied
	[SerializeField] private List<AdditionalButtonTransition> additionalButtonTransitions = new List<AdditionalButtonTransition>();

	#region STATE_CHANGES

	/// <summary>
	/// Each list is active only while its matching state is current; setting the paired invert flag
	/// makes it active in every other state instead.
	/// </summary>
	[SerializeField] private List<GameObject> activateOnStateNormal = new List<GameObject>();
	[SerializeField] private bool invertOnStateNormal;
	[SerializeField] private List<GameObject> activateOnStateHighlighted = new List<GameObject>();
	[SerializeField] private bool invertOnStateHighlighted;
	[SerializeField] private List<GameObject> activateOnStatePressed = new List<GameObject>();
	[SerializeField] private bool invertOnStatePressed;
	[SerializeField] private List<GameObject> activateOnStateSelected = new List<GameObject>();
	[SerializeField] private bool invertOnStateSelected;
	[SerializeField] private List<GameObject> activateOnStateDisabled = new List<GameObject>();
	[SerializeField] private bool invertOnStateDisabled;
	
	#endregion

	/// <summary>
	/// Listeners receive the current Interactable value, except from OnDisable, which always sends
	/// false.
	/// </summary>
	public event Action<bool> onInteractableChanged;

	public bool Interactable =>
		selectable != null && selectable.interactable;
	
	/// <summary>
	/// Holds the state from the last DoAdditionalTransition call, so onInteractableChanged fires
	/// once per change instead of on every call.
	/// </summary>
	private SelectionStateExtension previousSelectionState;
	private Selectable selectable;

	private void Awake() {
		selectable = GetComponent<Selectable>();
	}

	protected void OnEnable() {
		if (onInteractableChanged != null) onInteractableChanged.Invoke(Interactable);
	}

	protected void OnDisable() {
		if (onInteractableChanged != null) onInteractableChanged.Invoke(false);
	}

	/// <summary>
	/// do additional Transitions
	/// </summary>
	/// <param name="selectable">the selectable that needs transitions</param>
	/// <param name="state">the current iteration of that transition</param>
	/// <param name="instant">fade transitions will finish instantly if this is true, used for making sure the object has the correct coloring initially, like when enabling it or settings states this way.</param>
	public void DoAdditionalTransition(Selectable selectable, SelectionStateExtension state, bool instant) {
		// Replaces the cached selectable, so the helpers below read the fade duration and
		// animation trigger names from the one just passed.
		this.selectable = selectable;
		if (state != previousSelectionState) {
			if (onInteractableChanged != null) onInteractableChanged.Invoke(Interactable);
			previousSelectionState = state;
		}
		
		foreach (AdditionalButtonTransition aTransition in additionalButtonTransitions) {
			// While this object is inactive in the hierarchy, every entry is skipped, but the
			// object lists are still updated below.
			if (!gameObject.activeInHierarchy) continue;
	
			Color targetColor;
			Sprite newSprite;
			string triggername;
			
			//default or manually added transitions
			switch (state) {
				case SelectionStateExtension.Normal:
					targetColor = aTransition.colors.normalColor;
					// SpriteState has no normal sprite; a null override lets the Image show its
					// own sprite again.
					newSprite = null;
					triggername = aTransition.animationTriggers.normalTrigger;
					break;
				case SelectionStateExtension.Highlighted:
					targetColor = aTransition.colors.highlightedColor;
					newSprite = aTransition.spriteState.highlightedSprite;
					triggername = aTransition.animationTriggers.highlightedTrigger;
					break;
				case SelectionStateExtension.Pressed:
					targetColor = aTransition.colors.pressedColor;
					newSprite = aTransition.spriteState.pressedSprite;
					triggername = aTransition.animationTriggers.pressedTrigger;
					break;
				case SelectionStateExtension.Selected:
					targetColor = aTransition.colors.selectedColor;
					newSprite = aTransition.spriteState.selectedSprite;
					triggername = aTransition.animationTriggers.selectedTrigger;
					break;
				case SelectionStateExtension.Disabled:
					targetColor = aTransition.colors.disabledColor;
					newSprite = aTransition.spriteState.disabledSprite;
					triggername = aTransition.animationTriggers.disabledTrigger;
					break;
				// An unlisted state gives black, no sprite and an empty trigger, so an animation
				// entry does nothing.
				default:
					targetColor = Color.black;
					newSprite = null;
					triggername = string.Empty;
					break;
			}

			// An entry set to None matches no case and is left unchanged.
			switch (aTransition.transition) {
				case Selectable.Transition.ColorTint:
					// Every channel, alpha included, is scaled by the entry's multiplier; for
					// example, highlighted (0.5, 0.5, 0.5, 1) with multiplier 2 becomes (1, 1, 1,
					// 2).
					StartColorTween(aTransition.graphic, targetColor * aTransition.colors.colorMultiplier, instant);
					break;
				case Selectable.Transition.SpriteSwap:
					DoSpriteSwap(aTransition.graphic, newSprite);
					break;
				case Selectable.Transition.Animation:
					TriggerAnimation(aTransition.graphic, triggername);
					break;
			}
		}

		ActivateGameObjects(state);
	}
	
	#region PRIVATE_METHODS
	

	private void StartColorTween(Graphic graphic, Color targetColor, bool instant) {
		if (graphic == null) return;

		// The fade length comes from the owning selectable rather than from the entry's
		// ColorBlock; the two true arguments ignore time scale and also fade alpha.
		graphic.CrossFadeColor(targetColor, instant ? 0f : selectable.colors.fadeDuration, true, true);
	}

	private void DoSpriteSwap(Graphic graphic, Sprite newSprite) {
		if (graphic == null) return;

		(graphic as Image).overrideSprite = newSprite;
	}

	private void TriggerAnimation(Graphic graphic, string triggername) {
		if (graphic == null) return;

		Animator animator = graphic.GetComponent<Animator>();
		if (animator == null || !animator.isActiveAndEnabled || !animator.hasBoundPlayables || string.IsNullOrEmpty(triggername)) return;

		// Clears the five triggers named by the selectable's own AnimationTriggers so that a stale
		// one cannot fire after the new trigger. The entry's own trigger names are not reset here.
		animator.ResetTrigger(selectable.animationTriggers.normalTrigger);
		animator.ResetTrigger(selectable.animationTriggers.highlightedTrigger);
		animator.ResetTrigger(selectable.animationTriggers.pressedTrigger);
		animator.ResetTrigger(selectable.animationTriggers.selectedTrigger);
		animator.ResetTrigger(selectable.animationTriggers.disabledTrigger);

		animator.SetTrigger(triggername);
	}

	/// <summary>
	/// For example, in state Pressed with invertOnStatePressed set, the Pressed list is
	/// deactivated. The other lists are also deactivated unless their own invert flag is set.
	/// </summary>
	private void ActivateGameObjects(SelectionStateExtension state) {
		foreach (GameObject obj in activateOnStateNormal) {
			bool status = state == SelectionStateExtension.Normal;
			status = invertOnStateNormal ? !status : status;
			obj.SetActive(status);
		}
		foreach (GameObject obj in activateOnStateHighlighted) {
			bool status = state == SelectionStateExtension.Highlighted;
			status = invertOnStateHighlighted ? !status : status;
			obj.SetActive(status);
		}
		foreach (GameObject obj in activateOnStatePressed) {
			bool status = state == SelectionStateExtension.Pressed;
			status = invertOnStatePressed ? !status : status;
			obj.SetActive(status);
		}
		foreach (GameObject obj in activateOnStateSelected) {
			bool status = state == SelectionStateExtension.Selected;
			status = invertOnStateSelected ? !status : status;
			obj.SetActive(status);
		}
		foreach (GameObject obj in activateOnStateDisabled) {
			bool status = state == SelectionStateExtension.Disabled;
			status = invertOnStateDisabled ? !status : status;
			obj.SetActive(status);
		}
	}
	
	#endregion
	
	
	/// <summary>
	/// One extra target, filled in the Inspector, with its own transition type; only the settings
	/// block that matches transition is read.
	/// </summary>
	[Serializable]
	private struct AdditionalButtonTransition {
		//a reference to a Graphic, like the selectables Graphic.
		public Graphic graphic;
		
		public Selectable.Transition transition;
		public ColorBlock colors;
		public SpriteState spriteState;
		public AnimationTriggers animationTriggers;
	}
}
