/*
 * Fills one versus-multiplayer ranking row. Name, title, banner and cheat marker come from the
 * network data, and the ranking label is chosen by rankingIndex. The points are shown through a
 * localized string with the score passed as a Value tag, and only the medal at rankingIndex is
 * switched on. The data container is shown at the end, after every field is set.
 */
using System.Collections.Generic;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Networking;
using TerraScape.PlayerProfile;
using UnityEngine;

namespace TerraScape.UI
{
    public class MPVSPlayerEntry : MonoBehaviour
    {
        [SerializeField] private GameObject playerDataContainer;

        [SerializeField] private TMPLocalization rankingText;
        [SerializeField] private TMPro.TextMeshProUGUI playerNameText;
        [SerializeField] private TMPLocalization pointsText;
        [SerializeField] private TMPLocalization playerTitleLoca;
        [SerializeField] private PlayerBanner2D playerBanner;
        [SerializeField] private GameObject cheatIcon;

        [SerializeField] private string pointsLocaId = "ui_multiplayer_score";
        /// <summary>
        /// rankingIndex indexes this list directly, so index 0 is first place. With the four
        /// default entries, an index of 4 or more throws.
        /// </summary>
        [SerializeField][Tooltip("MUST be in order first -> last")] 
        private List<string> rankingLocaIds = new List<string>()
        {
            "ui_multiplayer_ranking1",
            "ui_multiplayer_ranking2",
            "ui_multiplayer_ranking3",
            "ui_multiplayer_ranking4"
        };
        [SerializeField][Tooltip("MUST be in order gold -> nothing")] private List<GameObject> rankingMedals = new List<GameObject>();

        public void SetPlayerData(NetworkPlayer.NetworkPlayerData playerData, int rankingIndex)
        {
            playerNameText.text = playerData.displayName;
            playerTitleLoca.SetLoca(playerData.playerTitleID);
            playerBanner.SetBannerData(playerData.metaBannerData);

            rankingText.SetLoca(rankingLocaIds[rankingIndex]);
            cheatIcon.SetActive(playerData.isCheating);

            // The score fills the localized points string as a value tag. For example, 1250 points
            // becomes the tag text "1250".
            LocaTag[] pointslocaTags = new LocaTag[]
            {
                new LocaTag()
                {
                    locaID = playerData.points.ToString(),
                    locaTagType = Configs.LocaTagType.Value
                }
            };
            pointsText.SetLoca(pointsLocaId, pointslocaTags);

            // Medal i is active only when i equals rankingIndex, so an index past the medal count
            // leaves every medal off.
            for (int i = 0; i < rankingMedals.Count; i++)
            {
                rankingMedals[i].SetActive(i == rankingIndex);
            }

            playerDataContainer.SetActive(true);
        }
    }
}
