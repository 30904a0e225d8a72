/*
 * A sprite toggle button bound to a MapOverlay. Each toggle runs the base toggle and then flips
 * the overlay, so Initialize must come before the first toggle.
 */
using TerraScape.Gameplay;

namespace TerraScape.UI
{
    public class UIOverlayToggle : UISpriteToggleButton
    {
        protected MapOverlay mapOverlay;

        public void Initialize(MapOverlay mapOverlay)
        {
            this.mapOverlay = mapOverlay;
        }

        public override void OnToggle()
        {
            base.OnToggle();
            mapOverlay.ToggleOverlay();
        }
    }
}
