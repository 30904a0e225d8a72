/*
 * Grows an object outward from startScale to 1 + 2 * range in x and z, and reports progress as the
 * x scale passes each whole number. FixedUpdate compares the integer part of the scale with the
 * last value seen and calls OnScaleReached for every integer crossed. Even integers report a range
 * to the caller, and the final integer reports completion. Meanwhile the material tweens to
 * midColor, then after a delay to endColor, and the object destroys itself. Awake must run before
 * StartAnimation, because it supplies the material.
 */
using System;
using System.Threading.Tasks;
using DG.Tweening;
using MyBox;
using TerraScape.Map;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Animations
{
    public class PointsAndReachAnimation : MonoBehaviour
    {
        [SerializeField] private float startScale;

        [SerializeField] private float durationPerRange = 0.2f;
        [SerializeField] [ColorUsage(true, true)] private Color startColor;
        [SerializeField] [ColorUsage(true, true)] private Color midColor;
        [SerializeField] [ColorUsage(true, true)] private Color endColor;
        [SerializeField] private Ease ease = Ease.Linear; // Easing function for the scale
        [SerializeField, ConditionalField(nameof(ease), false, Ease.INTERNAL_Custom)] public AnimationCurve easeCurve =
            new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        private Material instantiatedMaterial;
        private Action<HexCell, int> onRangeReachedCallback;
        private Action<HexCell> onRangeAnimationComplete;

        [SerializeField] private float dissolveDelay = 0.1f;

        private HexCell hexCell;
        int previousRangeScale;
        int finalScale;

        private void FixedUpdate()
        {
            float curScale = transform.localScale.x;
            // Only the first pass can fire callbacks, because it sets previousRangeScale to the
            // current floor.
            for (int rangeScale = 0; rangeScale < finalScale + 1; rangeScale++)
            {
                // The cast truncates, so a scale of 4.7 counts as 4.
                int floorRange = (int) curScale;
                if (floorRange != previousRangeScale)
                {
                    // This catches up on integers skipped within one step: from 2 to 5 it fires 3,
                    // 4 and 5.
                    for (int range = previousRangeScale + 1; range <= floorRange; range++)
                    {
                        OnScaleReached(range, finalScale);
                    }

                    previousRangeScale = floorRange;
                }
            }
        }

        private void Awake()
        {
            if (instantiatedMaterial == null)
            {
                // Renderer.material returns a per-renderer copy, so the color tweens leave other
                // objects using the shared material unchanged.
                instantiatedMaterial = GetComponent<MeshRenderer>().material;
            }
        }

        public void StartAnimation(HexCell hexCell, int range, Action<HexCell, int> onRangeReachedCallback = null, 
            Action<HexCell> onRangeAnimationComplete = null)
        {
            this.hexCell = hexCell;
            this.onRangeReachedCallback = onRangeReachedCallback;
            this.onRangeAnimationComplete = onRangeAnimationComplete;
            instantiatedMaterial.color = startColor;
            transform.localScale = new Vector3(startScale, startScale, startScale);
            previousRangeScale = 0;
            // For range 2, finalScale is 5.
            finalScale = 1 + 2 * range;
            // For range 2 and durationPerRange 0.2, the expansion lasts 0.6.
            float completeDuration = range * durationPerRange + durationPerRange;
            // Clamps a negative delay so the dissolve cannot start before time 0. The result is
            // written back into the serialized field and persists into later calls.
            dissolveDelay = Mathf.Max(dissolveDelay, (completeDuration * -1));
            // With a 0.6 expansion and a 0.1 delay, the dissolve starts 0.7 after the call.
            float dissolveStartDelay = completeDuration + dissolveDelay;
            Expand(completeDuration, dissolveStartDelay);
        }

        private void Expand(float completeDuration, float relativeDissolveDelay)
        {
            // y stays at 1 while x and z grow; FixedUpdate reads only x.
            Vector3 finalScaleV3 = new Vector3(finalScale, 1, finalScale);
            if (ease == Ease.INTERNAL_Custom)
            {
                transform.DOScale(finalScaleV3, completeDuration).SetEase(easeCurve).OnComplete(OnAnimationComplete);
            }
            else
            {
                transform.DOScale(finalScaleV3, completeDuration).SetEase(ease).OnComplete(OnAnimationComplete);
            }

            instantiatedMaterial.DOColor(midColor, durationPerRange);
            TaskHelper.LogExceptions(TaskHelper.WaitOrCancel(DissolveWithDelay(relativeDissolveDelay)));
        }

        private void OnAnimationComplete()
        {
        }

        private void OnScaleReached(int rangeScale, int finalScale)
        {
            // With finalScale 5, the values 2 and 4 report ranges 1 and 2, and 5 ends the
            // animation.
            if (rangeScale % 2 == 0)
            {
                TriggerPointsAnimation(rangeScale / 2);
            }

            if (rangeScale >= finalScale)
            {
                onRangeAnimationComplete?.Invoke(hexCell);
                
                // Range 0 has no even step to report, so it is sent here, after the completion
                // callback.
                if (finalScale == 1)
                {
                    TriggerPointsAnimation(0);
                }

                // Clearing these makes any later integer crossings harmless no-ops.
                hexCell = null;
                onRangeReachedCallback = null;
                onRangeAnimationComplete = null;
            }
        }

        private async Task DissolveWithDelay(float delay)
        {
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(delay));
            // The fade to endColor takes one durationPerRange, and the next wait of the same
            // length lets it finish before Destroy.
            instantiatedMaterial.DOColor(endColor, durationPerRange);
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(durationPerRange));
            Destroy(gameObject);
        }

        private void TriggerPointsAnimation(int range)
        {
            onRangeReachedCallback?.Invoke(hexCell, range);
        }
    }
}
