/*
 * Plays a card flip on this object to change an image's content. After flipDelay plus any extra
 * delay, it squeezes the X scale to 0 and changes the sprite, and optionally a tint or a
 * background color, while the object is edge-on. It then scales X back to 1 and raises onEnd and
 * the caller's callback. The public methods activate the object and start one of three async
 * variants that differ only in what changes at the midpoint. With the defaults, the whole sequence
 * takes a 0.5 s delay plus two 0.5 s halves, 1.5 s in total.
 */
using System;
using System.Threading.Tasks;
using DG.Tweening;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TerraScape.Animations
{
    public class FlipAnimation : MonoBehaviour
    {
        [SerializeField] float flipTimeSeconds = 0.5f;
        [SerializeField] float flipDelay = 0.5f;
        [SerializeField] Ease flipEaseCurve = Ease.Linear;
        [SerializeField] UnityEvent onStart;
        [SerializeField] UnityEvent onEnd;

        public void SetImageWithFlipAnimation(Image image, Sprite sprite, float additionalDelay = 0, Action onFinishedCallback = null)
        {
            // Activated before the delay starts. The returned task is not awaited, so this returns
            // at once and completion is reported only through onFinishedCallback.
            gameObject.SetActive(true);
            StartImageAnimation(image, sprite, additionalDelay, onFinishedCallback);
        }
        public void SetImageWithFlipAnimation(Image image, Sprite sprite, Color tintColor, float additionalDelay = 0, Action onFinishedCallback = null)
        {
            gameObject.SetActive(true);
            StartImageAnimation(image, sprite, tintColor, additionalDelay, onFinishedCallback);
        }
        public void SetImageAndBackgroundColorWithFlipAnimation(Image image, Sprite sprite, Image backgroundImage, Color color, float additionalDelay = 0, Action onFinishedCallback = null)
        {
            gameObject.SetActive(true);
            StartImageAndBackgroundAnimation(image, sprite, backgroundImage, color, additionalDelay, onFinishedCallback);
        }
        async Task StartImageAnimation(Image image, Sprite sprite, float additionalDelay, Action onFinishedCallback = null)
        {
            // The same in all three variants: additionalDelay adds to the inspector delay, so
            // additionalDelay 0.2 with the default 0.5 waits 0.7 s before onStart.
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(flipDelay + additionalDelay));
            onStart?.Invoke();
            transform
                .DOScaleX(0, flipTimeSeconds)
                .SetEase(flipEaseCurve)
                .OnComplete(() =>
                {
                    // Set inside the first tween's completion, when the X scale is 0, so the
                    // change is hidden by the flip.
                    image.sprite = sprite;
                    // The image object is activated here as well, so it can start hidden and first
                    // appear at the midpoint.
                    image.gameObject.SetActive(true);

                    // The second half always returns to an X scale of 1, whatever scale the object
                    // had before the flip.
                    transform
                    .DOScaleX(1, flipTimeSeconds)
                    .SetEase(flipEaseCurve)
                    .OnComplete(() =>
                    {
                        // onEnd fires before the caller's callback.
                        onEnd?.Invoke();
                        onFinishedCallback?.Invoke();
                    });
                });
        }
        async Task StartImageAnimation(Image image, Sprite sprite, Color tintColor, float additionalDelay, Action onFinishedCallback = null)
        {

            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(flipDelay + additionalDelay));
            onStart?.Invoke();
            transform
                .DOScaleX(0, flipTimeSeconds)
                .SetEase(flipEaseCurve)
                .OnComplete(() =>
                {
                    image.sprite = sprite;
                    // The tint is applied together with the sprite at the midpoint and replaces
                    // the image's previous color.
                    image.color = tintColor;
                    image.gameObject.SetActive(true);

                    transform
                    .DOScaleX(1, flipTimeSeconds)
                    .SetEase(flipEaseCurve)
                    .OnComplete(() =>
                    {
                        onEnd?.Invoke();
                        onFinishedCallback?.Invoke();
                    });
                });
        }

        async Task StartImageAndBackgroundAnimation(Image image, Sprite sprite, Image backgroundImage, Color color, float additionalDelay, Action onFinishedCallback = null)
        {
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(flipDelay + additionalDelay));
            onStart?.Invoke();
            transform
                .DOScaleX(0, flipTimeSeconds)
                .SetEase(flipEaseCurve)
                .OnComplete(() =>
                {
                    image.sprite = sprite;
                    image.gameObject.SetActive(true);

                    // The background is recolored and activated at the same midpoint as the
                    // sprite.
                    backgroundImage.color = color;
                    backgroundImage.gameObject.SetActive(true);

                    transform
                    .DOScaleX(1, flipTimeSeconds)
                    .SetEase(flipEaseCurve)
                    .OnComplete(() =>
                    {
                        onEnd?.Invoke();
                        onFinishedCallback?.Invoke();
                    });
                });
        }
    }
}
