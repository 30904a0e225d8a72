/*
 * Each ActivateContent call first raises onDeactivateImmediate, even when activating, then runs
 * the base Panel activation. On deactivation it then invokes one stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace TerraScape.UI
{
    public class TabPanel : Panel
    {
        private Action deactivateCallback = null;

        [SerializeField] public UnityEvent onDeactivateImmediate;

        /// <summary>
        /// Assignment replaces the callback, so only the last one registered runs.
        /// </summary>
        public void AddDeactivateCallback(Action callback)
        {
            deactivateCallback = callback;
        }

        public override void ActivateContent(bool activate = true, Action callback = null, bool tryUseHook = true)
        {
            onDeactivateImmediate?.Invoke();
            base.ActivateContent(activate, callback, tryUseHook);
            if (!activate)
            {
                deactivateCallback?.Invoke();
            }
        }

    }
}
