/*
 * Fills the game-over screen. SetContent picks the won or lost layout from the state and looks up
 * that state's info key in the Inspector table gameOverLocas. It writes the same points and map
 * points into both layouts, so switching layouts never shows stale numbers. SetInteractable
 * toggles input through an optional CanvasGroup, and Hide closes the content.
 */
using DG.Tweening;
using System;
using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Networking;
using TerraScape.Save;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Collections;

namespace TerraScape.UI
{
    public class GameOverPanel : Panel
    {
        [Header("Won")]

        [SerializeField]
        private RectTransform contentWon;

        [SerializeField]
        private TMPLocalization infoLocaTextWon;

        [SerializeField]
        private TextMeshProUGUI scoreWon;

        [SerializeField]
        private TextMeshProUGUI scoreMapWon;

        [Header("Lost")]

        [SerializeField]
        private RectTransform contentLost;

        [SerializeField]
        private TMPLocalization infoLocaTextLost;

        [SerializeField]
        private TextMeshProUGUI scoreLost;

        [SerializeField]
        private TextMeshProUGUI scoreMapLost;

        [Header("Localization")]
        [SerializeField]
        private GameOverTextLoca[] gameOverLocas;


        public void SetInteractable(bool interactible)
        {
            // If the object has no CanvasGroup, the call silently does nothing.
            CanvasGroup group = GetComponent<CanvasGroup>();
            if(group != null)
            {
                group.interactable = interactible;
            }
        }

        public void SetContent(GameOverState gameOverState, int points, int mapPoints)
        {
            // Only SPWon and MPWon count as a win; every other state shows the lost layout.
            bool won = gameOverState == GameOverState.SPWon || gameOverState == GameOverState.MPWon;

            contentWon.gameObject.SetActive(won);
            contentLost.gameObject.SetActive(!won);

            // When no table row matches, FirstOrDefault on this struct array yields a default
            // struct whose infoLocaId is null.
            GameOverTextLoca gameOverLoca = gameOverLocas.FirstOrDefault(x => x.gameOverState == gameOverState);
            infoLocaTextWon.SetLoca(gameOverLoca.infoLocaId);
            infoLocaTextLost.SetLoca(gameOverLoca.infoLocaId);
            scoreWon.text = points.ToString();
            scoreLost.text = points.ToString();
            scoreMapWon.text = mapPoints.ToString();
            scoreMapLost.text = mapPoints.ToString();
        }

        public void Hide()
        {
            ActivateContent(false);
        }

        /// <summary>
        /// One row of the Inspector table that maps a game-over state to its info text key.
        /// </summary>
        [System.Serializable]
        public struct GameOverTextLoca
        {
            public GameOverState gameOverState;
            public string infoLocaId;
        }
    }
}
