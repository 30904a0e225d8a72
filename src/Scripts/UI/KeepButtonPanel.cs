/*
 * Drives the keep's button panel: a level counter, a progress bar, a focus button and a deck tree
 * button, on top of state inherited from ButtonPanel. Progress values pushed into
 * SetProgressBarValue decide whether the keep button is active, and they fire the filled or
 * emptied events. The Select and Trigger methods act as input entry points. Each one checks panel
 * and button interactability before it invokes a click or asks the current Game to open or toggle
 * the deck tree.
 */
using DG.Tweening;
using System;
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class KeepButtonPanel : ButtonPanel
    {
        [SerializeField]
        private KeepProgressBar progressBar;

        [SerializeField]
        private RectTransform counterContainer;

        [SerializeField]
        private RectTransform focusContainer;

        [SerializeField]
        private Button deckTreeButton;

        [SerializeField]
        UnityEvent onButtonBecomeNonInteractible;

        /// <summary>
        /// Exposes the counter text's RectTransform, so other code can position things relative to
        /// the keep level display.
        /// </summary>
        public RectTransform keepLevelTransform => counterText.GetComponent<RectTransform>();

        /// <summary>
        /// Order matters: SetProgressBarValue can switch the button active and raise the filled or
        /// emptied events, so it runs after the count is set.
        /// </summary>
        public override void InitializeValues(int count, int progress, int preview, int current, int target)
        {
            SetCount(count);
            SetProgressBarValue(progress);
            SetProgressBarPreviewValue(preview);
            SetCurrentAndTargetPointsText(current, target);
        }

        #region Select Methods

        public void TriggerDeckChoice()
        {
            if (!UiManager.TryGetPanel(out DeckChoicePanel deckChoicePanel) || deckChoicePanel.CanOpen() == false || IsPanelInteractable() == false || button.interactable == false)
                return;

            Game.currentGame.OpenDeckTreePanel();
        }

        /// <summary>
        /// An already open deck tree is toggled even when the panel or button is not interactable;
        /// opening it requires both to be interactable.
        /// </summary>
        public void TriggerDeckTreeChoiceOrToggleDeckTree()
        {
            if (!UiManager.TryGetPanel(out DeckTreePanel deckTreePanel) || deckTreePanel.CanOpen() == false)
                return;

            if (Game.currentGame.gameMenu.IsDeckTreeActive())
                Game.currentGame.ToggleDeckTreePanel();
            else if (IsPanelInteractable() == false || button.interactable == false)
                return;
            else
                Game.currentGame.OpenDeckTreePanel();
        }

        public void ToggleDeckTree()
        {
            Game.currentGame.ToggleDeckTreePanel();
        }

        /// <summary>
        /// The event is raised on every call with false, even when the button was already inactive.
        /// </summary>
        public void SetKeepButtonActive(bool interactible)
        {
            SetActive(interactible);

            if (interactible == false)
                onButtonBecomeNonInteractible?.Invoke();
        }

        public void SetDeckTreeButtonActive(bool interactible)
        {
            deckTreeButton.interactable = interactible;
        }

        /// <summary>
        /// Treats an active button object as meaning an upgrade is available.
        /// </summary>
        public bool HasUpgrade()
        {
            return button.gameObject.activeSelf;
        }

        /// <summary>
        /// Invokes the click listeners directly, but only when the panel is interactable and the
        /// button is both interactable and active in the hierarchy.
        /// </summary>
        public override void SelectButton()
        {
            if (!IsPanelInteractable())
                return;

            if (!button.interactable)
                return;

            if (!button.gameObject.activeInHierarchy)
                return;

            button.onClick?.Invoke();
        }

        public void SelectDeckTreeButton()
        {
            if (!IsPanelInteractable())
                return;

            if (deckTreeButton.interactable == false)
                return;

            if (!deckTreeButton.gameObject.activeInHierarchy)
                return;

            deckTreeButton.onClick?.Invoke();
        }

        public void SelectFocus()
        {
            Game.currentGame.FocusKeep();
        }

        #endregion

        /// <summary>
        /// In Challenge mode the counter is blanked; otherwise the text is rebuilt only when the
        /// count changes, as count and highest keep level joined by "|", for example count 3 with
        /// highest level 5 gives "3|5".
        /// </summary>
        public override void SetCount(int count)
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                counterText.text = "";
            }
            else
            {
                if (this.count != count)
                {
                    base.SetCount(count);
                    counterText.text = this.count.ToString() + "|" + Game.currentGame.currentMapInfo.GetHighestKeepUpgradeStep().keepLevel.ToString();
                }
            }

            // Runs in every branch, so focus visibility follows whether the local player has a
            // keep.
            focusContainer.gameObject.SetActive(Game.currentGame.localPlayer.HasKeep());
        }

        public void SetFocusButton(bool enabled)
        {
            focusContainer.gameObject.SetActive(enabled);
        }

        public void SetProgressBarValue(float value)
        {
            float prevValue = progressBar.GetFillValue();

            progressBar.SetValue(value);

            // The button is active only while progress is at least 1.
            SetActive(value >= 1);

            if (value >= 1)
            {
                onProgressbarFilledCompletelyEvent?.Invoke();
            }
            else if (value == 1 || (value < 1 && prevValue >= 1))
            {
                onProgressbarEmptiedEvent?.Invoke();
            }
        }

        public void SetProgresBar(int points)
        {
            // Points are converted to a fill fraction by the progress bar itself, then applied
            // with the usual activation and event logic.
            float progress = progressBar.GetTargetProgressFromPoints(points);
            SetProgressBarValue(progress);
        }

        public override void SetProgressBarPreviewValue(float value)
        {
            progressBar.SetPreviewValue(value);
        }

        /// <summary>
        /// Delegates animated updates entirely to the progress bar; the callbacks are optional and
        /// passed through unchanged.
        /// </summary>
        public void UpdateProgressBar(float progress, int countingPoints, int targetPoints, Action<int> onProgressbarFilledCompletely = null, Action<int> onProgressbarEmptied = null, Action<int> onProgressBarUpdateFinished = null, Action<int, int, int> onScoreChanged = null)
        {
            progressBar.UpdateProgressBar(progress, countingPoints, targetPoints, onProgressbarFilledCompletely, onProgressbarEmptied, onProgressBarUpdateFinished, onScoreChanged);
        }
    }
}
