/*
 * Shows or hides groups of UI objects depending on the game mode that is loaded. GameModeWrapper
 * adds to GameMode the sub-cases Kingdom, Scenario, puzzle and periodic challenges, which it
 * resolves from the current map and the loaded data. Each Content entry lists the wrappers it
 * applies to, the objects to enable and disable, and an event to fire. SetContent activates the
 * first matching entry. When a game exists and autoInitialize is set, it runs once the game has
 * finished initializing.
 */
using System;
using TerraScape.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace TerraScape.UI
{
    public class GameModeContentDisplayer : MonoBehaviour
    {
        [Serializable]
        public sealed class GameModeWrapper
        {
            /// <summary>
            /// The numbers matter: the last line of IsGameMode compares them with GameMode as
            /// integers.
            /// </summary>
            public enum GameModeWrapped
            {
                PeridicChallenge = -2,
                Scenario = -1,
                Kingdom = 0,

                PuzzleChallenge = 1,
                MultiplayerVS = 2,
                MultiplayerCoop = 3,
                Sandbox = 4
            }

            public GameModeWrapped gameMode;

            public bool IsGameMode(GameMode gameMode)
            {
                // In Free mode, the Kingdom and Scenario wrappers ask the current map which kind
                // it is. Any other wrapper falls through to the numeric comparison.
                if (gameMode == GameMode.Free)
                {
                    // Without a running game no wrapper can match Free mode, not even through the
                    // numeric comparison.
                    if (Game.currentGame == null)
                    {
                        return false;
                    }

                    switch (this.gameMode)
                    {
                        case GameModeWrapped.Kingdom:
                            return Game.currentGame.currentMapInfo.IsKingdomTerra;
                        case GameModeWrapped.Scenario:
                            return Game.currentGame.currentMapInfo.IsScenarioTerra;
                    }
                }
                else if (gameMode == GameMode.Challenge)
                {
                    // In Challenge mode, the two challenge wrappers split on the periodic flag, so
                    // exactly one of them matches.
                    if (this.gameMode == GameModeWrapped.PuzzleChallenge)
                    {
                        return !GameData.loadedData.IsPeriodicChallenge;
                    }
                    else if (this.gameMode == GameModeWrapped.PeridicChallenge)
                    {
                        return GameData.loadedData.IsPeriodicChallenge;
                    }
                }

                // Example: Sandbox matches only the GameMode whose underlying value is 4.
                return (int)this.gameMode == (int)gameMode;
            }

            public override string ToString()
            {
                return gameMode.ToString();
            }
        }

        [Serializable]
        private sealed class Content : ISerializationCallbackReceiver
        {
            [SerializeField, HideInInspector]
            private string name = string.Empty;
            [SerializeField]
            private GameModeWrapper[] activeModes = null;
            [SerializeField]
            private GameObject[] enabledElements = null;
            [SerializeField]
            private GameObject[] disabledElements = null;
            [SerializeField]
            private UnityEvent onActivationEvent = null;

            public bool IsActive(GameMode mode)
            {
                for (int i = 0; i < activeModes.Length; i++)
                {
                    if (activeModes[i].IsGameMode(mode))
                    {
                        return true;
                    }
                }

                return false;
            }

            public void Activate()
            {
                SetContent(ref enabledElements, true);
                SetContent(ref disabledElements, false);

                onActivationEvent?.Invoke();
            }

            public void Deactivate()
            {
                // Only the enabled list is switched off; the disabled list is left as it is.
                SetContent(ref enabledElements, false);
            }

            private void SetContent(ref GameObject[] elements, bool state)
            {
                for (int i = 0; i < elements.Length; i++)
                {
                    elements[i].SetActive(state);
                }
            }

            public void OnBeforeSerialize()
            {
                // Rebuilds the hidden name from the mode list, for example "Kingdom | Sandbox". A
                // null wrapper adds nothing, though its separator is still written.
                name = string.Empty;

                for (int i = 0; i < activeModes.Length; i++)
                {
                    if (i > 0)
                    {
                        name += " | ";
                    }

                    name += activeModes[i]?.ToString();
                }
            }

            public void OnAfterDeserialize()
            {
            }
        }

        [SerializeField]
        private bool autoInitialize = true;
        [SerializeField]
        private Content[] contents = null;

        /// <summary>
        /// Without a running game nothing is subscribed, and SetContent has to be called from
        /// outside.
        /// </summary>
        private void Awake()
        {
            if (Game.currentGame == null)
            {
                return;
            }

            if (autoInitialize)
            {
                Game.currentGame.onGameInitializationComplete += LateInitialization;
            }
        }

        private void LateInitialization()
        {
            SetContent();
        }

        /// <summary>
        /// Activates only the first matching entry in array order. Other entries are not
        /// deactivated, and nothing happens when no entry matches.
        /// </summary>
        public void SetContent()
        {
            GameMode gameMode = GameData.loadedData.gameMode;
            Content content = GetContent(gameMode);

            if (content != null)
            {
                content.Activate();
            }
        }

        private Content GetContent(GameMode gameMode)
        {
            for (int i = 0; i < contents.Length; i++)
            {
                if (contents[i].IsActive(gameMode))
                {
                    return contents[i];
                }
            }

            return null;
        }
    }
}
