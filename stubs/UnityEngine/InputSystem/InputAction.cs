// Stand-in for the Input System's InputAction (Unity Input System): an action driven by its bound controls, with phases and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Interactions;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public sealed class InputAction
    {
        internal InputActionMap m_ActionMap;
        internal bool m_Standalone;
        private bool m_Enabled;
        private InputActionPhase m_Phase = InputActionPhase.Disabled;
        private object m_Value;
        private InputControl m_ActiveControl;
        private int m_ActiveSource = -1;
        private IInputInteraction m_ActiveInteraction;
        private bool m_HoldPending;
        private double m_StartTime;
        private int m_PressedFrame = -1;
        private int m_ReleasedFrame = -1;
        private int m_PerformedFrame = -1;

        public InputAction(string name = null, InputActionType type = default(InputActionType), string binding = null,
            string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.name = name;
            this.type = type;
            this.interactions = interactions;
            this.processors = processors;
            this.expectedControlType = expectedControlType;
            id = Guid.NewGuid();
            m_Standalone = true;
            m_ActionMap = new InputActionMap(null);
            m_ActionMap.m_Actions.Add(this);
            if (binding != null)
            {
                AddBinding(binding);
            }
        }

        internal InputAction(InputActionMap map, string name, InputActionType type, Guid id)
        {
            this.name = name;
            this.type = type;
            this.id = id;
            m_ActionMap = map;
        }

        public event Action<CallbackContext> started;

        public event Action<CallbackContext> performed;

        public event Action<CallbackContext> canceled;

        public string name { get; }

        public Guid id { get; }

        public InputActionType type { get; }

        public string expectedControlType { get; internal set; }

        public string interactions { get; internal set; }

        public string processors { get; internal set; }

        public InputActionMap actionMap
        {
            get { return m_Standalone ? null : m_ActionMap; }
        }

        public bool enabled
        {
            get { return m_Enabled; }
        }

        public InputActionPhase phase
        {
            get { return m_Phase; }
        }

        public InputControl activeControl
        {
            get { return m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed ? m_ActiveControl : null; }
        }

        public bool triggered
        {
            get { return WasPerformedThisFrame(); }
        }

        public ReadOnlyArray<InputBinding> bindings
        {
            get
            {
                List<InputBinding> result = new List<InputBinding>();
                foreach (int index in m_ActionMap.BindingIndicesOf(this))
                {
                    result.Add(m_ActionMap.m_Bindings[index]);
                }
                return result.ToArray();
            }
        }

        public ReadOnlyArray<InputControl> controls
        {
            get
            {
                List<InputControl> result = new List<InputControl>();
                foreach (InputBinding binding in bindings)
                {
                    if (binding.isComposite || !InControlScheme(binding))
                    {
                        continue;
                    }
                    foreach (InputControl control in InputControlPath.FindControls(binding.effectivePath))
                    {
                        if (!result.Contains(control))
                        {
                            result.Add(control);
                        }
                    }
                }
                return result.ToArray();
            }
        }

        public void Enable()
        {
            if (m_Enabled)
            {
                return;
            }
            m_Enabled = true;
            m_Phase = InputActionPhase.Waiting;
            InputSystem.RegisterEnabled(this, true);
            if (type == InputActionType.Value)
            {
                foreach (InputControl control in controls)
                {
                    if (control.EvaluateMagnitude() > 0f)
                    {
                        OnControlChanged(control);
                    }
                }
            }
        }

        public void Disable()
        {
            if (!m_Enabled)
            {
                return;
            }
            if (m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed)
            {
                Drive(m_ActiveControl, null, m_ActiveInteraction, true, m_ActiveSource);
            }
            m_Enabled = false;
            m_Phase = InputActionPhase.Disabled;
            m_Value = null;
            InputSystem.RegisterEnabled(this, false);
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            return InputValues.Convert<TValue>(m_Value);
        }

        public bool IsPressed()
        {
            return (m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed) && InputValues.Magnitude(m_Value) >= 0.5f;
        }

        public bool IsInProgress()
        {
            return m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed;
        }

        public bool WasPressedThisFrame()
        {
            return m_PressedFrame == Time.frameCount;
        }

        public bool WasReleasedThisFrame()
        {
            return m_ReleasedFrame == Time.frameCount;
        }

        public bool WasPerformedThisFrame()
        {
            return m_PerformedFrame == Time.frameCount;
        }

        public void AddBinding(string path, string interactions = null, string processors = null, string groups = null)
        {
            InputBinding binding = new InputBinding(path, name, groups, processors, interactions);
            binding.id = Guid.NewGuid();
            m_ActionMap.m_Bindings.Add(binding);
        }

        public string GetBindingDisplayString(int bindingIndex, out string deviceLayoutName, out string controlPath,
            InputBinding.DisplayStringOptions options = default(InputBinding.DisplayStringOptions))
        {
            deviceLayoutName = null;
            controlPath = null;
            ReadOnlyArray<InputBinding> all = bindings;
            InputBinding binding = all[bindingIndex];
            bool ignoreOverrides = (options & InputBinding.DisplayStringOptions.IgnoreBindingOverrides) != 0;
            if (!binding.isComposite)
            {
                return InputControlPath.ToHumanReadableString(ignoreOverrides ? binding.path : binding.effectivePath, out deviceLayoutName, out controlPath, options);
            }
            List<string> parts = new List<string>();
            for (int i = bindingIndex + 1; i < all.Count && all[i].isPartOfComposite; i++)
            {
                parts.Add(InputControlPath.ToHumanReadableString(ignoreOverrides ? all[i].path : all[i].effectivePath, out deviceLayoutName, out controlPath, options));
            }
            return string.Join("/", parts);
        }

        public void RemoveBindingOverride(InputBinding bindingMask)
        {
            foreach (int index in m_ActionMap.BindingIndicesOf(this))
            {
                InputBinding binding = m_ActionMap.m_Bindings[index];
                bool matches = bindingMask.id != Guid.Empty ? binding.id == bindingMask.id : binding.path == bindingMask.path;
                if (matches)
                {
                    m_ActionMap.ClearOverride(index);
                }
            }
        }

        public void RemoveAllBindingOverrides()
        {
            foreach (int index in m_ActionMap.BindingIndicesOf(this))
            {
                m_ActionMap.ClearOverride(index);
            }
        }

        public override string ToString()
        {
            string prefix = m_Standalone || m_ActionMap.name == null ? string.Empty : m_ActionMap.name + "/";
            return prefix + (name ?? "<Unnamed>");
        }

        /// <summary>Whether the binding belongs to the player's control scheme (the bindings of other schemes are masked out).</summary>
        private bool InControlScheme(InputBinding binding)
        {
            string group = m_ActionMap.asset != null ? m_ActionMap.asset.m_BindingGroup : null;
            return group == null || string.IsNullOrEmpty(binding.groups) || Array.IndexOf(binding.groups.Split(';'), group) >= 0;
        }

        internal bool IsBoundTo(InputControl control)
        {
            foreach (int index in m_ActionMap.BindingIndicesOf(this))
            {
                InputBinding binding = m_ActionMap.m_Bindings[index];
                if (!binding.isComposite && InControlScheme(binding) && InputControlPath.Matches(binding.effectivePath, control))
                {
                    return true;
                }
            }
            return false;
        }

        internal void OnControlChanged(InputControl control)
        {
            List<int> indices = m_ActionMap.BindingIndicesOf(this);
            for (int k = 0; k < indices.Count; k++)
            {
                InputBinding binding = m_ActionMap.m_Bindings[indices[k]];
                if (binding.isComposite || !InControlScheme(binding) || !InputControlPath.Matches(binding.effectivePath, control))
                {
                    continue;
                }
                object value = control.ReadValueAsObject();
                int head = k;
                if (binding.isPartOfComposite)
                {
                    while (head > 0 && !m_ActionMap.m_Bindings[indices[head]].isComposite)
                    {
                        head--;
                    }
                    value = EvaluateComposite(indices, head);
                }
                InputBinding source = m_ActionMap.m_Bindings[indices[head]];
                bool otherStillActive = IsInProgress() && m_ActiveSource != indices[head] && InputValues.Magnitude(m_Value) >= InputValues.Magnitude(value);
                if (!otherStillActive)
                {
                    Drive(control, value, FirstInteraction(source.effectiveInteractions), false, indices[head]);
                }
                return;
            }
        }

        private object EvaluateComposite(List<int> indices, int head)
        {
            InputBinding composite = m_ActionMap.m_Bindings[indices[head]];
            string kind = (composite.path ?? string.Empty).Split('(')[0].Trim();
            Dictionary<string, float> parts = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
            for (int i = head + 1; i < indices.Count && m_ActionMap.m_Bindings[indices[i]].isPartOfComposite; i++)
            {
                InputBinding part = m_ActionMap.m_Bindings[indices[i]];
                float magnitude = 0f;
                foreach (InputControl partControl in InputControlPath.FindControls(part.effectivePath))
                {
                    magnitude = Math.Max(magnitude, partControl.EvaluateMagnitude());
                }
                string partName = part.name ?? string.Empty;
                parts[partName] = parts.TryGetValue(partName, out float existing) ? Math.Max(existing, magnitude) : magnitude;
            }
            Func<string, float> get = key => parts.TryGetValue(key, out float v) ? v : 0f;
            if (kind.Equals("2DVector", StringComparison.OrdinalIgnoreCase) || kind.Equals("Dpad", StringComparison.OrdinalIgnoreCase))
            {
                Vector2 vector = new Vector2(get("right") - get("left"), get("up") - get("down"));
                return vector.magnitude > 1f ? vector.normalized : vector;
            }
            if (kind.Equals("1DAxis", StringComparison.OrdinalIgnoreCase) || kind.Equals("Axis", StringComparison.OrdinalIgnoreCase))
            {
                return get("positive") - get("negative");
            }
            if (parts.ContainsKey("modifier") || parts.ContainsKey("modifier1"))
            {
                bool modifiers = get("modifier") + get("modifier1") > 0f && (!parts.ContainsKey("modifier2") || get("modifier2") > 0f);
                return modifiers ? Math.Max(get("button"), get("binding")) : 0f;
            }
            float max = 0f;
            foreach (float v in parts.Values)
            {
                max = Math.Max(max, v);
            }
            return max;
        }

        private IInputInteraction FirstInteraction(string bindingInteractions)
        {
            List<IInputInteraction> list = InteractionParser.Parse(bindingInteractions);
            if (list.Count == 0)
            {
                list = InteractionParser.Parse(interactions);
            }
            return list.Count > 0 ? list[0] : null;
        }

        internal void Simulate(bool press, object value)
        {
            if (!m_Enabled)
            {
                return;
            }
            IInputInteraction interaction = null;
            foreach (InputBinding binding in bindings)
            {
                interaction = interaction ?? FirstInteraction(binding.effectiveInteractions);
            }
            interaction = interaction ?? FirstInteraction(null);
            Drive(null, press ? value ?? 1f : null, interaction, true, -2);
        }

        private void Drive(InputControl control, object value, IInputInteraction interaction, bool force, int source)
        {
            float magnitude = InputValues.Magnitude(value);
            if (type == InputActionType.PassThrough)
            {
                m_Value = value;
                m_ActiveControl = control;
                m_ActiveSource = source;
                Fire(InputActionPhase.Performed);
                return;
            }
            bool actuated = type == InputActionType.Button ? magnitude >= 0.5f : magnitude > 0f;
            if (actuated)
            {
                m_Value = value;
                m_ActiveControl = control;
                m_ActiveSource = source;
                if (m_Phase == InputActionPhase.Waiting)
                {
                    m_StartTime = Time.unscaledTime;
                    m_PressedFrame = InputSystem.CurrentInputFrame;
                    m_ActiveInteraction = interaction;
                    Fire(InputActionPhase.Started);
                    if (interaction is HoldInteraction && !force)
                    {
                        m_HoldPending = true;
                    }
                    else if (m_Phase == InputActionPhase.Started)
                    {
                        Fire(InputActionPhase.Performed);
                    }
                }
                else if (m_Phase == InputActionPhase.Performed && type == InputActionType.Value)
                {
                    Fire(InputActionPhase.Performed);
                }
            }
            else if (m_Phase == InputActionPhase.Started || m_Phase == InputActionPhase.Performed)
            {
                m_Value = null;
                m_HoldPending = false;
                m_ReleasedFrame = InputSystem.CurrentInputFrame;
                Fire(InputActionPhase.Canceled);
                if (m_Phase == InputActionPhase.Canceled)
                {
                    m_Phase = m_Enabled ? InputActionPhase.Waiting : InputActionPhase.Disabled;
                }
                m_ActiveControl = null;
                m_ActiveSource = -1;
                m_ActiveInteraction = null;
            }
        }

        internal void UpdateHold()
        {
            HoldInteraction hold = m_ActiveInteraction as HoldInteraction;
            if (m_HoldPending && hold != null && m_Phase == InputActionPhase.Started && Time.unscaledTime - m_StartTime >= hold.durationOrDefault)
            {
                m_HoldPending = false;
                Fire(InputActionPhase.Performed);
            }
        }

        private void Fire(InputActionPhase newPhase)
        {
            m_Phase = newPhase;
            if (newPhase == InputActionPhase.Performed)
            {
                m_PerformedFrame = InputSystem.CurrentInputFrame;
            }
            Action<CallbackContext> handlers = newPhase == InputActionPhase.Started ? started
                : newPhase == InputActionPhase.Performed ? performed : canceled;
            if (handlers == null)
            {
                return;
            }
            CallbackContext context = new CallbackContext(this, newPhase, m_ActiveControl, m_ActiveInteraction, m_Value, Time.unscaledTime);
            foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(context);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public struct CallbackContext
        {
            private readonly InputAction m_Action;
            private readonly InputActionPhase m_Phase;
            private readonly InputControl m_Control;
            private readonly IInputInteraction m_Interaction;
            private readonly object m_Value;
            private readonly double m_Time;

            internal CallbackContext(InputAction action, InputActionPhase phase, InputControl control, IInputInteraction interaction,
                object value, double time)
            {
                m_Action = action;
                m_Phase = phase;
                m_Control = control;
                m_Interaction = interaction;
                m_Value = value;
                m_Time = time;
            }

            public InputAction action
            {
                get { return m_Action; }
            }

            public InputActionPhase phase
            {
                get { return m_Phase; }
            }

            public bool started
            {
                get { return m_Phase == InputActionPhase.Started; }
            }

            public bool performed
            {
                get { return m_Phase == InputActionPhase.Performed; }
            }

            public bool canceled
            {
                get { return m_Phase == InputActionPhase.Canceled; }
            }

            public InputControl control
            {
                get { return m_Control; }
            }

            public IInputInteraction interaction
            {
                get { return m_Interaction; }
            }

            public double time
            {
                get { return m_Time; }
            }

            public TValue ReadValue<TValue>() where TValue : struct
            {
                return InputValues.Convert<TValue>(m_Value);
            }

            public bool ReadValueAsButton()
            {
                return InputValues.Magnitude(m_Value) >= 0.5f;
            }

            public override string ToString()
            {
                return "{ action=" + m_Action + " phase=" + m_Phase + " time=" + m_Time + " control=" + m_Control
                    + " value=" + (m_Value ?? "<null>") + " interaction=" + m_Interaction + " }";
            }
        }
    }
}
