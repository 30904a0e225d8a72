/*
 * Copies the inspector threshold onto the sibling Image's alpha hit-test threshold in Start, so
 * clicks on pixels below that alpha pass through.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    [RequireComponent(typeof(Image))]
    public class ImageAlphaThreshholdSettings : MonoBehaviour
    {
        [Header("Image MUST me read/write enabled !!")]
        [SerializeField]
        [Tooltip("Specifies the minimum alpha a pixel must have for the event to considered a \"hit\" on the Image.")]
        private float alphaHitTestThreshhold = 1f;

        private void Start()
        {
            this.GetComponent<Image>().alphaHitTestMinimumThreshold = this.alphaHitTestThreshhold;
        }
    }
}
