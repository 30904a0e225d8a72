using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// One row of the keybinding list: shows the current binding of an action and tells listeners when it changes.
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
}
