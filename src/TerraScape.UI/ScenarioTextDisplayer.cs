/*
 * Shows the current map's goal text through a localized text field and toggles its containers to
 * match. It reads global game state, so it should be called once Game.currentGame and its map info
 * are set.
 */
using TerraScape;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.UI
{
    public class ScenarioTextDisplayer : MonoBehaviour
    {
        [SerializeField] private GameObject scenarioTextContainer;
        [SerializeField] private TMPLocalization locaField;
        [SerializeField] private GameObject additionalContainer;
        /// <summary>
        /// The code only goes on when the loaded game mode is Free, a game with map info exists and
        /// the map is flagged as a scenario. Any failed check returns without touching the
        /// containers. An empty goal id hides them. A missing text field leaves them unchanged even
        /// with a valid id.
        /// </summary>
        public void SetText()
        {
            //only display text when game mode is scenario
            if (GameData.loadedData.gameMode != GameMode.Free)
                return;

            if (Game.currentGame == null || Game.currentGame.currentMapInfo == null)
                return;

            //not a scenario mission
            if(!Game.currentGame.currentMapInfo.IsScenarioTerra)
                return;

            string locaId = Game.currentGame.currentMapInfo.GoalDescriptionLoca;

            if(string.IsNullOrEmpty(locaId))
            {
                 SetContainer(false);    
                 return;
            }

            if(locaField != null)
            {
                locaField.SetLoca(locaId); 
                SetContainer(true);   
            }
        }

        /// <summary>
        /// SetActive is called only when the state actually differs, and each unassigned container
        /// is skipped.
        /// </summary>
        private void SetContainer(bool state)
        {
            if(additionalContainer != null)
            {
                if(additionalContainer.activeSelf != state)
                {
                    additionalContainer.SetActive(state);
                }
            }

            if(scenarioTextContainer != null)
            {
                if(scenarioTextContainer.activeSelf != state)
                {
                    scenarioTextContainer.SetActive(state);
                }
            }
        }
    }
}
