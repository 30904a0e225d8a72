// Stand-in for the Input System's InputUser (Unity Input System): a user and the devices paired to it.
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.Users
{
    public struct InputUser
    {
        private static readonly Dictionary<uint, List<InputDevice>> s_Users = new Dictionary<uint, List<InputDevice>>();
        private static uint s_NextId = 1;
        private readonly uint m_Id;

        private InputUser(uint id)
        {
            m_Id = id;
        }

        public uint id
        {
            get { return m_Id; }
        }

        public bool valid
        {
            get { return m_Id != 0 && s_Users.ContainsKey(m_Id); }
        }

        public ReadOnlyArray<InputDevice> pairedDevices
        {
            get { return valid ? s_Users[m_Id].ToArray() : new InputDevice[0]; }
        }

        public static InputUser PerformPairingWithDevice(InputDevice device, InputUser user = default(InputUser))
        {
            if (!user.valid)
            {
                user = new InputUser(s_NextId++);
                s_Users[user.m_Id] = new List<InputDevice>();
            }
            List<InputDevice> devices = s_Users[user.m_Id];
            if (device != null && !devices.Contains(device))
            {
                devices.Add(device);
            }
            return user;
        }

        public override string ToString()
        {
            return valid ? "User #" + m_Id : "<Invalid>";
        }
    }
}
