/*
 * Concrete Hoverable for a Button whose OnHover does nothing, leaving only the inspector events
 * and the forwarding of pointer events.
 */
using TerraScape.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TerraScape.UI
{
    [RequireComponent(typeof(Button))]
    public class GenericHoverable : Hoverable<Button>
    {
        protected override void OnHover(bool hover, PointerEventData eventData, bool isGamepadHoverEmulation = false)
        {
        }
    }
}
