/*
 * Keeps a CanvasScaler's scale factor equal to the resolution-dependent factor computed by
 * GraphicSettings. It listens to that class's static change event from Start until OnDestroy. Only
 * canvases set to Constant Pixel Size mode are changed, and every other scale mode is left alone.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Settings
{
    [RequireComponent(typeof(CanvasScaler))]
    public class ResolutionDependentCanvasScaler : MonoBehaviour
    {
        /// <summary>
        /// When false, the canvas keeps its own factor until the next broadcast, such as after a
        /// screen size or resolution change.
        /// </summary>
        [SerializeField] bool setResolutionDependentScaleFactorAtStart = false;

        CanvasScaler canvasScaler;
        /// <summary>
        /// The component is looked up on first use and then cached. RequireComponent guarantees it
        /// exists.
        /// </summary>
        CanvasScaler CanvasScaler
        {
            get
            {
                if(canvasScaler == null)
                {
                    canvasScaler = GetComponent<CanvasScaler>();
                }
                return canvasScaler;
            }
        }

        private void Start()
        {
            // Because subscription happens only in Start, broadcasts raised before then, such as
            // the one from GraphicSettings.Awake, are missed. The option below copies the stored
            // static value to cover that gap.
            GraphicSettings.onResolutionDependentCanvasScaleFactorChanged += SetResolutionDependentScaleFactor;
            if (setResolutionDependentScaleFactorAtStart)
            {
                UpdateResolutionDependentScaleFactor();
            }
        }

        private void OnDestroy()
        {
            // Unsubscribing prevents the static delegate from calling back into a destroyed
            // component.
            GraphicSettings.onResolutionDependentCanvasScaleFactorChanged -= SetResolutionDependentScaleFactor;
        }

        void SetResolutionDependentScaleFactor(float scaleFactor)
        {
            if (CanvasScaler.uiScaleMode == CanvasScaler.ScaleMode.ConstantPixelSize)
            {
                CanvasScaler.scaleFactor = scaleFactor;
            }
        }

        public void UpdateResolutionDependentScaleFactor()
        {
            if (CanvasScaler.uiScaleMode == CanvasScaler.ScaleMode.ConstantPixelSize)
            {
                CanvasScaler.scaleFactor = GraphicSettings.currentResolutionDependentCanvasScaleFactor;
            }
        }
    }
}
