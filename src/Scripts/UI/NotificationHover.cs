/*
 * Limits hover detection on a notification to sufficiently opaque pixels of its images and
 * forwards each hover change to a callback given through Initialize.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class NotificationHover : Hoverable<RectTransform>
    {
        [Header("Images MUST me read/write enabled !!")]
        [SerializeField] Image[] raycastImages;
        [SerializeField] float alphaHitTestThreshhold = 1f;
        System.Action<bool> onHover;


        private void Start()
        {
            if (raycastImages.Length == 0)
            {
                raycastImages = GetComponentsInChildren<Image>();
            }

            for (int i = 0; i < raycastImages.Length; i++)
            {
                // Pixels with alpha below this threshold no longer catch pointer raycasts; the
                // default of 1 leaves only fully opaque pixels.
                raycastImages[i].alphaHitTestMinimumThreshold = alphaHitTestThreshhold;
            }
        }

        private void OnDisable()
        {
            // Because the callback is dropped on disable, Initialize must be called again after
            // re-enabling.
            onHover = null;
        }

        public void Initialize(System.Action<bool> onHover)
        {
            this.onHover = onHover;
        }

        protected override void OnHover(bool hover, PointerEventData eventData, bool isGamepadHoverEmulation = false)
        {
            onHover?.Invoke(hover);
        }

    }
}
