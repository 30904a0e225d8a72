/*
 * Lets a gamepad scroll a ScrollRect while the pointer is over it, using pointer enter and exit
 * events to track hovering. Start picks which axes to drive from the ScrollRect's own settings,
 * and Update moves the normalized scroll position from the stick each frame while the gamepad
 * scheme is active.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace TerraScape.Gameplay
{
    using Configs;

    public class GamepadScrollHelper : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        #region Member
        #region Private

        [SerializeField]
        private InputActionReference scrollAction;
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private float scrollSpeed = 1.0f;
        /// <summary>
        /// Stays vertical when the ScrollRect allows only vertical scrolling or neither axis.
        /// </summary>
        private ScrollAxis scrollAxis = ScrollAxis.Vertical;
        private bool onPanel;

        #endregion
        #region Custom
        public enum ScrollAxis
        {
            Both,
            Horizontal,
            Vertical
        }
        #endregion
        #endregion
        #region Base
        private void Start()
        {
            // Replaces whatever action was assigned in the inspector with the camera move action.
            scrollAction = InputActionReferencehelper.GetCameraMoveAction();

            if (scrollRect.horizontal && scrollRect.vertical)
            {
                scrollAxis = ScrollAxis.Both;
                return;
            }

            if (scrollRect.horizontal)
            {
                scrollAxis = ScrollAxis.Horizontal;
            }
        }

        private void Update()
        {
            if (onPanel && PlayerInput.IsGamepad)
            {
                float verticalInput = scrollAction.action.ReadValue<Vector2>().y;
                float horizontalInput = scrollAction.action.ReadValue<Vector2>().x;

                if (scrollAxis == ScrollAxis.Both || scrollAxis == ScrollAxis.Vertical)
                {
                    // Dividing by content size keeps scrolling at roughly a fixed pixel rate
                    // however long the content is; Max avoids dividing by zero. Example: height
                    // 2000, full input, speed 1 and 0.02 s add 0.001.
                    float heightItemScale = 100f / Mathf.Max(scrollRect.content.rect.height, 1f);
                    // Uses scaled time, so scrolling stops when the time scale is zero.
                    scrollRect.verticalNormalizedPosition += verticalInput * Time.deltaTime * scrollSpeed * heightItemScale;
                }

                if (scrollAxis == ScrollAxis.Both || scrollAxis == ScrollAxis.Horizontal)
                {
                    float widthItemScale = 100f / Mathf.Max(scrollRect.content.rect.width, 1f);
                    scrollRect.horizontalNormalizedPosition += horizontalInput * Time.deltaTime * scrollSpeed * widthItemScale;
                }
            }
        }

        #endregion
        #region Interface IPointerEnterHandler

        public void OnPointerEnter(PointerEventData eventData)
        {
            onPanel = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onPanel = false;
        }

        #endregion
    }
}
