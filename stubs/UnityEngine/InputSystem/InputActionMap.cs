// Stand-in for the Input System's InputActionMap (Unity Input System): a named set of actions and their bindings.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public sealed class InputActionMap
    {
        internal readonly List<InputAction> m_Actions = new List<InputAction>();
        internal readonly List<InputBinding> m_Bindings = new List<InputBinding>();

        public InputActionMap(string name = null)
        {
            this.name = name;
            id = Guid.NewGuid();
        }

        public string name { get; }

        public Guid id { get; internal set; }

        public InputActionAsset asset { get; internal set; }

        public ReadOnlyArray<InputAction> actions
        {
            get { return m_Actions.ToArray(); }
        }

        public ReadOnlyArray<InputBinding> bindings
        {
            get { return m_Bindings.ToArray(); }
        }

        public bool enabled
        {
            get { return m_Actions.Exists(a => a.enabled); }
        }

        public void Enable()
        {
            foreach (InputAction action in m_Actions.ToArray())
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputAction action in m_Actions.ToArray())
            {
                action.Disable();
            }
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            foreach (InputAction action in m_Actions)
            {
                if (string.Equals(action.name, actionNameOrId, StringComparison.OrdinalIgnoreCase) || action.id.ToString() == actionNameOrId)
                {
                    return action;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException("No action '" + actionNameOrId + "' in map '" + name + "'");
            }
            return null;
        }

        public InputAction AddAction(string name, InputActionType type = default(InputActionType), string binding = null,
            string interactions = null, string processors = null, string groups = null, string expectedControlType = null)
        {
            return AddAction(name, type, Guid.NewGuid(), binding, interactions, processors, groups, expectedControlType);
        }

        internal InputAction AddAction(string name, InputActionType type, Guid id, string binding, string interactions,
            string processors, string groups, string expectedControlType)
        {
            InputAction action = new InputAction(this, name, type, id);
            action.interactions = interactions;
            action.processors = processors;
            action.expectedControlType = expectedControlType;
            m_Actions.Add(action);
            if (binding != null)
            {
                action.AddBinding(binding, null, null, groups);
            }
            if (enabled || (asset != null && asset.enabled))
            {
                action.Enable();
            }
            return action;
        }

        public void ApplyBindingOverride(int bindingIndex, InputBinding bindingOverride)
        {
            InputBinding binding = m_Bindings[bindingIndex];
            binding.overridePath = bindingOverride.overridePath;
            binding.overrideInteractions = bindingOverride.overrideInteractions;
            m_Bindings[bindingIndex] = binding;
        }

        public void RemoveAllBindingOverrides()
        {
            for (int i = 0; i < m_Bindings.Count; i++)
            {
                ClearOverride(i);
            }
        }

        internal void ClearOverride(int bindingIndex)
        {
            InputBinding binding = m_Bindings[bindingIndex];
            binding.overridePath = null;
            binding.overrideInteractions = null;
            m_Bindings[bindingIndex] = binding;
        }

        internal List<int> BindingIndicesOf(InputAction action)
        {
            List<int> result = new List<int>();
            for (int i = 0; i < m_Bindings.Count; i++)
            {
                string target = m_Bindings[i].action;
                if (string.Equals(target, action.name, StringComparison.OrdinalIgnoreCase) || target == action.id.ToString()
                    || (name != null && string.Equals(target, name + "/" + action.name, StringComparison.OrdinalIgnoreCase)))
                {
                    result.Add(i);
                }
            }
            return result;
        }

        public override string ToString()
        {
            return (asset != null ? asset.name + ":" : string.Empty) + name;
        }
    }
}
