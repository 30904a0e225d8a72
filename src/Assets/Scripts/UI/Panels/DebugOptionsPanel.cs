/*
 * Stores a debug flag in PlayerPrefs as 1 or 0 and reads it back statically, so code can check it
 * without a panel instance; the panel hides its content on Start.
 */
using UnityEngine;
using UnityEngine.UI;
using TerraScape.Gameplay;

namespace TerraScape.UI
{
    public class DebugOptionsPanel : Panel
    {
        [SerializeField] private Toggle wfcToggle; 

        public static string playerPrefString_debug_useWfc = "debug_useWFC";

        public override void Start()
        {
            base.Start();

            SetContentActive(false);
        }

        private void ToggleWFC(bool value)
        {
            PlayerPrefs.SetInt(playerPrefString_debug_useWfc, value ? 1 : 0);
        }

        public static bool GetToggledWFC()
        {
            // Any stored value above zero counts as on; a missing key reads as 0, so the default
            // is off.
            if(PlayerPrefs.GetInt(playerPrefString_debug_useWfc, 0) > 0)
            {
                return true;
            }

            return false;
        }
    }
}
