/*
 * Logs a button click with the given text, for wiring to UI events.
 */
using UnityEngine;

namespace TerraScape.UI
{
    public class SelectionTester : MonoBehaviour
    {
        public void OnClick(string text)
        {
            Debug.Log("Button Was Clicked " + text);
        }
    }
}
