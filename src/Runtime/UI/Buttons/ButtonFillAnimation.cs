/*
 * Fills an image while the pointer stays over it, advancing a 0 to 100 value by speed per second.
 * Leaving resets both the value and the fill to empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class ButtonFillAnimation : MonoBehaviour
    {
        public Image image;

        private float currentValue;
        public float speed;

        private bool pointerStay;

        private void Update()
        {
            if (pointerStay)
            {
                // The check comes before the add, so the value can overshoot 100 by one frame's
                // step; Unity clamps fillAmount to 0 to 1.
                if (currentValue < 100)
                {
                    currentValue += speed * Time.deltaTime;
                }
                    
                image.fillAmount = currentValue / 100;
            }
        }

        public void PointerEnter()
        {
            pointerStay = true;
        }

        public void PointerLeft()
        {
            pointerStay = false;
            image.fillAmount = 0;
            currentValue = 0;
        }
    }
}
