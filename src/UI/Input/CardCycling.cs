/*
 * Turns two input actions into previous and next card steps with hold-to-repeat. OnEnable stores
 * the actions and callbacks and subscribes to their started, performed and canceled events.
 * OnUpdate must be called each frame to drive the repeat. OnDisable clears the state and removes
 * the same subscriptions, so it needs the references OnEnable set. A press fires its callback once
 * through performed, and holding one direction fires it again every cycleDuration seconds.
 */
using System;
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.InputSystem;

namespace TerraScape.UI
{
    [Serializable]
    public class CardCycling
    {
        float cycleDuration = 0.2f;

        InputActionReference previousCardAction;
        InputActionReference nextCardAction;

        bool previousCyclingActive;
        bool nextCyclingActive;

        float cycleTimer;
        bool isCycling;

        Action<InputAction.CallbackContext> previousPerformed;
        Action<InputAction.CallbackContext> nextPerformed;

        public void OnEnable(InputActionReference previousCardAction, Action<InputAction.CallbackContext> previousPerformed, InputActionReference nextCardAction, Action<InputAction.CallbackContext> nextPerformed)
        {
            // The 0.2 second initial value is replaced here by the selection manager's shared
            // duration.
            cycleDuration = SelectionManager.CycleDuration;

            this.previousCardAction = previousCardAction;
            this.nextCardAction = nextCardAction;

            this.previousPerformed = previousPerformed;
            this.nextPerformed = nextPerformed;

            this.previousCardAction.action.started += PreviousStarted;
            this.previousCardAction.action.performed += PreviousPressPerformed;
            this.previousCardAction.action.canceled += PreviousCanceled;

            this.nextCardAction.action.started += NextStarted;
            this.nextCardAction.action.performed += NextPressPerformed;
            this.nextCardAction.action.canceled += NextCanceled;
        }


        public void OnUpdate()
        {
            // Repeat runs only while exactly one direction is held; holding both or neither leaves
            // the timer where it is.
            if (previousCyclingActive && nextCyclingActive)
            {
                return;
            }
            else if (!previousCyclingActive && !nextCyclingActive)
            {
                return;
            }
            cycleTimer += Time.deltaTime;
            // With a 0.2 second duration at 60 frames per second, about twelve frames pass before
            // a repeat. The timer restarts at zero, so any overshoot is dropped, and repeat calls
            // pass a default callback context.
            if (cycleTimer >= cycleDuration)
            {
                cycleTimer = 0f;
                // Once repeating, isCycling stops performed events from firing an extra step until
                // the key is released.
                isCycling = true;
                if (previousCyclingActive)
                    previousPerformed?.Invoke(default);
                else
                    nextPerformed?.Invoke(default);
            }
        }

        public void OnDisable()
        {
            nextCyclingActive = false;
            previousCyclingActive = false;
            cycleTimer = 0;
            isCycling = false;

            previousCardAction.action.started -= PreviousStarted;
            previousCardAction.action.performed -= PreviousPressPerformed;
            previousCardAction.action.canceled -= PreviousCanceled;

            nextCardAction.action.started -= NextStarted;
            nextCardAction.action.performed -= NextPressPerformed;
            nextCardAction.action.canceled -= NextCanceled;

            nextPerformed = null;
            previousPerformed = null;
        }

        void NextStarted(InputAction.CallbackContext ctx)
        {
            nextCyclingActive = true;
        }
        void NextPressPerformed(InputAction.CallbackContext ctx)
        {
            if (isCycling)
                return;

            nextPerformed?.Invoke(ctx);
        }

        void NextCanceled(InputAction.CallbackContext ctx)
        {
            // Releasing either direction resets the shared timer and the repeat flag, so a short
            // tap never builds up time toward a repeat.
            cycleTimer = 0;
            isCycling = false;
            nextCyclingActive = false;
        }

        void PreviousStarted(InputAction.CallbackContext ctx)
        {
            previousCyclingActive = true;
        }

        void PreviousPressPerformed(InputAction.CallbackContext ctx)
        {
            if (isCycling)
                return;

            previousPerformed?.Invoke(ctx);
        }

        void PreviousCanceled(InputAction.CallbackContext ctx)
        {
            cycleTimer = 0;
            isCycling = false;
            previousCyclingActive = false;
        }
    }
}
