/*
 * Shows player banners after a delay. In multiplayer coop mode it gathers the player IDs of every
 * NetworkPlayer in the scene and gives one ID to each banner slot in turn. In any other mode every
 * banner shows the one ID passed in. Both paths run a coroutine that hides all banners, waits
 * delay seconds, then activates and initializes them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TerraScape.Gameplay;
using TerraScape.Networking;

namespace TerraScape.PlayerProfile
{
    public class KeepBanners : MonoBehaviour
    {
        [SerializeField]
        private PlayerBanner3D[] playerBanners;

        [SerializeField]
        private float delay = 2f;

        public void Initialize(string playerID)
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                CoopBanners();
                return;
            }

            SingleBanner(playerID);
        }

        private void SingleBanner(string playerID)
        {
            StartCoroutine(DelayedSingleBannerCreation(playerID));
        }

        private IEnumerator DelayedSingleBannerCreation(string playerID)
        {
            // Banners stay hidden for the whole delay and are shown again only as each one is
            // initialized.
            for (int i = 0; i < playerBanners.Length; i++)
            {
                playerBanners[i].gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(delay);

            for (int i = 0; i < playerBanners.Length; i++)
            {
                playerBanners[i].gameObject.SetActive(true);
                playerBanners[i].Initialize(playerID);
            }
        }

        private void CoopBanners()
        {
            var networkPlayers = GetNetworkPlayers();

            string[] ids = new string[networkPlayers.Count];

            // IDs follow whatever order FindObjectsOfType returns, and that order decides which
            // banner slot each player gets.
            for (int i = 0; i < networkPlayers.Count; i++)
            {
                ids[i] = networkPlayers[i].playerData.playerId;
            }

            StartCoroutine(DelayedMultiBannerCreation(ids));
        }

        private IEnumerator DelayedMultiBannerCreation(string[] playerIDs)
        {
            for (int i = 0; i < playerBanners.Length; i++)
            {
                playerBanners[i].gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(delay);

            for (int i = 0; i < playerBanners.Length; i++)
            {
                // Slots beyond the player count stay hidden; for example, with three banners and
                // two players the third stays inactive. Players beyond the banner count get no
                // banner.
                if (i < playerIDs.Length)
                {
                    playerBanners[i].gameObject.SetActive(true);
                    playerBanners[i].Initialize(playerIDs[i]);
                }
            }
        }

        private List<NetworkPlayer> GetNetworkPlayers()
        {
            return FindObjectsOfType<NetworkPlayer>().ToList();
        }
    }
}
