/*
 * Fills one co-op multiplayer list row from a player's network data and game data. Name, title,
 * banner and cheat marker are set directly, then one deck icon is spawned under the decks
 * container for each unlocked deck except Keep. Each spawned icon's RectTransform is added to the
 * rebuild list. A coroutine then waits until the end of the frame and forces a layout rebuild over
 * that list, so the new children are measured after they exist.
 */
using System.Collections;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Networking;
using TerraScape.PlayerProfile;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.UI
{
    /// <summary>
    /// Entry of A Specific-Player inside the player list for Coop-MP, displays the Name, Banner, Title, and Decks (as DeckIcons)
    /// </summary>
    public class MPCoopPlayerEntry : MonoBehaviour
    {
        /// <summary>
        /// Holds the rects assigned in the Inspector plus every icon rect that SetPlayerData
        /// appends, so the list grows with each call.
        /// </summary>
        [SerializeField] private List<RectTransform> rebuildRects = new List<RectTransform>();

        [SerializeField] private TMPro.TextMeshProUGUI playerNameText;
        [SerializeField] private TMPLocalization playerTitleLoca;
        [SerializeField] private PlayerBanner2D playerBanner;

        [SerializeField] private RectTransform decksContainer;
        [SerializeField] private DeckIcon deckIconPrefab;

        [SerializeField] private GameObject cheatIcon;

        public void SetPlayerData(NetworkPlayer.NetworkPlayerData playerData, NetworkPlayer.PlayerGameData playerGameData)
        {
            playerNameText.text = playerData.displayName;
            playerTitleLoca.SetLoca(playerData.playerTitleID);
            playerBanner.SetBannerData(playerData.metaBannerData);
            cheatIcon.SetActive(playerData.isCheating);

            // Keep entries are filtered out. With unlockedDecks [Keep, X, Y], two icons are
            // spawned, for X and Y.
            for (int i = 0; i < playerGameData.unlockedDecks.Count; i++)
            {   // Skip the Prepare Deck
                if (playerGameData.unlockedDecks[i] != DeckType.Keep)
                {
                    DeckIcon deckIcon = Instantiate(deckIconPrefab, decksContainer);
                    deckIcon.SetDeck(playerGameData.unlockedDecks[i], false);
                    rebuildRects.Add(deckIcon.GetComponent<RectTransform>());
                }
            }

            // The rebuild is deferred to the end of the frame. StartCoroutine needs this
            // component's GameObject to be active.
            StartCoroutine(RebuildLayoutAtEndOfFrameCoroutine());
        }

        private IEnumerator RebuildLayoutAtEndOfFrameCoroutine()
        {
            yield return new WaitForEndOfFrame();
            RebuildLayout();
        }

        public void RebuildLayout()
        {   // IMPORTANT, rebuilding the layout is necessary to update the ui after all changes.
            Helper.ForceRebuildLayouts(rebuildRects);
        }
    }
}
