/*
 * A radial menu button that runs one game action set in the Inspector: focusing the keep, sorting
 * cards by deck, or sorting by building value. InitializeAsRadial attaches the click listener.
 * Until then, clicks do nothing. Each action goes to Game.currentGame as it stands at click time.
 */
using System;
using TerraScape.Gameplay;
using TerraScape.Map;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class UiRadialGameFunctionsToggle : MonoBehaviour, IRadialMenuButton
    {
        private enum GameFunctionType
        {
            NONE,
            FocusKeep,
            SortCardsDecks,
            SortCardsValue,
        }

        /// <summary>
        /// NONE, or any value not matched in DoGameFunction, makes a click do nothing.
        /// </summary>
        [SerializeField] private GameFunctionType gameFunctionType = default;
        [SerializeField] protected Button button = default;
        [SerializeField] protected Image image = default;
        [SerializeField] private Image hitbox = default;


        public Button Button => button;

        public Image Icon => image;

        public Image Hitbox => hitbox;

        public bool IsInteractable => true;

        public bool IsRadialButton { get; set; }

        /// <summary>
        /// Each call adds another listener, so two calls would run the action twice per click.
        /// </summary>
        public void InitializeAsRadial(Action onSelect)
        {
            IsRadialButton = true;
            button.onClick.AddListener(OnClick);
        }

        public void SetInteractable(bool interactable)
        {
            button.interactable = interactable;
        }

        private void OnClick()
        {
            DoGameFunction();
        }

        /// <summary>
        /// Game.currentGame must be set when a click arrives for any of the three actions.
        /// </summary>
        private void DoGameFunction()
        {
            switch (gameFunctionType)
            {
                case GameFunctionType.FocusKeep:
                    Game.currentGame.FocusKeep();
                    break;
                case GameFunctionType.SortCardsDecks:
                    Game.currentGame.gameMenu.SortCards();
                    break;
                case GameFunctionType.SortCardsValue:
                    Game.currentGame.gameMenu.SortCardsWithBuildingValues();
                    break;
                
                default: 
                    break;
            }

        }

        public void UpdateButtons(HexCell cell)
        {
        }
    }
}
