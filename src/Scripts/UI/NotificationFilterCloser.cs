/*
 * On Hide, deactivates this object only when the pointer is neither over it, as tracked by pointer
 * enter and exit events, nor over any listed OnUIElementState element.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TerraScape.UI
{
    public class NotificationFilterCloser : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] List<OnUIElementState> onUIElementStates;

        bool onElement;

        public void OnPointerEnter(PointerEventData eventData)
        {
            onElement = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onElement = false;
        }

        /// <summary>
        /// With an empty list, only this object's own hover is checked.
        /// </summary>
        public void Hide()
        {
            for (int i = 0; i < onUIElementStates.Count; i++)
            {
                if (onUIElementStates[i].OnElement)
                {
                    return;
                }
            }

            if (!onElement)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
