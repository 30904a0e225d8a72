/*
 * On Windows, this reads whether the user has swapped the primary and secondary mouse buttons in
 * the system settings. When unityInvert is set, it mirrors that swap into the Input System by
 * overriding left/right mouse button bindings in every action map. Otherwise it only records the
 * swap in PlayerInput.MouseButtonSwapped. Initialize is the entry point: it first clears earlier
 * mouse overrides through Restore, then applies Swap. Both act on the action asset of the Input
 * System PlayerInput component on the same GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using System.Runtime.InteropServices;

namespace TerraScape.Gameplay
{
    public class MouseButtonSwap : MonoBehaviour
    {
        [SerializeField, Tooltip("Inverts the unity inputs. If false only sets if buttons are swapped.")]
        bool unityInvert;

        private static string LMBPath = "<Mouse>/leftButton", RMBPath = "<Mouse>/rightButton";

        /// <summary>
        /// The GetSystemMetrics index for the swapped-buttons setting. The code treats a result of
        /// 1 as swapped.
        /// </summary>
        private const int SM_SWAPBUTTON = 23;

        /// <summary>
        /// Calls into the Windows user32 library, so this only resolves on Windows.
        /// </summary>
        [DllImport("User32.dll")]
        static extern Int32 GetSystemMetrics(Int32 index);

        public void Initialize()
        {
            if (unityInvert)
            {
                // Restore runs first because Swap skips any binding that already has an override.
                // Leftover mouse overrides would otherwise stay as they are.
                Restore();
                if (GetSystemMetrics(SM_SWAPBUTTON) == 1)
                {
                    Swap();
                }
            }
            else
            {
                if (GetSystemMetrics(SM_SWAPBUTTON) == 1)
                {
                    // The flag is only ever set to true here; it is never cleared when the buttons
                    // are not swapped.
                    PlayerInput.MouseButtonSwapped = true;
                }
            }
        }

        // Removes the mouse button binding overrides for all Action Maps that contain RMB or LMB
        public void Restore()
        {
            Debug.LogFormat("INPUT MOUSE BUTTONS: Restore");
            // The full type name selects the Input System component, as opposed to the PlayerInput
            // type that holds MouseButtonSwapped.
            foreach (InputActionMap map in GetComponent<UnityEngine.InputSystem.PlayerInput>().actions.actionMaps)
            {
                ReadOnlyArray<InputBinding> bindings = map.bindings;
                for (int i = 0; i < bindings.Count; i++)
                {
                    // Only overrides that point at a mouse button are removed. Overrides pointing
                    // at other controls are kept.
                    if (bindings[i].hasOverrides && (bindings[i].overridePath == LMBPath || bindings[i].overridePath == RMBPath))
                    {
                        RemoveBinding(map, bindings[i]);
                    }
                }
            }
        }
        // Finds all binding paths LMB and RMB then switches them if there is no override.
        public void Swap()
        {
            Debug.LogFormat("INPUT MOUSE BUTTONS: Swap mouse buttons");
            foreach (InputActionMap map in GetComponent<UnityEngine.InputSystem.PlayerInput>().actions.actionMaps)
            {
                ReadOnlyArray<InputBinding> bindings = map.bindings;
                for (int i = 0; i < bindings.Count; i++)
                {
                    // effectivePath is the override if one exists. Since overridden bindings are
                    // skipped, this compares the base path. For example, a binding on
                    // "<Mouse>/leftButton" gets an override to "<Mouse>/rightButton".
                    if (bindings[i].effectivePath == LMBPath && !bindings[i].hasOverrides)
                    {
                        map.ApplyBindingOverride(i, new InputBinding() { overridePath = RMBPath });
                    }
                    else if (bindings[i].effectivePath == RMBPath && !bindings[i].hasOverrides)
                    {
                        map.ApplyBindingOverride(i, new InputBinding() { overridePath = LMBPath });
                    }
                }
            }
        }

        // For UI action bindings RemoveAllBindingOverrides(). Otherwise only remove the binding override.
        private void RemoveBinding(InputActionMap map, InputBinding inputBinding)
        {
            // In the map named "UI", every override on the binding's action is removed. In other
            // maps, only the override matching this binding is removed.
            if (map.name == "UI")
            {
                map.FindAction(inputBinding.action).RemoveAllBindingOverrides();
            }
            else
            {
                map.FindAction(inputBinding.action).RemoveBindingOverride(inputBinding);
            }
        }
    }
}
