// Stand-in for the Input System's InputActionReference (Unity Input System): a reference to an action inside an asset.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        private InputActionAsset m_Asset;
        private string m_ActionName;
        private InputAction m_Action;

        public InputActionAsset asset
        {
            get { return m_Asset; }
        }

        public InputAction action
        {
            get
            {
                if (m_Action != null)
                {
                    return m_Action;
                }
                string wanted = !string.IsNullOrEmpty(m_ActionName) ? m_ActionName : name;
                if (m_Asset != null)
                {
                    m_Action = m_Asset.FindAction(wanted);
                }
                else if (!string.IsNullOrEmpty(wanted))
                {
                    m_Action = InputSystem.actions?.FindAction(wanted) ?? FindInPlayerInputs(wanted);
                }
                if (m_Action == null)
                {
                    m_Action = new InputAction(wanted);
                    m_Action.Enable();
                }
                return m_Action;
            }
        }

        public void Set(InputAction action)
        {
            m_Action = action;
            m_Asset = action?.actionMap?.asset;
            m_ActionName = action == null ? null : action.ToString();
        }

        public void Set(InputActionAsset asset, string mapName, string actionName)
        {
            m_Asset = asset;
            m_ActionName = mapName + "/" + actionName;
            m_Action = asset.FindAction(m_ActionName, true);
        }

        public static InputActionReference Create(InputAction action)
        {
            InputActionReference reference = CreateInstance<InputActionReference>();
            reference.Set(action);
            reference.name = action == null ? string.Empty : action.ToString();
            return reference;
        }

        public InputAction ToInputAction()
        {
            return action;
        }

        public static implicit operator InputAction(InputActionReference reference)
        {
            return reference == null ? null : reference.action;
        }

        private static InputAction FindInPlayerInputs(string actionName)
        {
            foreach (PlayerInput player in PlayerInput.all)
            {
                InputAction found = player.actions?.FindAction(actionName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
