/*
 * Adds UnityEvents to panel hover handling that are raised on global left mouse button down and
 * up, subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TerraScape.UI
{
	public class PanelHandle : PanelHover
	{
        [SerializeField] UnityEvent onMouseDown;
        [SerializeField] UnityEvent onMouseUp;


        private void Start()
        {
            Gameplay.PlayerInput.onLeftMouseButtonDown += TriggerOnMouseDown;
            Gameplay.PlayerInput.onLeftMouseButtonUp += TriggerOnMouseUp;
        }

        private void OnDestroy()
        {
            Gameplay.PlayerInput.onLeftMouseButtonDown -= TriggerOnMouseDown;
            Gameplay.PlayerInput.onLeftMouseButtonUp -= TriggerOnMouseUp;
        }


        /// <summary>
        /// Fires on any left click, wherever the pointer is, because the handler does not check
        /// hover state.
        /// </summary>
        private void TriggerOnMouseDown()
        {
            onMouseDown?.Invoke();
        }

        private void TriggerOnMouseUp()
        {
            onMouseUp?.Invoke();
        }

    }
}
