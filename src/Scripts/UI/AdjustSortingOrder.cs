/*
 * Raises a UI element above its siblings while it is hovered or selected, and drops it back
 * afterwards. Pointer enter and select add a Canvas with override sorting plus a GraphicRaycaster,
 * and pointer exit and deselect remove them. Each trigger can be switched off on its own. Both
 * triggers share the hasCanvas flag, so the second trigger does not add a second canvas, and
 * whichever exit or deselect comes first removes it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TerraScape.UI
{
    /// <summary>
    /// Creates overriding canvas for a given game object according to whether PointerEnter or Selection is swicthed on/off.
    /// </summary>
    public class AdjustSortingOrder : MonoBehaviour, IPointerEnterHandler, ISelectHandler, IPointerExitHandler, IDeselectHandler
    {
        /// <summary>
        /// Sorting order given to the added canvas; a higher value draws above other canvases in
        /// the same sorting layer.
        /// </summary>
        [SerializeField]
        private int sortingOrder = 3;
        [SerializeField]
        private bool onPointer = true;
        [SerializeField]
        private bool onSelection = true;

        /// <summary>
        /// True only while this component owns the added Canvas and raycaster; RemoveSorter acts
        /// only when it is set.
        /// </summary>
        private bool hasCanvas = false;
        private Canvas childCanvas = null;
        private GraphicRaycaster graphicRaycaster = null;

        public int SortingOrder
        {
            get { return sortingOrder; }
            // Changing this after CreateSorter does not touch a canvas that is already live; the
            // new order applies from the next CreateSorter.
            set { sortingOrder = value; }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!onPointer)
            {
                return;
            }

            CreateSorter();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!onPointer)
            {
                return;
            }

            RemoveSorter();
        }

        public void OnSelect(BaseEventData eventData)
        {
            if (!onSelection)
            {
                return;
            }

            CreateSorter();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if (!onSelection)
            {
                return;
            }

            RemoveSorter();
        }


        public void CreateSorter()
        {
            if (hasCanvas)
            {
                return;
            }

            // A Canvas already on the object is left alone, and hasCanvas stays false, so
            // RemoveSorter can never destroy a canvas this component did not add.
            if (gameObject.GetComponent<Canvas>() != null)
            {
                return;
            }

            childCanvas = gameObject.AddComponent<Canvas>();
            childCanvas.overrideSorting = true;
            childCanvas.sortingOrder = sortingOrder;
            // A nested Canvas needs its own raycaster, or its graphics stop receiving pointer
            // events, including the exit that removes it.
            graphicRaycaster = gameObject.AddComponent<GraphicRaycaster>();
            hasCanvas = true;
        }

        public void RemoveSorter()
        {
            if (!hasCanvas)
            {
                return;
            }

            // Destroy only takes effect at the end of the frame, so override sorting is turned off
            // first to drop the element back at once.
            childCanvas.overrideSorting = false;
            // The raycaster goes before the canvas because GraphicRaycaster requires a Canvas on
            // the same object.
            Destroy(graphicRaycaster);
            Destroy(childCanvas);
            hasCanvas = false;
        }
    }
}
