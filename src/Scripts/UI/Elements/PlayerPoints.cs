/*
 * Drives one player's panel in the multiplayer score list. Awake caches the background's starting
 * color, shows the points text only in versus mode and shows the decks only in co-op. SetData then
 * applies identity, visibility groups, title, banner, points, decks, lost state and cheat state.
 * Turn and lost states share the background color. Each setter acts only when its flag changes,
 * uses its own color when its flag is true, and otherwise falls back to the other flag's color,
 * then to the default. Deck icons are added incrementally, so repeated SetDecks calls spawn icons
 * only for decks not yet shown.
 */
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.PlayerProfile;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class PlayerPoints : Panel
    {
        [SerializeField] private List<RectTransform> showIfLocalPlayer = new List<RectTransform>();
        [SerializeField] private List<RectTransform> showIfHost = new List<RectTransform>();
        [SerializeField] private List<RectTransform> showIfHasTurn = new List<RectTransform>();
        [SerializeField] private TMPro.TextMeshProUGUI playerNameText;
        [SerializeField] private Loca.TMPLocalization playerTitleLoca;
        [SerializeField] private PlayerBanner2D playerBanner;
        [SerializeField] private TMPro.TextMeshProUGUI currentPoints;
        [SerializeField] private RectTransform decksContainer;
        [SerializeField] private DeckIcon deckIconPrefab;

        [SerializeField] private Image backgroundImage;
        [SerializeField] private Color turnColor;
        [SerializeField] private Color hasLostColor;

        [SerializeField] private GameObject wonElement;
        [SerializeField] private GameObject cheatIcon;

        [HideInInspector] public string playerId;

        private List<DeckIcon> currentDeckIcons = new List<DeckIcon>();

        /// <summary>
        /// Nullable so the starting color is captured exactly once, whichever of Awake or SetData
        /// runs first.
        /// </summary>
        private Color? defaultColor;

        /// <summary>
        /// These flags start false and are compared with incoming values. Calling a setter with
        /// false on a fresh panel therefore changes nothing.
        /// </summary>
        private bool hasTurn;
        private bool hasLost;  // if player lost
        private bool hasWon;  // if player won
        private bool isCheating; // if player is cheating

        public void Awake()
        {
            if(defaultColor == null)
            {
                defaultColor = backgroundImage.color;
            }

            // The game mode is checked only here, so these two elements keep this visibility for
            // the panel's lifetime.
            currentPoints.gameObject.SetActive(GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS);
            decksContainer.gameObject.SetActive(GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop);
        }

        public void SetData(string playerId, string playerName, string titleLocaId, MetaBannerData bannerData, int points, List<DeckType> unlockedDecks, bool isLocalPlayer, bool isHost, bool hasLost, bool isCheating)
        {
            if (defaultColor == null)
            {
                defaultColor = backgroundImage.color;
            }

            this.playerId = playerId;

            // A null or empty name keeps the previous label and GameObject name.
            if (!string.IsNullOrEmpty(playerName))
            {
                playerNameText.text = playerName;
                // This renames the GameObject itself, so panels are identifiable by player name in
                // the hierarchy.
                name = $"MPPlayerPoints {playerName}";
            }

            foreach (RectTransform rt in showIfLocalPlayer)
            {
                rt.gameObject.SetActive(isLocalPlayer);
            }

            foreach (RectTransform rt in showIfHost)
            {
                rt.gameObject.SetActive(isHost);
            }

            SetTitle(titleLocaId);
            SetBanner(bannerData);
            SetPoints(points);
            SetDecks(unlockedDecks);
            SetLost(hasLost);
            SetIsCheating(isCheating);
        }

        public void SetTitle(string titleLocaId)
        {
            playerTitleLoca.SetLoca(titleLocaId);
            RebuildLayout();
        }

        public void SetBanner(MetaBannerData bannerData)
        {
            playerBanner.SetBannerData(bannerData);
        }

        public void SetPoints(int points)
        {
            currentPoints.text = points.ToString();
            RebuildLayout();
        }

        public void SetDecks(List<DeckType> decks)
        {
            // Null or empty input leaves the existing icons untouched.
            if (decks != null && decks.Count > 0)
            {
                // Copied so removals below do not alter the caller's list.
                List<DeckType> unlockedDecks = new List<DeckType>(decks);
                if (unlockedDecks.Contains(DeckType.Keep))
                {   // Remove Prepare, because its not a "real" Deck
                    unlockedDecks.Remove(DeckType.Keep);
                }

                // Example: with icons for A and B already shown, decks [Keep, A, B, C] leave only
                // C to instantiate. Icons are never removed here, so a deck missing from a later
                // list keeps its icon.
                for (int i = 0; i < currentDeckIcons.Count; i++)
                {
                    if (unlockedDecks.Contains(currentDeckIcons[i].DeckType))
                    {   // Filter DeckTypes, that are already up to date
                        unlockedDecks.Remove(currentDeckIcons[i].DeckType);
                    }
                }

                for (int i = 0; i < unlockedDecks.Count; i++)
                {
                    DeckIcon deckIcon = Instantiate(deckIconPrefab, decksContainer);
                    deckIcon.SetDeck(unlockedDecks[i], false);
                    currentDeckIcons.Add(deckIcon);
                }

                // The forced update runs only when new icons were spawned in this call.
                if (unlockedDecks.Count > 0)
                {   // To Align correctly, if localplayer joins a already hosted MpGame
                    decksContainer.ForceUpdateRectTransforms();
                }
            }
        }

        public void SetTurnHighlight(bool hasTurn)
        {
            if (this.hasTurn != hasTurn)
            {
                foreach (RectTransform rt in showIfHasTurn)
                {
                    rt.gameObject.SetActive(hasTurn);
                }

                // When the turn ends, the lost color takes over if the player has lost, otherwise
                // the default. defaultColor must already be set by Awake or SetData.
                backgroundImage.color = hasTurn ? turnColor : (hasLost ? hasLostColor : defaultColor.Value);

                this.hasTurn = hasTurn;
            }
        }

        /// <summary>
        /// Sets the Ui-Element indicator, if a player has lost
        /// </summary>
        public void SetLost(bool hasLost = true)
        {
            if (this.hasLost != hasLost)
            {
                // When the lost state is cleared, the turn color is restored if the player still
                // has the turn.
                backgroundImage.color = hasLost ? hasLostColor : (hasTurn ? turnColor : defaultColor.Value);

                this.hasLost = hasLost;
            }
        }

        /// <summary>
        /// Sets the Ui-Element indicator, if a player has won
        /// </summary>
        public void SetWon(bool hasWon = true)
        {
            if(this.hasWon != hasWon)
            {
                // wonElement is optional, but the flag is updated either way, so a later call with
                // the same value is ignored.
                if(wonElement != null)
                {
                    wonElement.SetActive(hasWon);
                }
                this.hasWon = hasWon;
            }
        }

        public void SetIsCheating(bool hasCheated = true)
        {
            if(isCheating != hasCheated)
            {
                if (cheatIcon != null)
                {
                    cheatIcon.SetActive(hasCheated);
                }
                this.isCheating = hasCheated;
            }
        }
    }
}
