/*
 * A cell element that shows and hides by setting its canvas group's alpha to 1 or 0 instead of
 * switching its GameObject on or off.
 */
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class UIOverlayCanvasGroupElement : UIOverlayCellElement
    {
        [SerializeField]
        private CanvasGroup canvasGroup;
        public override void Show(bool state)
        {
            // isActive is true after Initialize, so the Show(false) call at the end of Initialize
            // really does set alpha to 0.
            if(state == isActive)
            {
                return;
            }

            isActive = state;
            canvasGroup.alpha = state ? 1 : 0;
        }

        public override void SetTempState(bool state)
        {
            // Changes only the alpha and leaves isActive alone, so RestoreState can put the
            // element back as it was.
            canvasGroup.alpha = state ? 1 : 0;
        }

        public override void RestoreState()
        {
            canvasGroup.alpha = (isActive ? 1 : 0);
        }
    }
}
