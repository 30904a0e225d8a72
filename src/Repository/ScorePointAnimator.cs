using System;
using DG.Tweening;
using TerraScape.Audio;
using UnityEngine;

namespace TerraScape.Animations
{
    [RequireComponent(typeof(RectTransform))]
    public class ScorePointAnimator : MonoBehaviour
    {
        [SerializeField] private Transform start3D;
        [SerializeField] private RectTransform targetUI;
        [SerializeField] private float pathOffset;
        [SerializeField] private float duration;
        [SerializeField] private Ease pathEase;
        [SerializeField] private float endPointScale;
        [SerializeField] private Ease pointScaleEase;
        [SerializeField] private bool autoDestroyOnComplete = true;

        public void StartTweening(Camera mainCamera, Transform start3DObject, RectTransform targetUIObject,
            Action onCompleteCallback = null)
        {
            // This overload only sets the endpoints before delegating, so the serialized start and
            // target are replaced.
            start3D = start3DObject;
            targetUI = targetUIObject;
            StartTweening(mainCamera, onCompleteCallback);
        }

        public void StartTweening(Camera mainCamera, Action onCompleteCallback = null)
        {
            // The passed camera is overwritten here, so the projection always uses Camera.main.
            mainCamera = Camera.main;
            Vector2 screenPosition = mainCamera.WorldToScreenPoint(start3D.transform.position);
            // The element needs a parent with a RectTransform, because the screen point is
            // converted into that parent's local space to become the anchored position.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(),
                screenPosition, mainCamera, out screenPosition);
            GetComponent<RectTransform>().anchoredPosition = screenPosition;

            // transform.position already reflects the anchored position set above, so this lifts
            // the on-screen start point by pathOffset.
            Vector3 start3DWorld = transform.position + new Vector3(0f, pathOffset, 0f);

            Vector3 targetUIWorld = targetUI.position;
            Vector3 targetUIWorldOffset = targetUIWorld + new Vector3(0f, pathOffset, 0f);

            // Define path
            var waypoints = new[]
            {
                targetUIWorld, start3DWorld, targetUIWorldOffset,
            };

            // Set up DG path
            transform.DOPath(waypoints, duration, PathType.CubicBezier, PathMode.Full3D, 10, Color.green)
                .SetEase(pathEase);
            // The scale tween lasts as long as the path tween, so its completion marks the end of
            // the flight. The callback runs before the optional Destroy.
            transform.DOScale(endPointScale, duration).SetEase(pointScaleEase).OnComplete(() =>
            {
                onCompleteCallback?.Invoke();
                OnComplete();
            });
        }

        public void OnComplete()
        {
            if (autoDestroyOnComplete)
            {
                Destroy(gameObject);
            }
        }
    }
}
