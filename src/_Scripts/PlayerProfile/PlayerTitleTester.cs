/*
 * Lets the Inspector switch the player's title while the game runs. When game initialization
 * completes, it caches the list of all titles and the current title's loca ID. Each frame it
 * checks the updateTitle toggle, applies the title at titleIndex and refreshes titleName.
 */
using System.Collections.Generic;
using MyBox;
using UnityEngine;
using TerraScape.Gameplay;
using TerraScape.Configs;

namespace TerraScape.PlayerProfile
{
    public class PlayerTitleTester : MonoBehaviour
    {
        [SerializeField, ReadOnly]
        private string titleName = string.Empty;

        [SerializeField]
        private int titleIndex;

        [SerializeField]
        private bool updateTitle;

        private List<PlayerConfig.PlayerTitleConfig> playerTitles;

        private void Start()
        {
            GameManager.onInitializationComplete += Initialize;
        }

        private void Initialize(GameManager gameManager)
        {
            // Unsubscribing at once makes this handler run only on the first completion event.
            GameManager.onInitializationComplete -= Initialize;
            titleName = MetaProgression.GetPlayerProfileData().GetCurrentTitle().LocaID;
            playerTitles = MetaProgression.GetPlayerProfileData().GetAllTitles();
        }

        private void Update()
        {
            if (updateTitle)
            {
                // The toggle clears itself, so each request is applied once.
                updateTitle = false;

                // An index at or past the end of the title list is ignored.
                if (titleIndex < playerTitles.Count)
                {
                    MetaProgression.GetPlayerProfileData().SetTitle(playerTitles[titleIndex].ID);
                    titleName = MetaProgression.GetPlayerProfileData().GetCurrentTitle().LocaID;
                }
            }
        }
    }
}
