// Stand-in for the Input System's InputActionAsset and InputControlScheme (Unity Input System): action maps, control schemes and binding overrides.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> m_ActionMaps = new List<InputActionMap>();
        private readonly List<InputControlScheme> m_ControlSchemes = new List<InputControlScheme>();
        internal string m_BindingGroup;

        public ReadOnlyArray<InputActionMap> actionMaps
        {
            get { return m_ActionMaps.ToArray(); }
        }

        public ReadOnlyArray<InputControlScheme> controlSchemes
        {
            get { return m_ControlSchemes.ToArray(); }
        }

        public bool enabled
        {
            get { return m_ActionMaps.Exists(m => m.enabled); }
        }

        public void Enable()
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                map.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                map.Disable();
            }
        }

        public InputActionMap AddActionMap(string name)
        {
            InputActionMap map = new InputActionMap(name);
            map.asset = this;
            m_ActionMaps.Add(map);
            return map;
        }

        public void AddControlScheme(InputControlScheme controlScheme)
        {
            m_ControlSchemes.Add(controlScheme);
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (InputActionMap map in m_ActionMaps)
            {
                if (string.Equals(map.name, nameOrId, StringComparison.OrdinalIgnoreCase) || map.id.ToString() == nameOrId)
                {
                    return map;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException("No action map '" + nameOrId + "' in asset '" + name + "'");
            }
            return null;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            int slash = actionNameOrId == null ? -1 : actionNameOrId.IndexOf('/');
            if (slash >= 0)
            {
                InputActionMap map = FindActionMap(actionNameOrId.Substring(0, slash));
                InputAction found = map?.FindAction(actionNameOrId.Substring(slash + 1));
                if (found != null)
                {
                    return found;
                }
            }
            else
            {
                foreach (InputActionMap map in m_ActionMaps)
                {
                    InputAction found = map.FindAction(actionNameOrId);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException("No action '" + actionNameOrId + "' in asset '" + name + "'");
            }
            return null;
        }

        public string SaveBindingOverridesAsJson()
        {
            JArray list = new JArray();
            foreach (InputActionMap map in m_ActionMaps)
            {
                foreach (InputBinding binding in map.m_Bindings)
                {
                    if (!binding.hasOverrides)
                    {
                        continue;
                    }
                    list.Add(new JObject
                    {
                        ["action"] = map.name + "/" + binding.action,
                        ["id"] = binding.id.ToString(),
                        ["path"] = binding.overridePath ?? string.Empty,
                        ["interactions"] = binding.overrideInteractions ?? string.Empty,
                        ["processors"] = string.Empty
                    });
                }
            }
            return new JObject { ["bindings"] = list }.ToString(Newtonsoft.Json.Formatting.None);
        }

        public void LoadBindingOverridesFromJson(string json, bool removeExisting = true)
        {
            if (removeExisting)
            {
                foreach (InputActionMap map in m_ActionMaps)
                {
                    map.RemoveAllBindingOverrides();
                }
            }
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            JToken entries = JObject.Parse(json)["bindings"];
            if (entries == null)
            {
                return;
            }
            foreach (JToken entry in entries)
            {
                string id = (string)entry["id"];
                string path = (string)entry["path"];
                string interactions = (string)entry["interactions"];
                foreach (InputActionMap map in m_ActionMaps)
                {
                    for (int i = 0; i < map.m_Bindings.Count; i++)
                    {
                        InputBinding binding = map.m_Bindings[i];
                        if (binding.id.ToString() != id)
                        {
                            continue;
                        }
                        binding.overridePath = path;
                        binding.overrideInteractions = string.IsNullOrEmpty(interactions) ? null : interactions;
                        map.m_Bindings[i] = binding;
                    }
                }
            }
        }

        public static InputActionAsset FromJson(string json)
        {
            InputActionAsset asset = CreateInstance<InputActionAsset>();
            JObject root = JObject.Parse(json);
            asset.name = (string)root["name"] ?? string.Empty;
            foreach (JToken mapToken in (JArray)root["maps"] ?? new JArray())
            {
                InputActionMap map = asset.AddActionMap((string)mapToken["name"]);
                map.id = ParseId(mapToken["id"]);
                foreach (JToken actionToken in (JArray)mapToken["actions"] ?? new JArray())
                {
                    InputActionType type;
                    Enum.TryParse((string)actionToken["type"] ?? "Value", true, out type);
                    map.AddAction((string)actionToken["name"], type, ParseId(actionToken["id"]), null, Empty(actionToken["interactions"]),
                        Empty(actionToken["processors"]), null, Empty(actionToken["expectedControlType"]));
                }
                foreach (JToken bindingToken in (JArray)mapToken["bindings"] ?? new JArray())
                {
                    InputBinding binding = new InputBinding((string)bindingToken["path"], (string)bindingToken["action"], Empty(bindingToken["groups"]),
                        Empty(bindingToken["processors"]), (string)bindingToken["interactions"] ?? string.Empty, Empty(bindingToken["name"]));
                    binding.id = ParseId(bindingToken["id"]);
                    binding.isComposite = (bool?)bindingToken["isComposite"] ?? false;
                    binding.isPartOfComposite = (bool?)bindingToken["isPartOfComposite"] ?? false;
                    map.m_Bindings.Add(binding);
                }
            }
            foreach (JToken schemeToken in (JArray)root["controlSchemes"] ?? new JArray())
            {
                List<InputControlScheme.DeviceRequirement> devices = new List<InputControlScheme.DeviceRequirement>();
                foreach (JToken deviceToken in (JArray)schemeToken["devices"] ?? new JArray())
                {
                    devices.Add(new InputControlScheme.DeviceRequirement
                    {
                        controlPath = (string)deviceToken["devicePath"],
                        isOptional = (bool?)deviceToken["isOptional"] ?? false
                    });
                }
                asset.AddControlScheme(new InputControlScheme((string)schemeToken["name"], devices, (string)schemeToken["bindingGroup"]));
            }
            return asset;
        }

        private static Guid ParseId(JToken token)
        {
            return Guid.TryParse((string)token, out Guid id) ? id : Guid.NewGuid();
        }

        private static string Empty(JToken token)
        {
            string text = (string)token;
            return string.IsNullOrEmpty(text) ? null : text;
        }
    }

    public struct InputControlScheme
    {
        private readonly DeviceRequirement[] m_Devices;

        public InputControlScheme(string name, IEnumerable<DeviceRequirement> devices = null, string bindingGroup = null)
        {
            this.name = name;
            this.bindingGroup = bindingGroup ?? name;
            m_Devices = devices == null ? new DeviceRequirement[0] : new List<DeviceRequirement>(devices).ToArray();
        }

        public string name { get; }

        public string bindingGroup { get; }

        public ReadOnlyArray<DeviceRequirement> deviceRequirements
        {
            get { return m_Devices; }
        }

        public bool SupportsDevice(InputDevice device)
        {
            foreach (DeviceRequirement requirement in deviceRequirements)
            {
                if (InputControlPath.Split(requirement.controlPath, out string devicePart, out bool isLayout, out _)
                    && (isLayout ? device.IsOfLayout(devicePart) : string.Equals(device.name, devicePart, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }
            return false;
        }

        public struct DeviceRequirement
        {
            public string controlPath { get; set; }

            public bool isOptional { get; set; }
        }
    }
}
