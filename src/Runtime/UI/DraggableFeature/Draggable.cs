/*
 * Lets a UI element be dragged horizontally within a row and reorders it against the placeholder
 * DropSlot that Movable keeps in the layout container. A drag starts by recording the pointer
 * position and calling OnBeginMove. Each drag step moves only the x anchor, once a minimum pixel
 * distance is reached, and then re-sorts the element and its slot by x position. When not moving,
 * Update eases the element back onto its slot's position and rotation. Ending the drag restores
 * the CanvasGroup through OnEndMove.
 */
using DG.Tweening;
using MyBox;
using TerraScape;
using TerraScape.Gameplay;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TerraScape.UI {

    [RequireComponent(typeof(RectTransform))]
    public class Draggable : Movable, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
    {

        [SerializeField] private int dragMinPixelOffset = 3;

        [SerializeField] private bool checkXPositionForValidDrag;
        [SerializeField] [ConditionalField(nameof(checkXPositionForValidDrag))] private float xPositionToCheckIfGreater;

        bool isDragged;
        private Vector2 pointerDragStartPosition;
        bool minPixelOffsetReached;


        /// <summary>
        /// Easing uses a fraction of Time.deltaTime * childPositionLerpSpeed per frame, so the
        /// element approaches its slot gradually rather than snapping. It relies on Intialize
        /// having created dropSlot.
        /// </summary>
        void Update()
        {
            if (isMoving == false)
            {
                transform.position = Vector3.Lerp(transform.position, dropSlot.transform.position, Time.deltaTime * childPositionLerpSpeed);
                transform.rotation = Quaternion.Lerp(transform.rotation, dropSlot.transform.rotation, Time.deltaTime * childPositionLerpSpeed);
            }
        }


        public void OnBeginDrag(PointerEventData eventData)
        {
            // PlayerInput is read when a mouse device is present, and the legacy Input position is
            // used otherwise, matching how OnDrag reads the pointer.
            if (PlayerInput.CurrentMouse != null)
                pointerDragStartPosition = PlayerInput.MousePosition;
            else
                pointerDragStartPosition = UnityEngine.Input.mousePosition;

            minPixelOffsetReached = false;
            OnBeginMove();
        }


        public void OnDrag(PointerEventData eventData)
        {
            var currentPointerDragPosition = Vector2.zero;
            if (PlayerInput.CurrentMouse != null)
                currentPointerDragPosition = PlayerInput.MousePosition;
            else
                currentPointerDragPosition = UnityEngine.Input.mousePosition;
            var distance = currentPointerDragPosition - pointerDragStartPosition;

            if (minPixelOffsetReached == false)
            {
                // The threshold is checked per axis, not by length. With dragMinPixelOffset 3, a
                // pointer offset of (2, 3) passes and (2, 2) does not. Once passed, it stays
                // passed until OnEndDrag.
                if (Mathf.Abs(distance.x) >= dragMinPixelOffset || Mathf.Abs(distance.y) >= dragMinPixelOffset)
                    minPixelOffsetReached = true;
            }

            if (minPixelOffsetReached == true)
            {
                var anchorPos = rectTransform.anchoredPosition;
                // Only x follows the pointer. Dividing by the canvas scaleFactor turns screen
                // pixels into anchored units, so a 10 px delta at scaleFactor 2 moves the element
                // 5 units.
                anchorPos.x += eventData.delta.x / canvas.scaleFactor;
                rectTransform.anchoredPosition = anchorPos;
                OnMove();
                UpdateSiblingIndex();
            }
        }


        /// <summary>
        /// Performs the same steps as OnDrag.
        /// </summary>
        public void OnDragAngle(PointerEventData eventData)
        {
            var currentPointerDragPosition = Vector2.zero;
            if (PlayerInput.CurrentMouse != null)
                currentPointerDragPosition = PlayerInput.MousePosition;
            else
                currentPointerDragPosition = UnityEngine.Input.mousePosition;
            var distance = currentPointerDragPosition - pointerDragStartPosition;

            if (minPixelOffsetReached == false)
            {
                if (Mathf.Abs(distance.x) >= dragMinPixelOffset || Mathf.Abs(distance.y) >= dragMinPixelOffset)
                    minPixelOffsetReached = true;
            }

            if (minPixelOffsetReached == true)
            {
                var anchorPos = rectTransform.anchoredPosition;
                anchorPos.x += eventData.delta.x / canvas.scaleFactor;
                rectTransform.anchoredPosition = anchorPos;
                OnMove();
                UpdateSiblingIndex();
            }
        }

        /// <summary>
        /// Defaults to the end of the container. It then takes the first eligible child whose x
        /// plus centerOffset lies right of this element's x. halfOfWidth is added on both sides, so
        /// only x and centerOffset decide. For example, with width 100 and relativeCenterOffset
        /// 0.2, centerOffset is 20. Against a child at x 300, an element at 290 takes that child's
        /// index i, while one at 270 (below 280) takes i - 1 unless i is 0.
        /// </summary>
        void UpdateSiblingIndex()
        {
            int newSiblingIndex = dropSlotContainer.childCount;
            float halfOfWidth = rectTransform.rect.width / 2;
            float centerOffset = rectTransform.rect.width * relativeCenterOffset;


            for (int i = 0; i < dropSlotContainer.childCount; i++)
            {
                // When the check is enabled, a child is considered only if its y position exceeds
                // xPositionToCheckIfGreater.
                if (checkXPositionForValidDrag == false || dropSlotContainer.GetChild(i).position.y > xPositionToCheckIfGreater)
                {
                    if (transform.position.x + halfOfWidth < dropSlotContainer.GetChild(i).position.x + halfOfWidth + centerOffset)
                    {
                        newSiblingIndex = i;
                        if (transform.position.x + halfOfWidth < dropSlotContainer.GetChild(i).position.x + halfOfWidth - centerOffset && newSiblingIndex > 0)
                            newSiblingIndex--;
                        break;
                    }
                }

            }

            SetSiblingIndex(newSiblingIndex);
        }

        /// <summary>
        /// Both indices are set to the same value so the element and its slot keep the same order
        /// in their respective parents.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            transform.SetSiblingIndex(index);
            dropSlot.transform.SetSiblingIndex(index);
        }


        public void OnEndDrag(PointerEventData eventData)
        {
            minPixelOffsetReached = false;
            OnEndMove();
        }


        public void OnPointerDown(PointerEventData eventData)
        {

        }

        public void OnDrop(PointerEventData eventData)
        {

        }

        /// <summary>
        /// Returns the sine of xPos / radiusC; for example, xPos 0 gives 0.
        /// </summary>
        public float Position2Angle(float radiusC, float xPos)
        {
            return Mathf.Sin(xPos / radiusC);
        }
    }

}
