/*
 * Shows one deck's progress toward its next unlock threshold as a fill bar, a tooltip and an
 * optional "next level" label, and hides its content while the fill is below a configured limit.
 * Initialize must run first, since it resolves the deck config and the Movable that later calls
 * depend on. New values arrive through SetProgress or CheckAndUpdateDeckProgress. The animated
 * path passes this object's callbacks to DeckProgressBar, which reports each counting step back
 * through OnScoreChanged and signals the end through OnUpdateFinished. Four point fields hold the
 * current points, the active target, a pending target and the previous threshold that is the bar's
 * zero.
 */
using DG.Tweening;
using System;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class DeckProgress : MonoBehaviour
    {
        [SerializeField]
        private RectTransform content = null;
        [SerializeField]
        private Image deckImage = null;
        [SerializeField]
        private Image deckDisabledImage = null;
        [SerializeField]
        private Image tintImage = null;
        [SerializeField]
        private DeckProgressBar progressBar = null;
        [SerializeField]
        private TooltipTrigger tooltipTrigger = null;
        /// <summary>
        /// When true, OnScoreChanged moves to the pending target as soon as current points equal
        /// the active target, so the bar keeps counting past a threshold.
        /// </summary>
        [SerializeField]
        private bool overflowProgress = false;
        [SerializeField]
        private bool showProgressValuesInTooltip = true;
        [SerializeField]
        private bool showRelativePoints = true;
        [SerializeField]
        private string adiitionalTooltipLocaId = "ui_deckprogression_text";
        [SerializeField]
        private TMPLocalization nextLevelLocaField = null;
        [SerializeField]
        private string[] nextLevelLocas = null;
        [SerializeField]
        public UnityEvent onCurrentPointsChange;
        [SerializeField]
        public UnityEvent onScoreIncreaseStep = null;
        [SerializeField]
        public UnityEvent onProgressbarFilledCompletelyEvent = null;
        [SerializeField]
        private UnityEvent onDissolveAnimation = null;
        [SerializeField]
        private UnityEvent onBecomeVisible = null;
        [SerializeField]
        private UnityEvent onBecomeInvisible = null;

        /// <summary>
        /// One-shot callback: MoveToSiblingIndex clears it after invoking it once the requested
        /// index is reached.
        /// </summary>
        public Action onPositionIsCorrect;

        public Action<int> onProgressbarFilledCompletely;
        public Action<int> onProgressbarEmptied;

        private Action<int> onProgressBarUpdateFinished;
        private Action<float> onProgressChanged;
        private Action<DeckProgress> onManualValueUpdateCallback;
        private Deck deck = null;
        private Movable movable = null;

        private int currentDeckPoints = 0;
        /// <summary>
        /// Target the bar currently fills toward; it changes only when counting has reached it.
        /// </summary>
        private int targetDeckPoints = 0;
        /// <summary>
        /// Target from the latest update, held back until the active target has been counted
        /// through.
        /// </summary>
        private int newTargetDeckPoints = 0;
        /// <summary>
        /// Points of the previous threshold, used as the bar's zero point.
        /// </summary>
        private int prevTargetDeckPoints = 0;

        /// <summary>
        /// Points last reported by the bar's counting animation; compared with the active target to
        /// decide whether a new target may be adopted.
        /// </summary>
        private int countingPoints = 0;
        private float showProgressLimit = 0f;
        /// <summary>
        /// Starts true, so the first UpdateVisibility only fires an event if the fill is below the
        /// limit.
        /// </summary>
        private bool isVisible = true;

        private string deckLoca = "";

        private bool isAtCorrectPosition = true;

        public float progress
        {
            get
            {
                return progressBar.GetFillValue();
            }
        }

        public bool isAtFirstPosition
        {
            get
            {
                return movable.currentIndex == 0;
            }
        }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
        }

        public DeckType deckType { get; private set; }

        /// <summary>
        /// Points start at zero, so the first SetDeckProgress call always adopts the passed
        /// targets. The bar is zeroed and then set without animation.
        /// </summary>
        public void Initialize(DeckType deckType, int currentDeckPoints, int targetDeckPoints, int prevTargetDeckPoints, RectTransform deckProgresDummyContainer, float showProgressLimit, Action<DeckProgress> onManualValueUpdateCallback = null)
        {
            deck = Configurations._configs.decks.GetDeckByType(deckType);

            deckLoca = deck.DeckLoca;
            deckImage.sprite = deck.Image;

            if (deckDisabledImage != null)
            {
                deckDisabledImage.sprite = deck.ImageDisabled;
            }

            if (tintImage != null)
            {
                tintImage.color = deck.TintColor;
            }

            this.deckType = deckType;
            name = deck.DeckName;

            this.showProgressLimit = showProgressLimit;
            this.onManualValueUpdateCallback = onManualValueUpdateCallback;

            // The Movable must sit on the same GameObject; later position calls use it without a
            // null check.
            movable = GetComponent<Movable>();
            movable.Intialize(deckProgresDummyContainer);

            progressBar.SetFillValue(0f);

            this.currentDeckPoints = currentDeckPoints;
            SetDeckProgress(currentDeckPoints, targetDeckPoints, prevTargetDeckPoints, false);

            UpdateVisibility();
        }

        public void SetProgress(DeckLevel deckLevel, bool withAnimation = true, Action<float> onProgressChanged = null)
        {
            // Levels of other deck types are ignored, so every instance can receive the same
            // update.
            if (deckLevel.deckType == deckType)
            {
                int currentDeckPoints = deckLevel.level;
                // The level is used as the point count; both thresholds come from the deck config,
                // scaled by the loaded speed multiplier.
                int targetDeckPoints = deck.GetNextDeckUnlockLevel(currentDeckPoints, GameData.loadedData.gameSpeedPointsMultiplier);
                int prevTargetDeckPoints = deck.GetPreviousDeckUnlockLevel(currentDeckPoints, GameData.loadedData.gameSpeedPointsMultiplier);

                // Replaces any earlier callback instead of adding to it; a null argument leaves
                // none.
                this.onProgressChanged = null;
                this.onProgressChanged += onProgressChanged;
                SetDeckProgress(currentDeckPoints, targetDeckPoints, prevTargetDeckPoints, withAnimation);
            }
        }

        /// <summary>
        /// While counting is still below the active target, the active and previous targets are
        /// kept and the new target only waits as pending. Example: active 100, previous 50,
        /// counting 80, new call with target 200 and previous 100 keeps 100/50 and parks 200; with
        /// counting at 100 it switches to 200/100.
        /// </summary>
        private void SetDeckProgress(int currentDeckPoints, int targetDeckPoints, int prevTargetDeckPoints, bool withAnimation = true, bool isNew = true)
        {
            this.currentDeckPoints = currentDeckPoints;
            this.newTargetDeckPoints = targetDeckPoints;
            this.prevTargetDeckPoints = countingPoints < this.targetDeckPoints ? this.prevTargetDeckPoints : prevTargetDeckPoints;
            this.targetDeckPoints = countingPoints < this.targetDeckPoints ? this.targetDeckPoints : newTargetDeckPoints;

            if (countingPoints <= this.targetDeckPoints)
            {
                progressBar.SetPoints(this.currentDeckPoints, this.targetDeckPoints, this.prevTargetDeckPoints);
                UpdateDeckProgress(withAnimation);

                if (isNew)
                {
                    onCurrentPointsChange?.Invoke();
                }
            }

            // The label is refreshed only while current points have not passed the active target.
            if (this.currentDeckPoints <= this.targetDeckPoints)
            {
                SetNextLevelLoca();
            }
        
        }

        /// <summary>
        /// Promotes the pending target once current points reach the active one. Example: current
        /// 250, active 100, pending 200 gives previous 100 and target 200; 250 is still past 200,
        /// so the bar is emptied instead.
        /// </summary>
        public void CheckAndUpdateDeckProgress()
        {
            if (currentDeckPoints >= targetDeckPoints)
            {
                prevTargetDeckPoints = targetDeckPoints;
                targetDeckPoints = newTargetDeckPoints;
            }

            if (currentDeckPoints <= targetDeckPoints)
            {
                progressBar.SetPoints(currentDeckPoints, targetDeckPoints, prevTargetDeckPoints);
                UpdateDeckProgress(false);
                SetNextLevelLoca();
            }
            else
            {
                SetProgressValue(0f);
                UpdateVisibility();
            }
        }

        private void UpdateDeckProgress(bool withAnimation = true)
        {
            if (withAnimation)
            {
                // Animated fill is measured from where counting currently stands: counting 80,
                // previous 50, target 100 gives 0.6; the bar then counts toward currentDeckPoints
                // and calls back.
                int currentProgress = countingPoints - prevTargetDeckPoints;
                int totalProgress = targetDeckPoints - prevTargetDeckPoints;
                float targetLevelProgressPercentage = (float)currentProgress / (float)totalProgress;

                progressBar.UpdateProgressBar(targetLevelProgressPercentage, countingPoints, currentDeckPoints, OnProgressBarFilledCompletely, OnProgressBarEmptied, OnUpdateFinished, OnScoreChanged);
            }
            else
            {
                int currentProgress = currentDeckPoints - prevTargetDeckPoints;
                int totalProgress = targetDeckPoints - prevTargetDeckPoints;
                // Example: current 75, previous 50, target 100 gives 0.5; an empty range gives 0.
                float progress = totalProgress > 0 ? (float)currentProgress / (float)totalProgress : 0f;
                SetProgressValue(progress);
                // Passing the current points as the counting value marks counting as finished, so
                // later SetDeckProgress calls may adopt new targets.
                OnScoreChanged(currentDeckPoints, currentDeckPoints, targetDeckPoints);
                UpdateVisibility();
                movable.SetPositionDropSlotPosition();
                onProgressChanged?.Invoke(progress);
            }
        }

        /// <summary>
        /// Sets the fill directly, rechecks visibility and notifies the manual-update callback
        /// given to Initialize.
        /// </summary>
        public void SetProgressValue(float value)
        {
            progressBar.SetFillValue(value);
            UpdateVisibility();
            onManualValueUpdateCallback?.Invoke(this);
        }

        public void SetMovableAutoPosition(bool autoUpdatePosition = true)
        {
            // With auto update on, the Movable is also snapped to its drop slot right away.
            movable.shouldUpdatePosition = autoUpdatePosition;

            if (autoUpdatePosition)
            {
                movable.SetPositionDropSlotPosition();
            }
        }

        public void MoveToSiblingIndex(int index, bool changeAlpha = false)
        {
            movable.MoveToSiblingIndex(index, changeAlpha, newIndex => 
            {
                // Stays false for every reported index until the Movable reports the one that was
                // requested.
                isAtCorrectPosition = false;
                if (newIndex == index)
                {
                    isAtCorrectPosition = true;
                    onPositionIsCorrect?.Invoke();
                    onPositionIsCorrect = null;
                }
            });
        }

        private void SetNextLevelLoca()
        {
            // Takes the level index of the point just below the target and adds one. If that index
            // is 1, entry 2 of nextLevelLocas is used. The default multiplier is used here, not
            // the loaded one.
            int nextDeckLevel = deck.GetCurrentLevelIndex(targetDeckPoints - 1, GameData.defaultGameSpeedPointsMultiplier) + 1;
            // An index outside the array leaves the label as it is; an empty entry hides it.
            if (nextDeckLevel >= 0 && nextDeckLevel < nextLevelLocas.Length)
            {
                string locaId = nextLevelLocas[nextDeckLevel];

                if (!string.IsNullOrEmpty(locaId))
                {
                    if (!nextLevelLocaField.gameObject.activeSelf)
                    {
                        nextLevelLocaField.gameObject.SetActive(true);
                    }

                    nextLevelLocaField.SetLoca(locaId);
                }
                else
                {
                    if (nextLevelLocaField.gameObject.activeSelf)
                    {
                        nextLevelLocaField.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void SetTooltipLoca()
        {
            if (showProgressValuesInTooltip)
            {
                int actualCurrentValue = 0;
                int actualTargetValue = 0;

                // Relative example: current 75, previous 50, target 100 shows (25/50) followed by
                // the remaining 25.
                if (showRelativePoints)
                {
                    actualCurrentValue = currentDeckPoints - prevTargetDeckPoints;
                    actualTargetValue = targetDeckPoints - prevTargetDeckPoints;
                }
                else
                {
                    actualCurrentValue = currentDeckPoints;
                    actualTargetValue = targetDeckPoints;
                }

                string tooltipString =
                    $"{LocaTagType.Value.ToStringTag()} ({actualCurrentValue}/{actualTargetValue})\n" +
                    $"{adiitionalTooltipLocaId} {actualTargetValue - actualCurrentValue}";
                // Pairs the Value tag in the string with the deck's loca id.
                LocaTagStyle[] locaTagStyles = new LocaTagStyle[] { new LocaTagStyle() { locaID = deckLoca, locaTagType = LocaTagType.Value } };

                tooltipTrigger.OverrideLocaId(tooltipString);
                tooltipTrigger.OverrideLocaParams(locaTagStyles);
            }
            else
            {
                tooltipTrigger.OverrideLocaId(deckLoca);
            }

            // Runs on every score step, reporting the bar's current fill to the SetProgress
            // callback.
            onScoreIncreaseStep?.Invoke();
            onProgressChanged?.Invoke(progress);
        }

        public void OnProgressBarFilledCompletely(int points)
        {
            onProgressbarFilledCompletely?.Invoke(points);
            onProgressbarFilledCompletelyEvent?.Invoke();
        }

        public void OnProgressBarEmptied(int points)
        {
            onProgressbarEmptied?.Invoke(points);
        }

        public void OnUpdateFinished(int points)
        {
            // If counting has caught up, the update is reported; if not, the pending target is
            // applied without animation to settle the bar.
            if (countingPoints == currentDeckPoints)
            {
                onProgressBarUpdateFinished?.Invoke(points);
            }
            else
            {
                SetDeckProgress(currentDeckPoints, newTargetDeckPoints, prevTargetDeckPoints, false);
            }
        }

        /// <summary>
        /// Called by the bar for each counting step and by the non-animated path; the
        /// targetDeckPoints parameter is not read.
        /// </summary>
        public void OnScoreChanged(int points, int currentDeckPoints, int targetDeckPoints)
        {
            countingPoints = points;
            this.currentDeckPoints = currentDeckPoints;

            if (overflowProgress)
            {
                // Rollover needs an exact match: with target 100 and pending 200, reaching 100
                // makes 100 the previous threshold and 200 the target.
                if (currentDeckPoints == this.targetDeckPoints)
                {
                    prevTargetDeckPoints = this.targetDeckPoints;
                    this.targetDeckPoints = newTargetDeckPoints;
                }
                progressBar.SetPoints(this.currentDeckPoints, this.targetDeckPoints, prevTargetDeckPoints);
            }

            UpdateVisibility();
            SetTooltipLoca();
        }

        private void UpdateVisibility()
        {
            // Visible when the fill is at or above the limit; a limit of 0 keeps any non-negative
            // fill visible.
            bool isVisible = progressBar.GetFillValue() >= showProgressLimit;

            // Content toggling and events happen only on a change, not on every call.
            if (isVisible != this.isVisible)
            {
                content.gameObject.SetActive(isVisible);
                this.isVisible = isVisible;

                if (isVisible)
                {
                    onBecomeVisible?.Invoke();
                }
                else
                {
                    onBecomeInvisible?.Invoke();
                }
            }
        }

        public void PlayDissolveAnimation()
        {
            // Only raises the serialized event; any dissolve effect comes from its listeners.
            onDissolveAnimation?.Invoke();
        }
    }
}
