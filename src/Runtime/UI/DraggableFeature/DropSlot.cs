/*
 * Placeholder that holds a Movable's place in a layout container. SetMovable rebuilds the layout
 * first so the slot's position is valid, then moves the movable onto it and gives it the slot's
 * size.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace TerraScape.UI
{

    [RequireComponent(typeof(RectTransform))]
    public class DropSlot : MonoBehaviour, IDropHandler, IPointerDownHandler
    {
        public RectTransform rectTransform { get; private set; }

        public void SetMovable(Movable movable, RectTransform parentContainer)
        {
            this.movable = movable;
            this.parentContainer = parentContainer;
            name = movable.name + "_Dummy";
            rectTransform = GetComponent<RectTransform>();
            Utilities.Helper.ForceRebuildLayout(this.parentContainer);          // ensure rectTransform has applied layout, otherwise it returns 0,0,0
            this.movable.transform.position = transform.position;
            this.movable.GetComponent<RectTransform>().sizeDelta = rectTransform.sizeDelta;
        }

        private Movable movable;
        private RectTransform parentContainer;

        public void OnDrop(PointerEventData eventData)
        {

        }

        public void OnPointerDown(PointerEventData eventData)
        {

        }
    }

}
