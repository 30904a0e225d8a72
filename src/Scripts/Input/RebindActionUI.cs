using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// One row of the keybinding list: shows the current binding of an action and tells listeners when it changes;
/// a click on it waits for the next key, which becomes the binding's override (Escape cancels).
/// </summary>
public class RebindActionUI : MonoBehaviour
{
    [Serializable]
    public class UpdateBindingUIEvent : UnityEvent<RebindActionUI, string, string, string>
    {
    }

    [SerializeField] private InputActionReference m_Action;
    [SerializeField] private string m_BindingId;
    [SerializeField] private InputBinding.DisplayStringOptions m_DisplayStringOptions;
    [SerializeField] private TextMeshProUGUI m_BindingText;
    [SerializeField] private Image m_ActionImage;
    [SerializeField] private UpdateBindingUIEvent m_UpdateBindingUIEvent = new UpdateBindingUIEvent();

    public TextMeshProUGUI BindingText => m_BindingText;
    public Image GetActionImage => m_ActionImage;
    public UpdateBindingUIEvent GetUpdateBindingUIEvent => m_UpdateBindingUIEvent;

    private InputActionRebindingExtensions.RebindingOperation m_RebindOperation;

    private void OnEnable()
    {
        UpdateBindingDisplay();
    }

    public void UpdateBindingDisplay()
    {
        string displayString = string.Empty;
        string deviceLayoutName = default;
        string controlPath = default;

        InputAction action = m_Action != null ? m_Action.action : null;
        if (action != null)
        {
            for (int bindingIndex = 0; bindingIndex < action.bindings.Count; bindingIndex++)
            {
                if (action.bindings[bindingIndex].id.ToString() == m_BindingId)
                {
                    displayString = action.GetBindingDisplayString(bindingIndex, out deviceLayoutName, out controlPath, m_DisplayStringOptions);
                    break;
                }
            }
        }

        if (m_BindingText != null)
        {
            m_BindingText.text = displayString;
        }

        m_UpdateBindingUIEvent?.Invoke(this, displayString, deviceLayoutName, controlPath);
    }

    public void StartInteractiveRebind()
    {
        InputAction action = m_Action != null ? m_Action.action : null;
        int bindingIndex = action == null ? -1 : action.bindings.IndexOf(b => b.id.ToString() == m_BindingId);
        if (bindingIndex < 0)
        {
            return;
        }

        m_RebindOperation?.Cancel();
        bool wasEnabled = action.enabled;
        action.Disable();

        void CleanUp()
        {
            m_RebindOperation?.Dispose();
            m_RebindOperation = null;
            TerraScape.Gameplay.PlayerInput.IsRebinding = false;
            if (wasEnabled)
            {
                action.Enable();
            }
            UpdateBindingDisplay();
        }

        m_RebindOperation = action.PerformInteractiveRebinding(bindingIndex)
            .WithCancelingThrough("<Keyboard>/escape")
            .OnCancel(operation => CleanUp())
            .OnComplete(operation => CleanUp());

        TerraScape.Gameplay.PlayerInput.IsRebinding = true;
        if (m_BindingText != null)
        {
            m_BindingText.text = "<Waiting...>";
        }
        m_RebindOperation.Start();
    }

    private void OnDisable()
    {
        m_RebindOperation?.Cancel();
    }
}
