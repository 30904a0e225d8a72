/*
 * Hover area that records whether it is hovered and forwards each change to onHoverChanges,
 * passing the pointer position or zero when there is no event data. CardButton subscribes its
 * ShowInfo to it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class CardInfoHoverable : Hoverable<Button>
    {
        public bool isHovered { get; private set; }
        public bool PointerHover => pointerHover;

        public Action<bool, Vector3, bool> onHoverChanges;

        protected override void OnHover(bool hover, PointerEventData eventData, bool isGamepadHoverEmulation = false)
        {
            isHovered = hover;

            Vector3 position = eventData != null ? eventData.position : Vector3.zero;
            onHoverChanges?.Invoke(hover, position, isGamepadHoverEmulation);
        }
    }
}
