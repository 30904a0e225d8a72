/*
 * Drives the deck selection button and its points progress bar. SetCount tracks how many deck
 * selections are available and fires events when selections first appear or grow. It then enables
 * the button only if at least one selection is left, the local player has unlocked decks and
 * HasDeckChoice is false. Pressing the button passes several gates before it toggles deck
 * selection on the current game. Fill values go to DeckPointsProgressBar: a fill of 1 or more
 * enables the button and raises the filled event, and dropping below 1 from a full bar raises the
 * emptied event.
 */
using UnityEngine;
using UnityEngine.Events;

using TerraScape.Gameplay;

namespace TerraScape.UI
{
    public class DeckButtonPanel : ButtonPanel
    {
        [SerializeField] DeckPointsProgressBar progressBar;
        public bool IsProgressBarUpdating { get { return progressBar.isProgressBarUpdating; } }

        [SerializeField] public UnityEvent onSelectionBecomesAvailable;
        [SerializeField] public UnityEvent onSelectionsIncrease;

        /// <summary>
        /// This calls the base SetCount rather than the override, so initial values fire neither
        /// selection event and do not recompute whether the button is active.
        /// </summary>
        public override void InitializeValues(int count, int progress, int preview, int current, int target)
        {
            base.SetCount(count);
            SetProgressBarValue(progress);
            SetProgressBarPreviewValue(preview);
            SetCurrentAndTargetPointsText(current, target);
        }

        public void SetDeckButtonActive(bool interactible)
        {
            SetActive(interactible);
        }

        public override void SelectButton()
        {
            // The gates run in order: the deck selection panel must exist and allow opening, this
            // panel must be interactable, and the button must be interactable and active in the
            // hierarchy. If any gate fails, the press is dropped without feedback.
            if (UiManager.TryGetPanel<DeckSelectionPanel>(out var panel) == false || panel.CanOpen() == false)
            {
                return;
            }
            if(IsPanelInteractable() == false)
            {
                return;
            }
            if (button.interactable == false)
            {
                return;
            }
            if (button.gameObject.activeInHierarchy == false)
            {
                return;
            }
            base.SelectButton();
            Game.currentGame.ToggleDeckSelection();
        }
        public override void SetCount(int count)
        {
            // this.count still holds the previous value here. Example: going from 0 to 2 fires
            // onSelectionBecomesAvailable, 2 to 3 fires onSelectionsIncrease, and 3 to 1 fires
            // nothing. A negative count is clamped to 0 and fires no event.
            if (count >= 0)
            {
                // When the count changes from 0 to a positive value, trigger the event
                if (this.count == 0 && count > 0)
                {
                    onSelectionBecomesAvailable?.Invoke();
                }
                else if (this.count > 0 && count > this.count)
                {
                    onSelectionsIncrease?.Invoke();
                }
            }
            else
            {
                count = 0;
            }
            base.SetCount(count);
            SetDeckButtonActive(count > 0 && Game.currentGame.localPlayer.GetUnlockedDecks().Count > 0 && !Game.currentGame.localPlayer.HasDeckChoice());
        }
        public void SetProgressBar(int points)
        {
            // Raw points are converted into a fill fraction by the progress bar before the fill is
            // applied.
            var fillValue = progressBar.GetTargetProgressFromPoints(points);
            SetProgressBarValue(fillValue);
        }

        public void SetProgressBarValue(float value)
        {
            // The old fill is read before SetValue so that a change from full (1 or more) to below
            // 1 can be detected. For example, 1.0 followed by 0.3 raises the emptied event.
            var progressBarOldValue = progressBar.GetFillValue();
            progressBar.SetValue(value);
            if(value >= 1f)
            {
                SetDeckButtonActive(true);

                onProgressbarFilledCompletelyEvent?.Invoke();
            }
            else if(value == 1f || (value < 1f && progressBarOldValue >= 1f))
            {
                onProgressbarEmptiedEvent?.Invoke();
            }

        }
        public override void SetProgressBarPreviewValue(float value)
        {
            progressBar.SetPreviewValue(value);
        }
        public void UpdateProgressBar(float progress, int countingPoints, int targetPoints, System.Action<int> onProgressbarFilledCompletely = null, System.Action<int> onProgressbarEmptied = null, 
                                                     System.Action<int> onProgressBarUpdateFinished = null, System.Action<int,int,int> onScoreChanged = null)
        {
            // The animated update and all its callbacks are handed to the progress bar unchanged.
            progressBar.UpdateProgressBar(progress,countingPoints,targetPoints, onProgressbarFilledCompletely, onProgressbarEmptied, onProgressBarUpdateFinished, onScoreChanged);
        }
    }
}
