/*
 * Disables directional navigation for all Selectables under this object while it is enabled, then
 * restores the saved settings when it is disabled. Awake gathers the Selectables once, between
 * Panel.SetSubPanelState(false) and (true) calls when a Panel is present, and blocks them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class NavigationBlocker : MonoBehaviour
    {
        private UnityEngine.UI.Selectable[] selectables;
        private Navigation[] navigations;
        private void Awake()
        {
            var panel = GetComponent<Panel>();
            if (panel != null)
            {
                panel.SetSubPanelState(false);
            }

            selectables = GetComponentsInChildren<UnityEngine.UI.Selectable>();
            // Parallel to selectables. Entries whose mode was already None keep the default
            // struct, which OnDisable writes back.
            navigations = new Navigation[selectables.Length];
            var startNavigation = Navigation.defaultNavigation;
            startNavigation.mode = Navigation.Mode.None;
            for (int i = 0; i < selectables.Length; i++)
            {
                if (selectables[i].navigation.mode != Navigation.Mode.None)
                {
                    navigations[i] = selectables[i].navigation;
                    selectables[i].navigation = startNavigation;
                }
            }

            if (panel != null)
            {
                panel.SetSubPanelState(true);
            }
        }

        /// <summary>
        /// Re-saves and blocks any Selectable whose navigation was restored since the last block.
        /// Destroyed entries are skipped.
        /// </summary>
        private void OnEnable()
        {
            var blockedNavigation = Navigation.defaultNavigation;
            blockedNavigation.mode = Navigation.Mode.None;
            for (int i = 0; i < selectables.Length; i++)
            {
                if (selectables[i] != null && selectables[i].navigation.mode != Navigation.Mode.None)
                {
                    navigations[i] = selectables[i].navigation;
                    selectables[i].navigation = blockedNavigation;
                }
            }
        }

        /// <summary>
        /// Restores every saved Navigation by array position, skipping destroyed Selectables.
        /// </summary>
        private void OnDisable()
        {
            for (int i = 0; i < selectables.Length; i++)
            {
                if(selectables[i] == null)
                {
                    continue;
                }
                selectables[i].navigation = navigations[i];
            }
        }
    }
}
