using TerraScape.Gameplay;
using Xunit;

namespace TerraScape.Tests
{
    public class MainMenuTests
    {
        [Fact]
        public void TheFreeGamePanelOffersTheMapPresets()
        {
            // Each test builds its own Start inside using, so the game ends even when an assertion
            // fails.
            using (Start game = new Start())
            {
                Assert.Contains("scene: MainMenu", game.Output);
                // the closed new-game panels' map texts are hidden with them
                Assert.DoesNotContain("mapLoca", game.Type("show"));
                string shown = game.Type("click Free Game");
                Assert.Contains("opened: FreeGamePanel", shown);
                Assert.Contains("nameLoca = ", shown);
            }
        }

        [Fact]
        public void QuitAsksFirstAndEndsOnYes()
        {
            using (Start game = new Start())
            {
                string shown = game.Type("click Quit");
                Assert.Contains("opened: DialogPanel", shown);
                // Quit only opens the dialog; the quit request comes from its positive button
                // alone.
                Assert.False(game.Runner.QuitRequested);
                game.Type("click positiveButton");
                Assert.True(game.Runner.QuitRequested);
            }
        }
    }
}
