/*
 * Counts openings of the main menu's multiplayer panel and can be created only while the main menu
 * scene is active. Initialize looks up the MainMenu object that GetCurrentValue then polls.
 */
using UnityEngine.SceneManagement;
using TerraScape.Utilities;
using TerraScape.UI;

namespace TerraScape.Objectives
{
    public class OpenMultiplayerScreenCounter : ObjectiveCounter, IGroupDescription
    {
        private MainMenu mainMenu;

        private bool increasedCount;

        public string GetGroup => "UI/";


		public override bool CanCreate()
		{
			string currentScene = SceneManager.GetActiveScene().name;
			string mainmenuScene = SceneLoader.GetSceneName(SceneLoader.Scene.MainMenu);

			if (currentScene == mainmenuScene)
			{
				return true;
			}

			return false;
		}

        public override ObjectiveCounter Initialize()
        {
            mainMenu = FindObjectOfType<MainMenu>();

            return base.Initialize();
        }

        protected override int GetCurrentValue()
        {
            // Without a main menu, the progress is returned unchanged.
            if(mainMenu == null)
            {
                return Progress;
            }

            if(Progress > LastValue)
            {
                LastValue = Progress;
            }

            // increasedCount latches after one counted opening, so a panel left open reports
            // Progress plus one only once; seeing the panel closed re-arms the count.
            if(mainMenu.GetMultiplayerPanel().isActive && !increasedCount)
            {
                increasedCount = true;
                return Progress +1;
            }
            else if(!mainMenu.GetMultiplayerPanel().isActive && increasedCount)
            {
                increasedCount = false;
            }
            

            return Progress;
        }
    }
}
