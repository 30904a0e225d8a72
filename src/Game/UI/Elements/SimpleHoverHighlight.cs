/*
 * Swaps an Image's color to a highlight color while the pointer is over it, and back to the color
 * it had when first enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class SimpleHoverHighlight : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Color highlightColor = Color.white;
        private                  Image image;
        private                  Color defaultColor = Color.white;

        private void OnEnable()
        {
            // The default color is read only on the first enable, so later color changes made
            // elsewhere are undone on pointer exit.
            if (image == null)
            {
                image        = GetComponent<Image>();
                defaultColor = image.color;
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            image.color = highlightColor;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            image.color = defaultColor;
        }
    }
}
