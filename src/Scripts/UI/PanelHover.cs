/*
 * Raises one UnityEvent with true when the pointer enters the panel and another with false when it
 * leaves, so both can drive a bool setter.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TerraScape.UI
{
    public class PanelHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] UnityEvent<bool> onPanelEnter;
        [SerializeField] UnityEvent<bool> onPanelExit;

        public void OnPointerEnter(PointerEventData eventData)
        {
            onPanelEnter?.Invoke(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onPanelExit?.Invoke(false);
        }
    }
}
