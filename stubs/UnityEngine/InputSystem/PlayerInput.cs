// Stand-in for the Input System's PlayerInput component (Unity Input System): a player's actions, control scheme and user.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem.Users;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        private static readonly List<PlayerInput> s_All = new List<PlayerInput>();
        private static InputDevice s_LastUsedDevice;

        [SerializeField] private InputActionAsset m_Actions;
        [SerializeField] private string m_DefaultControlScheme;
        [SerializeField] private string m_DefaultActionMap;
        [SerializeField] private bool m_NeverAutoSwitchControlSchemes;
        private string m_CurrentControlScheme;
        private bool m_SchemeChosen;
        private InputUser m_User;

        public event Action<PlayerInput> onControlsChanged;

        public static ReadOnlyArray<PlayerInput> all
        {
            get { return s_All.ToArray(); }
        }

        public InputActionAsset actions
        {
            get { return m_Actions != null ? m_Actions : InputSystem.actions; }
            set
            {
                m_Actions = value;
                if (isActiveAndEnabled)
                {
                    EnableActions();
                }
            }
        }

        public Camera camera { get; set; }

        public InputSystemUIInputModule uiInputModule { get; set; }

        public InputUser user
        {
            get
            {
                if (!m_User.valid)
                {
                    m_User = InputUser.PerformPairingWithDevice(Keyboard.current);
                    InputUser.PerformPairingWithDevice(Mouse.current, m_User);
                }
                return m_User;
            }
        }

        public string defaultControlScheme
        {
            get { return m_DefaultControlScheme; }
            set { m_DefaultControlScheme = value; }
        }

        public string defaultActionMap
        {
            get { return m_DefaultActionMap; }
            set { m_DefaultActionMap = value; }
        }

        public bool neverAutoSwitchControlSchemes
        {
            get { return m_NeverAutoSwitchControlSchemes; }
            set { m_NeverAutoSwitchControlSchemes = value; }
        }

        public string currentControlScheme
        {
            get
            {
                if (!m_SchemeChosen)
                {
                    m_SchemeChosen = true;
                    m_CurrentControlScheme = ChooseInitialScheme();
                    MaskBindings();
                }
                return m_CurrentControlScheme;
            }
        }

        public bool SwitchCurrentControlScheme(string controlScheme, params InputDevice[] devices)
        {
            m_SchemeChosen = true;
            if (m_CurrentControlScheme == controlScheme)
            {
                return true;
            }
            m_CurrentControlScheme = controlScheme;
            MaskBindings();
            foreach (InputDevice device in devices)
            {
                InputUser.PerformPairingWithDevice(device, user);
            }
            onControlsChanged?.Invoke(this);
            return true;
        }

        private void OnEnable()
        {
            if (!s_All.Contains(this))
            {
                s_All.Add(this);
            }
            EnableActions();
        }

        private void OnDisable()
        {
            s_All.Remove(this);
            actions?.Disable();
        }

        private void EnableActions()
        {
            InputActionAsset asset = actions;
            if (asset == null)
            {
                return;
            }
            InputActionMap map = string.IsNullOrEmpty(m_DefaultActionMap) ? null : asset.FindActionMap(m_DefaultActionMap);
            if (map != null)
            {
                map.Enable();
            }
            else
            {
                asset.Enable();
            }
        }

        /// <summary>The actions resolve to the controls of the current control scheme's bindings.</summary>
        private void MaskBindings()
        {
            InputActionAsset asset = actions;
            if (asset != null)
            {
                foreach (InputControlScheme scheme in asset.controlSchemes)
                {
                    if (scheme.name == m_CurrentControlScheme)
                    {
                        asset.m_BindingGroup = scheme.bindingGroup;
                    }
                }
            }
        }

        /// <summary>A single player takes the scheme of the device last used, while it is connected; else the default scheme, else the first that a device supports.</summary>
        private string ChooseInitialScheme()
        {
            InputActionAsset asset = actions;
            if (asset != null && s_LastUsedDevice != null && s_LastUsedDevice.added)
            {
                foreach (InputControlScheme scheme in asset.controlSchemes)
                {
                    if (scheme.SupportsDevice(s_LastUsedDevice))
                    {
                        return scheme.name;
                    }
                }
            }
            if (!string.IsNullOrEmpty(m_DefaultControlScheme))
            {
                return m_DefaultControlScheme;
            }
            if (asset == null)
            {
                return null;
            }
            foreach (InputControlScheme scheme in asset.controlSchemes)
            {
                foreach (InputDevice device in InputSystem.devices)
                {
                    if (scheme.SupportsDevice(device))
                    {
                        return scheme.name;
                    }
                }
            }
            return null;
        }

        internal static void OnDeviceActuated(InputDevice device)
        {
            s_LastUsedDevice = device;
            foreach (PlayerInput player in s_All.ToArray())
            {
                InputActionAsset asset = player.actions;
                if (player.m_NeverAutoSwitchControlSchemes || asset == null)
                {
                    continue;
                }
                string current = player.currentControlScheme;
                bool currentSupports = false;
                string candidate = null;
                foreach (InputControlScheme scheme in asset.controlSchemes)
                {
                    if (!scheme.SupportsDevice(device))
                    {
                        continue;
                    }
                    currentSupports |= scheme.name == current;
                    candidate = candidate ?? scheme.name;
                }
                if (!currentSupports && candidate != null)
                {
                    player.SwitchCurrentControlScheme(candidate, device);
                }
            }
        }
    }
}
