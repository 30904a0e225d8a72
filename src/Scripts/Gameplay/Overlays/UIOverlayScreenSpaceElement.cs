/*
 * Inherits the canvas-group alpha show and hide behaviour unchanged.
 */
namespace TerraScape.Gameplay
{
    public class UIOverlayScreenSpaceElement : UIOverlayCanvasGroupElement
    {

    }
}
