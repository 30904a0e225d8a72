/*
 * Tracks whether the pointer is currently over this UI element, setting the flag on pointer enter
 * and clearing it on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TerraScape.UI
{
	public class OnUIElementState : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
        public bool OnElement { get; private set; } = false;

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnElement = true;
        }


        public void OnPointerExit(PointerEventData eventData)
        {
            OnElement = false;
        }
    }
}
