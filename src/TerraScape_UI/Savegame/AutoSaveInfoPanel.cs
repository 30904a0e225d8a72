/*
 * Shows a panel that hides itself again a set number of seconds after each activation, using a
 * coroutine.
 */
using System;
using System.Collections;
using TerraScape.UI;
using UnityEngine;

namespace TerraScape.Save
{
    public class AutoSaveInfoPanel : Panel
    {
        [SerializeField]
        private float showSeconds = 3f;

        public override void ActivateContent(bool activate = true, Action callback = null, bool tryUseHook = true)
        {
            base.ActivateContent(activate, callback, tryUseHook);
            if (activate)
            {
                StartCoroutine(HideDelayed(showSeconds));
            }
        }

        private IEnumerator HideDelayed(float delaySec)
        {
            yield return new WaitForSeconds(delaySec);
            // Passing false skips the activate branch, so hiding starts no further timer.
            ActivateContent(false);
        }
    }
}
