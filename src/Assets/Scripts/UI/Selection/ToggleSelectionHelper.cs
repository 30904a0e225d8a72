/*
 * Turns the Toggle on the same object on when it receives selection, except under keyboard input,
 * so moving focus alone changes the choice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TerraScape.Gameplay;

namespace TerraScape.UI
{
    public class ToggleSelectionHelper : MonoBehaviour, ISelectHandler
    {
        public void OnSelect(BaseEventData eventData)
        {
            if(PlayerInput.IsKeyboard)
            {
                return;
            }

            GetComponent<Toggle>().isOn = true;
        }
    }
}
