using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The C# wrapper of the input actions asset, as Unity's Input System generates it: one property per action map and action.
/// </summary>
public class InputActions : IDisposable
{
    private const string assetJson = @"{
    ""name"": ""InputActions"",
    ""maps"": [
        {
            ""name"": ""UI"",
            ""id"": ""6c3a2c57-1f53-4b0e-9d8e-5e1f3f0a7c21"",
            ""actions"": [
                {
                    ""name"": ""Cancel"",
                    ""type"": ""Button"",
                    ""id"": ""b2f0c6a4-7d0e-4c59-a2a1-0b8f4e3d9c10"",
                    ""expectedControlType"": ""Button""
                }
            ],
            ""bindings"": [
                {
                    ""name"": """",
                    ""id"": ""0d7e5c3b-2a41-4f6e-8b9d-1c2a3e4f5a60"",
                    ""path"": ""<Keyboard>/escape"",
                    ""groups"": ""Keyboard&Mouse"",
                    ""action"": ""Cancel""
                },
                {
                    ""name"": """",
                    ""id"": ""9a8b7c6d-5e4f-4a3b-8c2d-1e0f9a8b7c6d"",
                    ""path"": ""<Gamepad>/buttonEast"",
                    ""groups"": ""Gamepad"",
                    ""action"": ""Cancel""
                }
            ]
        }
    ],
    ""controlSchemes"": [
        {
            ""name"": ""Keyboard&Mouse"",
            ""bindingGroup"": ""Keyboard&Mouse"",
            ""devices"": [
                { ""devicePath"": ""<Keyboard>"", ""isOptional"": false },
                { ""devicePath"": ""<Mouse>"", ""isOptional"": false }
            ]
        },
        {
            ""name"": ""Gamepad"",
            ""bindingGroup"": ""Gamepad"",
            ""devices"": [
                { ""devicePath"": ""<Gamepad>"", ""isOptional"": false }
            ]
        }
    ]
}";

    private readonly InputActionMap m_UI;
    private readonly InputAction m_UI_Cancel;

    public InputActions()
    {
        asset = InputActionAsset.FromJson(assetJson);
        m_UI = asset.FindActionMap("UI", true);
        m_UI_Cancel = m_UI.FindAction("Cancel", true);
    }

    public InputActionAsset asset { get; }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(asset);
    }

    public void Enable()
    {
        asset.Enable();
    }

    public void Disable()
    {
        asset.Disable();
    }

    public UIActions UI => new UIActions(this);

    public struct UIActions
    {
        private readonly InputActions m_Wrapper;

        public UIActions(InputActions wrapper)
        {
            m_Wrapper = wrapper;
        }

        public InputAction Cancel => m_Wrapper.m_UI_Cancel;

        public bool enabled => Get().enabled;

        public InputActionMap Get()
        {
            return m_Wrapper.m_UI;
        }

        public void Enable()
        {
            Get().Enable();
        }

        public void Disable()
        {
            Get().Disable();
        }
    }
}
