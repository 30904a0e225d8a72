/*
 * Base for UI elements that keep a placeholder DropSlot in a separate layout container and move
 * onto it. Intialize must run first: it caches the CanvasGroup, the parent RectTransform and the
 * root Canvas, and creates the slot. Reordering moves the slot, rebuilds the layout to read the
 * slot's new position and tweens the element there with DOTween. OnBeginMove and OnEndMove bracket
 * each move by dimming the element and disabling, then re-enabling, interaction.
 */
using System;
using DG.Tweening;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Movable : MonoBehaviour
    {
        [SerializeField] protected DropSlot dropSlotPrefab;

        [SerializeField] [Range(0f, 1f)] [UnityEngine.Serialization.FormerlySerializedAs("alphaOnDrag")] protected float alphaOnMove = 0.7f;        // idle alpha is 1
        [SerializeField] [Range(0f, 1f)] protected float alphaOnCorrect = 0.5f;
        [SerializeField] [Range(0f, 1f)] protected float relativeCenterOffset = 0.2f;
        [SerializeField] protected float childPositionLerpSpeed = 1f;
        [SerializeField] protected bool blockRaycastOnDrag = true;
        [SerializeField] private float moveDuration = 0.5f;
        public bool shouldUpdatePosition = true;


        public DropSlot dropSlot { get; protected set; }

        public int currentIndex { get; private set; }

        protected CanvasGroup canvasGroup;
        protected RectTransform rectTransform;            // this script is required by Draggable

        protected RectTransform parentTransform;          // parent of this game object (can be any)
        protected Canvas canvas; // "hardly be null"

        protected RectTransform dropSlotContainer;

        protected float originalAlpha;

        protected bool isMoving;


        /// <summary>
        /// The slot lives in another container, so it would outlive the element unless destroyed
        /// here.
        /// </summary>
        protected void OnDestroy()
        {
            if (dropSlot != null)
                Destroy(dropSlot.gameObject);
        }


        /// <summary>
        /// Requires a CanvasGroup on this object, a RectTransform parent and a Canvas on the root
        /// object, or the lookups yield null.
        /// </summary>
        public void Intialize(RectTransform dropSlotContainer)
        {
            canvasGroup = GetComponent<CanvasGroup>();
            rectTransform = GetComponent<RectTransform>();
            parentTransform = transform.parent.GetComponent<RectTransform>();
            canvas = transform.root.GetComponent<Canvas>();
            originalAlpha = canvasGroup.alpha;
            this.dropSlotContainer = dropSlotContainer;
            CreateDropSlot();
        }

        /// <summary>
        /// The slot takes the element's own sibling index, so a row of Movables created in order
        /// mirrors its order in the slot container. Layout is rebuilt before and after so positions
        /// read inside SetMovable and later are current.
        /// </summary>
        public void CreateDropSlot()
        {
            Helper.ForceRebuildLayout(dropSlotContainer);

            dropSlot = Instantiate(dropSlotPrefab, dropSlotContainer);
            currentIndex = transform.GetSiblingIndex();
            dropSlot.transform.SetSiblingIndex(currentIndex);
            dropSlot.SetMovable(this, dropSlotContainer);

            Helper.ForceRebuildLayout(dropSlotContainer);
        }


        public void OnBeginMove()
        {
            isMoving = true;
            canvasGroup.alpha = alphaOnMove;            // Semitransparent
            canvasGroup.interactable = false;           // It wont get interacted by another gameobject 
            canvasGroup.blocksRaycasts = blockRaycastOnDrag;
            canvasGroup.interactable = false;
            // Moving to the last index makes the element draw above its siblings while it moves.
            transform.SetSiblingIndex(parentTransform.childCount);         // Since its being dragged into another object, the Canvas calculates drawing order by Index.
        }


        /// <summary>
        /// Does nothing when shouldUpdatePosition is off or the index is unchanged. currentIndex is
        /// updated immediately, before the tween ends, and onMoveFinished runs before OnEndMove
        /// restores the CanvasGroup.
        /// </summary>
        public void MoveToSiblingIndex(int index, bool changeAlpha = false, Action<int> onMoveFinished = null)
        {
            if (shouldUpdatePosition && currentIndex != index)
            {
                dropSlot.transform.SetSiblingIndex(index);
                // The layout must be rebuilt after reordering the slot, or its position still
                // reflects the old index.
                Helper.ForceRebuildLayout(dropSlotContainer);

                var position = dropSlot.transform.position;
                OnBeginMove();
                
                currentIndex = index;
                if (changeAlpha)
                {
                    canvasGroup.alpha = alphaOnCorrect;
                }

                transform.DOMove(position, moveDuration).OnComplete(() =>
                {
                    onMoveFinished?.Invoke(index);
                    OnEndMove();

                });
            }
        }

        public void SetPositionDropSlotPosition()
        {
            Helper.ForceRebuildLayout(dropSlotContainer);           // ensure dropslot ui has applied layout, otherwise it returns 0,0,0
            transform.position = dropSlot.transform.position;
        }


        public void OnMove()
        {

        }

        /// <summary>
        /// Alpha is set to originalAlpha and then overwritten, so a finished move always leaves
        /// alpha at 1.
        /// </summary>
        public void OnEndMove()
        {
            isMoving = false;
            canvasGroup.alpha = originalAlpha;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;
            canvasGroup.alpha = 1f;           // Return Alpha color to 1
        }
    }
}
