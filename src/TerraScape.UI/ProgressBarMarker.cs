/*
 * Controls one marker on a progress bar: its position on a radial layout, the sprite and color of
 * its main image, and the color of its background. Each setter checks that its target is assigned
 * before writing, so markers built without an image, a background or a radial layout accept the
 * calls and do nothing.
 */
using MyBox;
using UnityEngine;
using UnityEngine.UI;
using TerraScape.Utilities;

namespace TerraScape.UI
{
    public class ProgressBarMarker : MonoBehaviour
    {
        [SerializeField, ConditionalField(nameof(useRadialLayout))] private RadialLayout radialLayout;
        [SerializeField] private bool useRadialLayout = true;

        [SerializeField] public RectTransform rectTransform;
        [SerializeField] public Image image;
        [SerializeField] public Image background;
        [SerializeField] public TooltipTrigger tooltipTrigger;

        /// <summary>
        /// The layout's start angle is set to twice MaxAngleOffset scaled by the fraction. For
        /// example, with MaxAngleOffset 45 and 0.5, the start angle is 45; with 1.0, it is 90.
        /// </summary>
        public void SetRadialPercentage(float normalizedPercentage)
        {
            // Does nothing when radial placement is switched off or no layout is assigned.
            if (useRadialLayout && radialLayout != null)
            {
                float angleOffset = radialLayout.MaxAngleOffset * 2 * normalizedPercentage;
                radialLayout.SetStartAngle(angleOffset);
            }
        }

        public void SetImageSprite(Sprite sprite)
        {
            if (image != null)
            {
                image.sprite = sprite;
            }
        }

        public void SetImageColor(Color color)
        {
            if (image != null)
            {
                image.color = color;
            }
        }

        public void SetImageSpriteAndColor(Sprite sprite, Color color)
        {
            if (image != null)
            {
                image.sprite = sprite;
                image.color = color;
            }
        }

        public void SetBackgroundColor(Color color)
        {
            if (background != null)
            {
                background.color = color;
            }
        }
    }
}
