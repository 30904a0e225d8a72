// Stand-in for the Input System's InputActionRebindingExtensions (Unity Input System): an interactive rebinding that waits for the next pressed
// control, which it takes from the actions.
using System;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            return new RebindingOperation(action, bindingIndex);
        }

        public sealed class RebindingOperation : IDisposable
        {
            internal static RebindingOperation s_Active;
            private readonly InputAction m_Action;
            private readonly int m_BindingIndex;
            private string m_CancelPath;
            private Action<RebindingOperation> m_OnComplete;
            private Action<RebindingOperation> m_OnCancel;

            internal RebindingOperation(InputAction action, int bindingIndex)
            {
                m_Action = action;
                m_BindingIndex = bindingIndex;
            }

            public RebindingOperation WithCancelingThrough(string binding)
            {
                m_CancelPath = binding;
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                m_OnComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                m_OnCancel = callback;
                return this;
            }

            public RebindingOperation Start()
            {
                s_Active?.Cancel();
                s_Active = this;
                return this;
            }

            public void Cancel()
            {
                if (s_Active != this)
                {
                    return;
                }
                s_Active = null;
                m_OnCancel?.Invoke(this);
            }

            public void Dispose()
            {
                if (s_Active == this)
                {
                    s_Active = null;
                }
            }

            /// <summary>
            /// A pressed button or key ends the rebinding: the cancel control cancels it, another one becomes the binding's override.
            /// Returns whether it took the control, which then reaches no action (the rebinding suppresses the events it matches).
            /// </summary>
            internal bool OnControlChanged(InputControl control)
            {
                if (!(control is ButtonControl) || control.EvaluateMagnitude() < 0.5f)
                {
                    return false;
                }
                if (m_CancelPath != null && InputControlPath.Matches(m_CancelPath, control))
                {
                    Cancel();
                    return true;
                }
                s_Active = null;
                int index = m_Action.m_ActionMap.BindingIndicesOf(m_Action)[m_BindingIndex];
                InputBinding binding = m_Action.m_ActionMap.m_Bindings[index];
                binding.overridePath = "<" + (control.device is Gamepad ? "Gamepad" : control.device.layout) + ">/" + control.name;
                m_Action.m_ActionMap.ApplyBindingOverride(index, binding);
                m_OnComplete?.Invoke(this);
                return true;
            }
        }
    }
}
