/*
 * A pooled, screen-space label that sits over a hex cell and counts a building's points toward a
 * target one point per timed step, with sound, per-quality frames and particles along the way.
 * SetTotalPoints or SetTotalSpecialPoints start a count, AddAnimationRangePoints and
 * AddAnimationPoints move the target while it runs, and UpdatePointsCoroutine walks the shown
 * value toward it. The fields currentPoints (target) and currentAnimationPoints (shown value)
 * drive everything. When the shown value reaches totalPoints, and in range mode every range step
 * has arrived, PointsIncreaseFinished waits the current quality's despawn delay and then fires the
 * finish event and callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyBox;
using TMPro;
using TerraScape.Animations;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Map;
using TerraScape.Settings;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace TerraScape.UI
{
    public class PointsLabelAnimated : PooledUiElement
    {
        [Header("Settings")]
        [SerializeField] private bool colorizeNegativePoints = true;
        /// <summary>
        /// Text colour used while the shown value is below zero, if colorizeNegativePoints is set.
        /// </summary>
        [SerializeField] private Color colorNeg = Color.white;
        [SerializeField] private RectTransform pointsTotal;
        [SerializeField] private TextMeshProUGUI pointsTotalText;
        /// <summary>
        /// Entries are searched in order and the first whose pointLimit is at least totalPoints
        /// wins, so they should be sorted by ascending pointLimit.
        /// </summary>
        [SerializeField] [Tooltip("When the total points are less than the point limit that speed will be used!")]
        private AnimationStep[] pointAnimationSettings;
        [SerializeField][FormerlySerializedAs("onPointsIncreaseStep")] public UnityEvent onPointsAnimationStep;
        /// <summary>
        /// Raised once per finished count, after the quality's despawn delay; cleared in OnDestroy.
        /// </summary>
        [SerializeField][FormerlySerializedAs("onPointsIncreaseFinished")] public UnityEvent onPointsAnimationFinished;
        /// <summary>
        /// Maps a PointsQuality to its frame, sound, pitch and despawn delay; qualities with no
        /// entry fall back to defaultQualityRect.
        /// </summary>
        [SerializeField] private List<QualityRect> qualityRects = new();
        [Header("Qualities")]
        [SerializeField] private RectTransform defaultQualityRect;
        [SerializeField] private ParticleSystem qualityParticles;
        [Header("Merged Buildings")]
        [SerializeField] [FormerlySerializedAs("mergedBuildingBatchDelaySec")] private float specialBuildingBatchDelaySec = 1.0f;
        [SerializeField] [FormerlySerializedAs("mergedBuildingPointsText")] private TextMeshProUGUI specialBuildingPointsText;
        [SerializeField] [FormerlySerializedAs("countMergedBuildingPoints")] private bool countSpecialBuildingPoints = true;
        [SerializeField] [FormerlySerializedAs("mergedBuildingQualityRect")] private RectTransform specialBuildingQualityRect;
        /// <summary>
        /// Only shown when counting special points is off: how long the static special value stays
        /// up before the count is treated as finished.
        /// </summary>
        [SerializeField] [FormerlySerializedAs("mergedBuildingsDisplaySec")] [ConditionalField(nameof(countSpecialBuildingPoints), true)] private float specialBuildingsDisplaySec = 2.0f;
        [Header("Sound")]
        [SerializeField] private AudioClip pointsIncreaseAudioClip;
        [SerializeField] private AudioClip pointsDecreaseAudioClip;
        [SerializeField] private bool useBuildingSoundSource = true;
        [SerializeField] [ConditionalField(nameof(useBuildingSoundSource), true)] private AudioSource audioSource;
        /// <summary>
        /// Volume for the label's own audio source, used when building sounds are off or no
        /// building is placed.
        /// </summary>
        [SerializeField] [ConditionalField(nameof(useBuildingSoundSource), true)] private float ownPointsVolumeScale = 0.1f;
        [SerializeField] [ConditionalField(nameof(useBuildingSoundSource))] private float buildingPointsVolumeScale = 0.25f;
        [SerializeField] [ConditionalField(nameof(useBuildingSoundSource), true)] private float ownQualityVolumeScale = 1.0f;
        [SerializeField] [ConditionalField(nameof(useBuildingSoundSource))] private float buildingQualityVolumeScale = 0.5f;
        [SerializeField] [ConditionalField(nameof(useBuildingSoundSource))] private UnityEngine.Audio.AudioMixerGroup buildingMixerGroup;
        [Header("Events")]
        [SerializeField] public UnityEvent onPointsIncreaseStep;
        [SerializeField] public UnityEvent onPointsDecreaseStep;

        public int totalPoints { get; private set; }
        public int additionalPoints { get; private set; }
        public int basePoints { get; private set; }
        public int buildingRange { get; private set; }
        public PointsLabelBuildingType pointsLabelBuildingType;
        public bool animationRunning = false;

        /// <summary>
        /// Overwritten from pointAnimationSettings each time a count coroutine starts.
        /// </summary>
        private float pointsAnimationStepSec = 0.075f;
        /// <summary>
        /// Target value the animation moves toward; can change while a count is running.
        /// </summary>
        private int currentPoints = 0;
        /// <summary>
        /// Value currently displayed; a count is done when it equals totalPoints.
        /// </summary>
        private int currentAnimationPoints = 0;
        /// <summary>
        /// Budget passed to the quality lookup together with the shown points.
        /// </summary>
        private int currentPointsBudget = 0;
        /// <summary>
        /// Number of range steps received through AddAnimationRangePoints since the last
        /// SetTotalPoints.
        /// </summary>
        private int currentRange = 0;

        private Color defaultColor;
        private System.Action onCountFinishedCallback = null;
        private RectTransform currentQualityRect = null;
        private AudioSource pointsSource = null;
        /// <summary>
        /// Last cell before hexCell was cleared, so UpdatePosition can keep the label in place
        /// while it finishes.
        /// </summary>
        private HexCell prevHexCell = null;

        public HexCell hexCell
        {
            get => _hexCell;
            set
            {
                // Clearing the cell remembers the old one; setting a new cell forgets it. Clearing
                // twice in a row wipes the remembered cell, because the second clear copies null.
                if (value == null)
                    prevHexCell = hexCell;
                else
                    prevHexCell = null;
                _hexCell = value;
            }
        }
        public override HexCell GetHexCell()
        {
            return hexCell;
        }

        public override void SetHexCell(HexCell hexCell)
        {
            this.hexCell = hexCell;
        }

        public override void Start()
        {
            base.Start();
            // Captured once so the coroutine can restore the normal colour after showing negative
            // values.
            defaultColor = pointsTotalText.color;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Null callbacks make a finish that completes after destruction invoke nothing through
            // these references.
            onCountFinishedCallback = null;
            onPointsAnimationFinished = null;
        }

        public override void ActivateContent(bool activate = true, System.Action callback = null, bool tryUseHook = true)
        {
            base.ActivateContent(activate, callback, tryUseHook);

            // Deactivating the content also returns the label to the pool and resets it through
            // HidePooledObject.
            if (!activate)
            {
                HidePooledObject();
            }
        }

        public override void UpdatePosition()
        {
            if (rectTransform != null
                && gameMenu != null)
            {
                if (hexCell != null
                    || prevHexCell != null)
                {
                    // Uses the current cell, or the remembered one after the cell was cleared;
                    // customPosition overrides both.
                    Vector3 position = hexCell != null ? hexCell.WorldPosition : prevHexCell.WorldPosition;

                    if (customPosition.HasValue)
                        position = customPosition.Value;

                    var pos = (Vector2)Camera.main!.WorldToScreenPoint(position);
                    var scale = gameMenu.scaleFactor;
                    // Screen pixels are divided by the canvas scale to get anchored units, e.g.
                    // screen (800, 400) at scale 2 gives (400, 200).
                    var newPos = new Vector2(pos.x / scale, pos.y / scale);
                    rectTransform.anchoredPosition = newPos;
                }
            }
        }
        
        /// <summary>
        /// Starts a normal count from zero. buildingPointsBudget feeds the quality lookup, and
        /// onCountFinishedCallback runs after the finish delay.
        /// </summary>
        public void SetTotalPoints(int points, int buildingRange, int additionalPoints = 0, int basePoints = 0, int buildingPointsBudget = 0, System.Action onCountFinishedCallback = null)
        {
            EnableCurrentQualityRect();
            EnableSpecialQualityRect(enable:false);
            ActivateContent();
            pointsTotal.gameObject.SetActive(true);
            this.onCountFinishedCallback = onCountFinishedCallback;

            currentAnimationPoints = 0;
            currentRange = 0;
            totalPoints = points;
            this.additionalPoints = additionalPoints;
            this.basePoints = basePoints;
            this.buildingRange = buildingRange;

            currentPointsBudget = buildingPointsBudget;

            // In range mode the first target is base plus additional points and the rest arrives
            // through AddAnimationRangePoints; e.g. base 3, additional 2, total 9 and range 2
            // counts 0 to 5, then two range calls of 2 each raise it to 9.
            if (GameSettings.gameSettings.countBuildingPointsWithRange)
                currentPoints = this.basePoints + this.additionalPoints;
            else
                currentPoints = points;

            animationRunning = false;
            pointsTotalText.text = currentPoints.ToString();
            
            // A zero target has nothing to animate, so the finish check runs at once.
            if (currentPoints != 0)
                StartCoroutine(UpdatePointsCoroutine(pointsTotalText));
            else
                CheckIfCountingHasFinished();
        }

        public void SetTotalSpecialPoints(int points, System.Action onCountFinishedCallback = null)
        {
            // Zero or negative points show nothing and report completion immediately.
            if (points > 0)
            {
                EnableSpecialQualityRect(enable:false);
                defaultQualityRect.gameObject.SetActive(false);
                // Everything stays hidden until the batch delay passes.
                pointsTotal.gameObject.SetActive(false);
                
                additionalPoints = 0;
                basePoints = 0;
                buildingRange = 0;
                currentAnimationPoints = 0;
                currentPointsBudget = 0;
                currentRange = 0;
                
                totalPoints = points;
                currentPoints = points;

                this.onCountFinishedCallback = onCountFinishedCallback;
                animationRunning = false;

                System.Action setTotalPoints = () =>
                {
                    EnableSpecialQualityRect(enable:true);
                    ActivateContent();
                    pointsTotal.gameObject.SetActive(true);
                    specialBuildingPointsText.gameObject.SetActive(true);

                    // Counting animates the special text from zero to the total without changing
                    // the quality frame or colour.
                    if (countSpecialBuildingPoints)
                    {
                        specialBuildingPointsText.text = currentPoints.ToString();
                        StartCoroutine(UpdatePointsCoroutine(specialBuildingPointsText, autoAupdateQualityRect:false, autoUpdateColor:false));
                    }
                    else
                    {
                        specialBuildingPointsText.text = currentPoints.ToString();
                        animationRunning = true;

                        // Without counting, the value is shown for a fixed time, then the shown
                        // value is set to the target so the finish matches the normal path.
                        DoDelayed(specialBuildingsDisplaySec, () =>
                            {
                                currentAnimationPoints = currentPoints;
                                animationRunning = false;
                                PointsIncreaseFinished();
                            });
                    }
                };

                // A zero delay runs the display synchronously instead of scheduling it.
                if (specialBuildingBatchDelaySec != 0.0f)
                    DoDelayed(specialBuildingBatchDelaySec, setTotalPoints);
                else
                    setTotalPoints?.Invoke();
            }
            else
            {
                onCountFinishedCallback?.Invoke();
            }
        }
        
        public void AddAnimationRangePoints(int additionalPoints)
        {
            // Counts the range step before adding points so the finish check in range mode sees
            // it.
            currentRange++;
            AddAnimationPoints(additionalPoints);
        }

        public void AddAnimationPoints(int additionalPoints)
        {
            currentPoints += additionalPoints;
            
            // A running coroutine rereads currentPoints every step, so only an idle label needs a
            // new one; a zero delta on an already finished value just rechecks completion.
            if (!animationRunning)
            {
                if (additionalPoints != 0 || currentAnimationPoints != totalPoints)
                {
                    StartCoroutine(UpdatePointsCoroutine(pointsTotalText));
                    return;
                }
            }

            CheckIfCountingHasFinished();
        }

        public void FinishCountingAnimationPoints()
        {
            // Tops up the target by the remaining difference, e.g. total 9 and target 7 adds 2; it
            // does not advance currentRange.
            if (currentPoints != totalPoints)
            {
                int pointsLeft = totalPoints - currentPoints;
                AddAnimationPoints(pointsLeft);
            }
        }

        private async Task DoDelayed(float delay, System.Action callback)
        {
            // The callback runs after TaskHelper.WaitOrCancel returns.
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(delay));
            callback?.Invoke();
        }

        private IEnumerator UpdatePointsCoroutine(TextMeshProUGUI textElement, bool autoAupdateQualityRect = true, bool autoUpdateColor = true)
        {
            animationRunning = true;
            // The step length is chosen once per run from totalPoints, even if the target changes
            // later.
            pointsAnimationStepSec = GetPointsAnimationStepSec();

            // Each pass waits one step and moves the shown value one point toward the target, so a
            // gap of 5 at 0.075 s per step takes about 0.375 s.
            while (currentAnimationPoints != currentPoints)
            {
                yield return new WaitForSeconds(pointsAnimationStepSec);

                if (currentAnimationPoints < currentPoints)
                {
                    currentAnimationPoints++;
                    onPointsIncreaseStep?.Invoke();
                    PlayPointsSound(true);
                }
                else
                {
                    currentAnimationPoints--;
                    onPointsDecreaseStep?.Invoke();
                    PlayPointsSound(false);
                }

                if (autoUpdateColor)
                {
                    if (currentAnimationPoints < 0 && colorizeNegativePoints)
                        textElement.color = colorNeg;
                    else
                        textElement.color = defaultColor;
                }

                textElement.text = currentAnimationPoints.ToString();

                // The quality frame follows the shown value, so frames, their sounds and particles
                // change as thresholds are crossed.
                if (autoAupdateQualityRect)
                    EnableCurrentQualityRect(currentAnimationPoints);

                onPointsAnimationStep?.Invoke();
            }

            // The finish check runs before the running flag is cleared.
            CheckIfCountingHasFinished();
            animationRunning = false;
        }

        private void EnableCurrentQualityRect(int points = 0)
        {
            RectTransform rectToShow = defaultQualityRect;
            PointsQuality quality = Configurations._configs.buildings.GetPointsQuality(points, currentPointsBudget);
            // Casting to a nullable struct lets FirstOrDefault return null for no match instead of
            // a default QualityRect.
            QualityRect? foundRect = qualityRects.Where(rect => rect.quality == quality).Cast<QualityRect?>().FirstOrDefault();
            rectToShow = foundRect.HasValue ? foundRect.Value.qualityRect : defaultQualityRect;

            // Frames, quality sound and particles only change when the quality changes, so steps
            // inside the same quality trigger nothing.
            if (rectToShow != currentQualityRect)
            {
                defaultQualityRect.gameObject.SetActive(rectToShow == defaultQualityRect);

                foreach (var rect in qualityRects)
                {
                    rect.qualityRect.gameObject.SetActive(rectToShow == rect.qualityRect);
                    
                    if (rectToShow == rect.qualityRect && rect.audioClip != null)
                    {
                        if (useBuildingSoundSource)
                        {
                            // With building sounds on, nothing plays once the cell has been
                            // cleared or holds no building.
                            hexCell?.placedBuilding?.PlayOneShotUi(rect.audioClip, buildingQualityVolumeScale, rect.pitch);
                        }
                        else
                        {
                            if (audioSource != null)
                            {
                                Audio.AudioSystem.Spawn3DSourceOneShot(audioSource.transform.position, rect.audioClip, ownQualityVolumeScale, AudioChannel.UI, rect.pitch, true);
                            }
                        }
                    }
                        
                }

                currentQualityRect = rectToShow;
                // Stopping first restarts the burst even if the previous one is still playing.
                qualityParticles.Stop();
                qualityParticles.Play();
                
            }
        }

        /// <summary>
        /// Switches between the normal and the special points display; both are hidden or shown
        /// together.
        /// </summary>
        private void EnableSpecialQualityRect(bool enable = true)
        {
            defaultQualityRect.gameObject.SetActive(!enable);
            pointsTotalText.gameObject.SetActive(!enable);
            specialBuildingQualityRect.gameObject.SetActive(enable);
            specialBuildingPointsText.gameObject.SetActive(enable);
        }

        private void CheckIfCountingHasFinished()
        {
            if (GameSettings.gameSettings.countBuildingPointsWithRange)
            {
                // Range mode needs every range step and the full total shown before finishing.
                if (currentRange >= buildingRange && currentAnimationPoints == totalPoints)
                    PointsIncreaseFinished();
            }
            else
            {
                if (currentAnimationPoints == totalPoints)
                    PointsIncreaseFinished();
            }
        }

        private async void PointsIncreaseFinished()
        {
            // Clears the cell only if one is set, so the remembered cell survives for positioning
            // during the delay.
            if (hexCell != null)
                hexCell = null;

            // The wait uses the despawn delay of the quality currently shown.
            await TaskHelper.WaitOrCancel(
                TaskHelper.DelayTask(qualityRects[GetCurrentQualityRectID()].despawnDelay));
            onPointsAnimationFinished?.Invoke();
            onCountFinishedCallback?.Invoke();
        }

        /// <summary>
        /// Index of the shown frame in qualityRects; 0 when the shown frame is the default one.
        /// </summary>
        private int GetCurrentQualityRectID()
        {
            for (int i = 0; i < qualityRects.Count; i++)
            {
                if (qualityRects[i].qualityRect == currentQualityRect)
                    return i;
            }

            return 0;
        }

        private float GetPointsAnimationStepSec()
        {
            for (int i = 0; i < pointAnimationSettings.Length; i++)
            {
                // e.g. limits 10 (0.1 s) and 50 (0.05 s): a total of 30 uses 0.05; a total of 80
                // matches no limit and uses the last entry.
                if (totalPoints <= pointAnimationSettings[i].pointLimit)
                    return pointAnimationSettings[i].pointsAnimationStepSec;
            }
            return pointAnimationSettings[pointAnimationSettings.Length-1].pointsAnimationStepSec;
        }
        
        private void PlayPointsSound(bool increase)
        {
            var audioClip = increase ? pointsIncreaseAudioClip : pointsDecreaseAudioClip;

            // Falls back to the label's own source when building sounds are off or no building is
            // placed on the cell.
            if (useBuildingSoundSource && hexCell != null && hexCell.placedBuilding != null)
            {
                hexCell.placedBuilding?.PlayOneShotUi(audioClip, buildingPointsVolumeScale, 1f);
            }
            else
            {
                if (audioSource != null)
                {
                    Audio.AudioSystem.Spawn3DSourceOneShot(audioSource.transform.position, audioClip, ownPointsVolumeScale, AudioChannel.UI, true);
                }
            }
        }
        
        [Serializable]
        private struct AnimationStep
        {
            /// <summary>
            /// Highest totalPoints this step length applies to.
            /// </summary>
            public int pointLimit;
            public float pointsAnimationStepSec;
        }
        
        [Serializable]
        private struct QualityRect
        {
            public PointsQuality quality;
            public RectTransform qualityRect;
            public AudioClip audioClip;
            /// <summary>
            /// Seconds waited after finishing before the finish event and callback fire.
            /// </summary>
            public float despawnDelay;
            public float pitch;
        }
        
        /// <summary>
        /// Resets display and totals for reuse from the pool; currentPoints, currentAnimationPoints
        /// and currentRange are set again by the next SetTotalPoints call.
        /// </summary>
        protected override void Hide()
        {
            pointsTotal.gameObject.SetActive(false);
            EnableSpecialQualityRect(false);
            defaultQualityRect.gameObject.SetActive(false);

            foreach (var rect in qualityRects)
            {
                rect.qualityRect.gameObject.SetActive(false);
            }

            totalPoints = 0;
            additionalPoints = 0;
            basePoints = 0;
            currentPointsBudget = 0;
            animationRunning = false;
            customPosition = null;
        }

        public override void HidePooledObject()
        {
            // The cell is cleared before deactivating, which also records it as the remembered
            // cell.
            hexCell = null;
            gameObject.SetActive(false);
            Hide();
        }
    }
}
