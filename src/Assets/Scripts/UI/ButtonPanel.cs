#region

using System;
using TerraScape.Utilities;
using TerraScape.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

#endregion

namespace TerraScape.UI {
	
	/// <summary>
	/// ButtonPanel is a special Object on the Button Area BottomPanel that behaves differently in the ways of functionality and visuals from regular panels.
	/// </summary>
	public class ButtonPanel : Panel {
		[SerializeField] protected Button button;
		[SerializeField] [FormerlySerializedAs("leftSelectionsText")] protected TextMeshProUGUI counterText;
		[SerializeField] private TextMeshProUGUI currentPoints;
		[SerializeField] private TextMeshProUGUI targetPoints;
		protected int count { get; private set; }

		[SerializeField]
		[Tooltip("If you can still click the button and trigger a sound, even if the functionality might be blocked by animations playing")]
		private bool buttonAnimationNonInteractable;

		[SerializeField] public UnityEvent onProgressbarFilledCompletelyEvent;
		[SerializeField] public UnityEvent onProgressbarEmptiedEvent;
		public Action<int> onProgressbarFilledCompletely;
		public Action<int> onProgressBarUpdateFinished;
		public Action onClicked;

		private void Awake() {
			counterText.text = count.ToString();
			if (buttonAnimationNonInteractable) {
				// Re-enables the button once the tween completes, undoing the disable in
				// SelectButton.
				onDoTweenComplete += () => button.interactable = true;
			}
		}

		/// <summary>
		/// Stores the count; derived panels use the remaining values.
		/// </summary>
		/// <param name="count">amount of buildings we have</param>
		/// <param name="progress">progress</param>
		/// <param name="preview">preview progress</param>
		/// <param name="current">point value</param>
		/// <param name="target">point value target</param>
		public virtual void InitializeValues(int count, int progress, int preview, int current, int target) {
			this.count = count;
		}

		/// <summary>
		/// Clears only the two progress-bar Actions; onClicked and both UnityEvents keep their
		/// listeners.
		/// </summary>
		public void RemoveCallbacks() {
			onProgressbarFilledCompletely = null;
			onProgressBarUpdateFinished = null;
		}

		protected virtual void SetActive(bool interactible) {
			button.gameObject.SetActive(interactible);
		}

		/// <summary>
		/// sets the counter text if the count changed
		/// </summary>
		/// <param name="count">amount of buildings</param>
		public virtual void SetCount(int count) {
			// The text is rewritten only on a change, so after InitializeValues stores a count,
			// SetCount with that same value leaves the text untouched.
			if (this.count != count) {
				this.count = count;
				counterText.text = this.count.ToString();
			}
		}

		public void SetCurrentAndTargetPointsText(int currentPoints, int targetPoints) {
			this.currentPoints.text = currentPoints.ToString();
			this.targetPoints.text = targetPoints.ToString();
		}

		/// <summary>
		/// Does nothing here; only derived panels give it behaviour.
		/// </summary>
		public virtual void SetProgressBarPreviewValue(float value) {
			
		}

		public virtual void SelectButton() {
			// A click on a non-interactable panel is dropped without invoking onClicked.
			if(!IsPanelInteractable())
				return;
			
			onClicked?.Invoke();
			if (buttonAnimationNonInteractable) {
				// Stays disabled until the tween-complete handler added in Awake runs.
				button.interactable = false;
			}

			SetPanelInteractable(false, true);
		}
	}
}
