/*
 * Drives a UI slider that shows progress toward a point total, either set directly or animated
 * from a current point count to a target. Callers pass points and callbacks to UpdateProgressBar,
 * which stores them in fields and, unless an animation is already running, starts a per-frame
 * coroutine (Linear) or an async stepping task (Steps). A running animation reads those fields on
 * each pass, so later calls retarget it. Points become a 0–1 fraction through the overridable
 * GetTargetProgressFromPoints, and every slider write goes through SetFillValue, which can remap
 * 0–1 into a narrower band.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using MyBox;
using UnityEngine;
using UnityEngine.UI;
using TerraScape.Utilities;

namespace TerraScape.UI
{
    /// Takes a percentage (0, 1) to set progress bars
    public class ProgressBar: MonoBehaviour
    {   
        
        /// References"
        [Header("References")]
        [SerializeField] protected Slider progressSlider;
        
        /// Animation"
        [Header("Animation")]
        [SerializeField] protected AnimationType animationType;
        /// <summary>
        /// Fraction added per step in Steps mode; each step waits progressBarFillStepDelay before
        /// the next.
        /// </summary>
        [SerializeField, ConditionalField(nameof(animationType), false, AnimationType.Steps)] private float progressBarFillStep = 0.02f;
        [SerializeField, ConditionalField(nameof(animationType), false, AnimationType.Steps)] private float progressBarFillStepDelay = 0.001f;
        /// <summary>
        /// When on, an upward point that starts from a bar at exactly 1 first resets it to 0, so
        /// filling past the top restarts from empty.
        /// </summary>
        [SerializeField, ConditionalField(nameof(animationType), false, AnimationType.Steps)] private bool set1To0 = false; //fixes animation issue on textures with transparency
        [SerializeField, ReadOnly, ConditionalField(nameof(animationType), false, AnimationType.Linear)] private string lerpDescription = "Only use with PointsManager! Works with Remapping.";
        /// <summary>
        /// Points per second removed from the remaining distance in ProgressLerpRoutine; with 1, a
        /// move from 10 to 30 points takes about 20 seconds.
        /// </summary>
        [SerializeField, ConditionalField(nameof(animationType), false, AnimationType.Linear)] private float lerpSpeed = 1f;
        
        /// Remapping"
        [Header("Remapping")]
        [SerializeField] private bool remap = false;
        /// <summary>
        /// With remap on, a 0–1 progress is mapped into this slider band, e.g. 0.25 becomes 0.46 +
        /// 0.25 × 0.08 = 0.48.
        /// </summary>
        [SerializeField] private float minRemap = .46f;
        [SerializeField] private float maxRemap = .54f;
        /// <summary>
        /// Returns the last value stored by SetFillValue, which is the remapped value when remap is
        /// on.
        /// </summary>
        public float Progress { get { return progressBarValue; } }

        /// <summary>
        /// Points currently shown; moved one at a time toward targetPoints in Steps mode, and set
        /// to the target only at the end in Linear mode.
        /// </summary>
        protected int countingPoints = 0;
        protected int targetPoints = 0;

        private float progressBarValue;

        /// <summary>
        /// While true, UpdateProgressBar only refreshes fields and callbacks instead of starting a
        /// second animation.
        /// </summary>
        public bool isProgressBarUpdating { get; private set; }
        
        /// <summary>
        /// Replaced on every UpdateProgressBar call, so only the latest caller's handlers fire.
        /// </summary>
        private Action<int> onProgressbarFilledCompletely;
        private Action<int> onProgressbarEmptied;
        private Action<int> onProgressBarUpdateFinished;
        private Action<int, int, int> onScoreChanged;

        public enum AnimationType
        {
            Steps, //Fill step by step to the target
            Linear, //Normal linear fill to the target
        }

        private void OnDisable()
        {
            if (isProgressBarUpdating)
            {
                // The Steps animation is an async Task, not a coroutine, so StopAllCoroutines ends
                // only the Linear routine; that is why the flag is reset here only for Linear.
                StopAllCoroutines();
                if (animationType == AnimationType.Linear)
                {
                    isProgressBarUpdating = false;
                }
            }
        }

        /// Sets the value (0, 1) of the Progress Bar
        public void SetValue(float progress)
        {
            progress = Mathf.Clamp(progress, 0.0f, 1.0f);
            float remappedProgress = TryRemapProgress(progress);

            progressBarValue = remappedProgress;
            SetFillValue(progress);
        }

        /// Only Animation Functions in Derived Classes
        public virtual void SetFillValue(float progress)
        {
            progress = Mathf.Clamp(progress, 0.0f, 1.0f);
            // Remapping follows clamping, so with remap on the slider only receives values inside
            // the minRemap–maxRemap band.
            progress = TryRemapProgress(progress);

            progressBarValue = progress;

            progressSlider.value = progress;
        }

        private float TryRemapProgress(float progress)
        {
            return remap ? RemapRange(progress,0f, 1f, minRemap, maxRemap) : progress;
        }

        public virtual float GetFillValue()
        {
            // Inverse of TryRemapProgress: reads the slider back into 0–1, e.g. 0.48 gives (0.48 −
            // 0.46) / 0.08 = 0.25.
            return remap ? RemapRange(progressSlider.value, minRemap, maxRemap, 0f, 1f) : progressSlider.value;
        }

        /// Sets the progressPoints of the bar and updates values accordingly
        public void SetProgress(int points)
        {
            SetFillValue(GetTargetProgressFromPoints(points));
        }

        public virtual void UpdateProgressBar(float progress, int countingPoints, int targetPoints, Action<int> onProgressbarFilledCompletely = null, Action<int> onProgressbarEmptied = null, Action<int> onProgressBarUpdateFinished = null, Action<int, int, int> onScoreChanged = null)
        {
            this.countingPoints = countingPoints;
            this.targetPoints = targetPoints;

            // Setting to null before adding replaces handlers left from an earlier call instead of
            // stacking them.
            this.onProgressbarFilledCompletely = null;
            this.onProgressbarFilledCompletely += onProgressbarFilledCompletely;
            
            this.onProgressbarEmptied = null;
            this.onProgressbarEmptied += onProgressbarEmptied;

            this.onProgressBarUpdateFinished = null;
            this.onProgressBarUpdateFinished += onProgressBarUpdateFinished;

            this.onScoreChanged = null;
            this.onScoreChanged += onScoreChanged;

            // A running animation keeps going and picks up the new points and callbacks on its
            // next pass; the progress argument is used only as the fallback value when the Steps
            // path throws.
            if (!isProgressBarUpdating)
            {
                if (animationType == AnimationType.Linear)
                {
                    StartCoroutine(ProgressLerpRoutine());
                }
                else
                {
                    // An exception thrown while starting the task snaps the bar to the requested
                    // progress and asks the current game to recheck deck selections.
                    try //using try, since cancel might occur
                    {
                        TaskHelper.LogExceptions(RunUpdateProgressBarTask(progress));
                    }
                    catch (Exception)
                    {
                        SetFillValue(progress);
                        Gameplay.Game.currentGame.CheckDeckSelectionsChange();
                    }
                }
            }
        }

        private async Task RunUpdateProgressBarTask(float progress)
        {
            try
            {
                await TaskHelper.WaitOrCancel(UpdateProgressBarTask());
            }
            catch (Exception)
            {
                // Clearing the flag lets the next UpdateProgressBar start a new animation after
                // any exception from the awaited one.
                isProgressBarUpdating = false;
                SetFillValue(progress);
                Gameplay.Game.currentGame.CheckDeckSelectionsChange();
            }
        }

        /// <summary>
        /// Moves one point per outer pass until countingPoints equals targetPoints, so every
        /// intermediate point gets its own score and fill callbacks.
        /// </summary>
        private async Task UpdateProgressBarTask()
        {
            isProgressBarUpdating = true;

            // tempProgress is the fill position the steps walk from; it carries over between
            // points rather than being reset to each target.
            float tempProgress = GetFillValue();
            while (countingPoints != targetPoints)
            {
                if (countingPoints < targetPoints)
                {
                    if (set1To0 && progressBarValue == 1f) //if progress is full and hasnt changed, set to 0 percent (use to fix an issue with textures that contain transparency)
                    {
                        tempProgress = progressBarValue = 0f;
                        SetFillValue(tempProgress);
                    }

                    countingPoints++;

                    float targetProgress = GetTargetProgressFromPoints(countingPoints);

                    // Steps stop one step short and then snap: from 0.50 toward 0.57 with step
                    // 0.02 the bar shows 0.50, 0.52, 0.54, tempProgress ends at 0.56, then 0.57 is
                    // set.
                    while (tempProgress < targetProgress - progressBarFillStep)
                    {
                        progressBarValue = tempProgress;
                        SetFillValue(progressBarValue);
                        tempProgress += progressBarFillStep;

                        await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(progressBarFillStepDelay));
                    }

                    progressBarValue = targetProgress;
                    // Read before the snap, so oldProgress is the last stepped value and the
                    // checks below can detect crossing the full mark.
                    float oldProgress = GetFillValue();
                    SetFillValue(progressBarValue);
                    OnScoreChanged(countingPoints, onScoreChanged);

                    // Filled fires only on the point that first reaches 1; emptied fires on
                    // reaching 0 or on dropping below 1 from full.
                    if (progressBarValue >= 1f && oldProgress < 1f)
                    {
                        onProgressbarFilledCompletely?.Invoke(countingPoints);
                    }
                    else if (progressBarValue == 0f || (progressBarValue < 1f && oldProgress >= 1f))
                    {
                        onProgressbarEmptied?.Invoke(countingPoints);
                    }
                }
                else if (countingPoints > targetPoints)
                {
                    // Mirror of the set1To0 reset but not gated by it: a bar at exactly 0 jumps to
                    // full before stepping down, unless the target is negative.
                    if (progressBarValue == 0f && targetPoints >= 0) //if progress is 0 and hasnt begun to change, set to 1 %
                    {
                        tempProgress = progressBarValue = 1f;
                        SetFillValue(tempProgress);
                    }

                    countingPoints--;

                    float targetProgress = GetTargetProgressFromPoints(countingPoints);

                    while (tempProgress > targetProgress + progressBarFillStep)
                    {
                        progressBarValue = tempProgress;
                        SetFillValue(progressBarValue);
                        tempProgress -= progressBarFillStep;

                        await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(progressBarFillStepDelay));
                    }

                    progressBarValue = targetProgress;
                    float oldProgress = GetFillValue();
                    SetFillValue(progressBarValue);
                    OnScoreChanged(countingPoints, onScoreChanged);

                    // In this branch the handlers are swapped compared with the upward branch:
                    // reaching 0 or leaving full calls onProgressbarFilledCompletely, and reaching
                    // full from below calls onProgressbarEmptied.
                    if (progressBarValue == 0f || (progressBarValue < 1f && oldProgress >= 1f))
                    {
                        onProgressbarFilledCompletely?.Invoke(countingPoints);
                    }
                    else if (progressBarValue >= 1f && oldProgress < 1f)
                    {
                        onProgressbarEmptied?.Invoke(countingPoints);
                    }
                }
            }
            isProgressBarUpdating = false;
            onProgressBarUpdateFinished?.Invoke(countingPoints);
            // Cleared after firing so the finish handler runs once per animation.
            onProgressBarUpdateFinished = null;
        }

        protected virtual void OnScoreChanged(int points, Action<int, int, int> callback)
        {
            // The callback receives the shown points plus the current countingPoints and
            // targetPoints; in Linear mode the first differs from countingPoints until the end.
            callback?.Invoke(points, countingPoints, targetPoints);
        }

        /// Returns the target progress percenttage from point values (used by update progressbar)
        public virtual float GetTargetProgressFromPoints(int points)
        {
            // Returns 0 for every point value, so a bar that doesn't override this always animates
            // toward empty.
            return 0f;
        }

        private float RemapRange(float value, float from1, float to1, float from2, float to2)
        {
            // Linear map from the first range onto the second; TryRemapProgress and GetFillValue
            // use it in opposite directions.
            return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        }

        private IEnumerator ProgressLerpRoutine()
        {
            isProgressBarUpdating = true;

            float startPoints = countingPoints;
            // This local shadows the field so the loop can notice when UpdateProgressBar changes
            // the field.
            float targetPoints = this.targetPoints;
            // Equal start and target give a distance of 0, so the loop is skipped and only the
            // final snap runs.
            float distance = Mathf.Abs(this.targetPoints - startPoints);
            float remainingDistance = distance;

            float progress = GetFillValue();

            float value = 0;

            while (remainingDistance > 0f)
            {
                if (this.targetPoints != targetPoints)
                {
                    // On retarget the lerp restarts from the last shown value toward the new
                    // target, with the whole distance to cover again.
                    startPoints = value;
                    distance = Mathf.Abs(this.targetPoints - startPoints);
                    remainingDistance = distance;
                    targetPoints = this.targetPoints;
                }

                // Fraction done is 1 − remaining/distance; from 10 to 30 with 5 remaining gives
                // 0.75 and a value of 25, truncated to int before mapping and reporting.
                value = Mathf.Lerp(startPoints, targetPoints, 1 - remainingDistance/distance);
                SetFillValue(GetTargetProgressFromPoints((int)value));
                OnScoreChanged((int)value, onScoreChanged);

                remainingDistance -= lerpSpeed * Time.deltaTime;
                yield return null;
            }

            // Final snap to the exact target, since the last loop pass can stop short of it.
            countingPoints = this.targetPoints;
            SetFillValue(GetTargetProgressFromPoints(countingPoints));
            OnScoreChanged(countingPoints, onScoreChanged);
            onProgressBarUpdateFinished?.Invoke(countingPoints);
            onProgressBarUpdateFinished = null;

            isProgressBarUpdating = false;
        }
    }
}
