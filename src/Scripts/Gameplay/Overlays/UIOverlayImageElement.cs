/*
 * A cell element that shows and hides by setting the alpha of its current image, without ever
 * deactivating the GameObject. It writes the color only when it differs from the current one at
 * three-decimal precision.
 */
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class UIOverlayImageElement : UIOverlayCellElement
    {
        public override void Show(bool state)
        {
            var prev = images[childIndex].color;
            Color current = images[childIndex].color;
            current.a = state ? (1f) : (0f);
            if (!IsEqualTo(current, prev))
                images[childIndex].color = current;
        }

        public override void Show(bool state, Color color)
        {
            var prev = images[childIndex].color;
            // Hiding forces alpha to 0, while showing keeps the caller's alpha as given.
            color.a = state ? (color.a) : (0f);
            if (!IsEqualTo(color, prev))
                images[childIndex].color = color;
        }

        public bool IsEqualTo(Color me, Color other)
        {
            // Each channel is truncated to thousandths before comparing. So 0.5004 and 0.5009 both
            // become 500 and count as equal, while 0.499 and 0.5 do not.
            return  (int)(me.r * 1000) == (int)(other.r  * 1000) &&
                    (int)(me.g * 1000) == (int)(other.g  * 1000) &&
                    (int)(me.b * 1000) == (int)(other.b  * 1000) && 
                    (int)(me.a * 1000) == (int)(other.a  * 1000);
        }
    }
}
