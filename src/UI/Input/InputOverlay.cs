/*
 * Shows a set of overlay elements only while the player uses a gamepad. Enable prepares the
 * elements once, then, when show is set, listens for control changes and updates visibility.
 * Disable unsubscribes and hides the elements. currentState records what was last applied, so
 * repeated calls with the same state do nothing.
 */
using System;
using UnityEngine;

namespace TerraScape.UI
{
    [Serializable]
    public class InputOverlay
    {
        [SerializeField] private InputOverlayElement[] overlayElements;
        bool isInitialized;
        bool currentState;

        [SerializeField] bool show = true;


        public InputOverlayElement[] OverlayElements 
        {
            get => overlayElements;
            set => overlayElements = value;
        }

        public void Enable()
        {
            InitializeElements();

            if (!show) return;
            Gameplay.PlayerInput.onControlsChanged += OnControlsChanged;

            ShowElements(IsGamepad() && show);
        }

        public void Disable()
        {
            if (!show) return;
            Gameplay.PlayerInput.onControlsChanged -= OnControlsChanged;

            ShowElements(false);
        }

        public void ShowElements(bool state)
        {
            if (overlayElements == null || currentState == state)
                return;

            currentState = state;
            for (int i = 0; i < overlayElements.Length; i++)
            {
                // A null element ends both the loop and the control change subscription. Elements
                // before it have already been switched, and currentState has already been updated.
                if (overlayElements[i] == null)
                {
                    Gameplay.PlayerInput.onControlsChanged -= OnControlsChanged;
                    return;
                }
                overlayElements[i].gameObject.SetActive(state);
            }
        }

        void InitializeElements()
        {
            if (isInitialized)
                return;
            
            // Every element starts hidden and initialized with false, which matches currentState
            // being reset to false below.
            for (int i = 0; i < overlayElements.Length; i++)
            {
                overlayElements[i].Initialize(false);

                if (overlayElements[i].gameObject.activeSelf)
                    overlayElements[i].gameObject.SetActive(false);
            }

            currentState = false;

            isInitialized = true;
        }

        bool IsGamepad()
        {
            return Gameplay.PlayerInput.IsGamepad;
        }

        void OnControlsChanged(string device)
        {
            ShowElements(IsGamepad() && show);
        }
    }
}
