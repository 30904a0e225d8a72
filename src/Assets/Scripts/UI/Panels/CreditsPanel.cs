/*
 * Declares a tab panel with no behaviour beyond what TabPanel provides.
 */
using UnityEngine;
using TerraScape.Gameplay;

namespace TerraScape.UI
{
    public class CreditsPanel : TabPanel
    {
    }
}
