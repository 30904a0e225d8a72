/*
 * Grid overlay that inherits the material fade of MaterialOverlay unchanged.
 */
using TerraScape;
using TerraScape.Map;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Gameplay
{
    public class CliffOverlay : MaterialOverlay
    {
    }
}
