using System;
using System.IO;
using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.Host;
using TerraScape.PlayerProfile;
using TerraScape.SeasonalEvents;
using TerraScape.Settings;
using TerraScape.UI;
using Xunit;

namespace TerraScape.Tests
{
    public class ProfileAndNoticesTests
    {
        private const string NewMediumSquareGame = "click Free Game|click Medium Square|click customSeedInput|type 4242|click startButton|wait 2";

        [Fact]
        public void TheProfileShowsTheNameLevelAndTitlesAndKeepsThePickedTitle()
        {
            string folder = Path.Combine(Path.GetTempPath(), "terrascape-profile-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (Start game = new Start(folder))
                {
                    string shown = game.Type("click PlayerProfileMenuItem");
                    Assert.Contains("opened: PlayerProfilePanel", shown);
                    Assert.Contains("text: nameField = " + PlayerInfo.GetName(), game.Output);
                    Assert.Contains("text: levelField = 1", game.Output);
                    shown = game.Type("click Titles");
                    Assert.Contains("text: locaField = Settler", shown);
                    Assert.Contains("text: locaField = Ruler", shown);
                    Assert.Contains("text: titleLocaField = Architect", game.Type("click Architect"));
                    game.Type("quit");
                }
                using (Start game = new Start(folder))
                {
                    Assert.Contains("text: playerTitleLoca = Architect", game.Output);
                    // back to the first title, which the other tests' players show
                    game.Type("click PlayerProfileMenuItem", "click Titles", "click Settler");
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ANewProfileGetsEachCategorysDefaultBannerThatTheLeaderboardDetailsCarry()
        {
            using (Start game = new Start())
            {
                MetaBannerData banner = MetaProgression.GetPlayerProfileData().BannerData;
                PlayerConfig config = Configurations._configs.playerConfig;
                int[] details = new[] { 100, 261210, 120000 }.Concat(banner.GetCurrentBannerDataAsIntArray()).ToArray();
                var carried = MetaBannerData.GetBannerDataFromLeaderboardDetails(details);
                foreach (PlayerConfig.PlayerBannerCategory category in config.bannerCategories)
                {
                    string id = category.PlayerBannerConfigs[category.DefaultBannerArrayElementIndex].ID;
                    Assert.Equal(id, banner.GetCurrentBannderID(category.Type));
                    Assert.Contains(category.Colors, c => c == banner.GetCurrentBannerColor(category.Type));
                    Assert.Equal(id, carried.Single(e => e.Type == category.Type).ID);
                }
            }
        }

        [Fact]
        public void AKeepUpgradeAndTheUnlockedDeckAreNotifiedThenListedInTheHistory()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame.Split('|'));
                HexCell keep = Game.currentGame.hexGrid.cells.First(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None
                    && Enum.GetValues(typeof(HexDirection)).Cast<HexDirection>().All(d => c.GetNeighbor(d) != null && !c.GetNeighbor(d).IsGhostCell && !c.GetNeighbor(d).IsUnderwater));
                Game.currentGame.AddBuilding(BuildingType.Keep, LegendaryBuildingType.None, 1);
                string placed = game.Type("click Keep", "cell " + (keep.Coordinates.X + keep.Coordinates.Z / 2) + " " + keep.Coordinates.Z, "wait 2");
                Assert.Contains("opened: UpgradeKeepNotification", placed);
                game.Type("click KeepButton", "click DeckTreeButton_Medieval");
                string confirmed = game.Type("click Confirm", "wait 2");
                Assert.Contains("opened: UnlockDeckAndBuildingNotification", confirmed);
                Assert.Contains("text: unlockLoca = New building unlocked: Watchtower", confirmed);
                Assert.Contains("closed: UnlockDeckAndBuildingNotification", game.Type("wait 5"));
                NotificationType[] listed = Game.currentGame.gameMenu.GetNotificationHistoryPanel().GetEntryData().Select(e => e.notificationType).ToArray();
                Assert.Contains(NotificationType.UpgradeKeep, listed);
                Assert.Contains(NotificationType.UnlockDeck, listed);
                // the history, closed, shows no entry; opened, it lists the notifications' texts
                Assert.DoesNotContain("textLocalization", game.Type("show"));
                string history = game.Type("click Notifications", "show");
                Assert.Contains("panel: NotificationHistoryPanel", history);
                Assert.Contains("text: textLocalization = Keep Upgrade", history);
                Assert.Contains("text: textLocalization = New deck unlocked: Medieval", history);
                Assert.DoesNotContain("panel: NotificationHistoryPanel", game.Type("click Notifications", "show"));
            }
        }

        [Fact]
        public void ABuildingUnlockedByItsDecksLevelIsNamedInTheNoticeAndInTheHistory()
        {
            using (Start game = new Start())
            {
                game.Type("click Multiplayer", "click Host Game", "click Host Online", "click Start Game", "wait 3");
                // in a versus game each building raises its deck's level: the Forest deck's 20th level unlocks the Lumberjack
                game.Type("action Console", "type buildings add Tree 10", "key Enter", "click Tree");
                string shown = "";
                for (int i = 0; i < 20 && !shown.Contains("opened: UnlockDeckAndBuildingNotification"); i++)
                {
                    if (Game.currentGame.localPlayer.GetNumberOfLeftDeckSelections() > 0)
                    {
                        game.Type("wait 2", "click DeckButton", "click DeckSelectionButton(Clone)", "wait 2", "click Tree");
                    }
                    HexCell cell = Game.currentGame.hexGrid.cells.First(c => Game.currentGame.CheckBuildable(Configurations._configs.buildings.GetBuildingByType(BuildingType.Tree), c));
                    shown += game.Type("cell " + (cell.Coordinates.X + cell.Coordinates.Z / 2) + " " + cell.Coordinates.Z);
                }
                Assert.Contains("text: unlockLoca = New building unlocked: Lumberjack", shown);
                Assert.Contains("closed: UnlockDeckAndBuildingNotification", game.Type("wait 5"));
                Assert.Contains("text: textLocalization = New building unlocked: Lumberjack", game.Type("click Notifications", "show"));
            }
        }

        [Fact]
        public void TheSeasonalEventOfTheDateDecoratesTheMenuAndItsSnowGoesWhenTheSettingIsSwitchedOff()
        {
            using (Start game = new Start())
            {
                DateTime now = DateTime.UtcNow;
                bool christmas = now.Month == 12 || (now.Month == 1 && now.Day <= 6);
                Assert.Equal(christmas ? SeasonalEventType.Christmas : SeasonalEventType.None, SeasonalEventManager.Instance.CurrentSeasonalEventType);
                Assert.Equal(christmas, UnityEngine.GameObject.Find("ChristmasDecoration") != null);
                Assert.Equal(christmas ? 1f : 0f, MainMenuScene.TerrainMaterial.GetFloat("_SnowAmount"));
                game.Type("click Settings", "click seasonalEventShadersToggle", "click Apply");
                Assert.False(CurrentSettings.ReadSeasonalEventShadersToggledAsBoolean());
                Assert.Equal(0f, MainMenuScene.TerrainMaterial.GetFloat("_SnowAmount"));
            }
        }

        [Fact]
        public void TheLoadingScreenShowsATipWhileTheGameLoadsAndThenGoes()
        {
            using (Start game = new Start())
            {
                string[] shown = null;
                LoadingScreen.onComplete += () => shown = UnityEngine.Object.FindObjectOfType<LoadingScreen>().GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).ToArray();
                game.Type(NewMediumSquareGame.Split('|'));
                Assert.NotNull(shown);
                Assert.Contains("Generating the map...", shown);
                Assert.Contains(shown, t => t.StartsWith("Buildings gain points") || t.StartsWith("Merge buildings") || t.StartsWith("Upgrade your keep"));
                Assert.False(LoadingScreen.Exists);
            }
        }

        [Fact]
        public void TheLogOfAHostedGameRecordsTheBuildingThePlayerPlaced()
        {
            using (Start game = new Start())
            {
                game.Type("click Multiplayer", "click Host Game", "click Host Online", "click Start Game", "wait 3");
                HexCell cell = Game.currentGame.hexGrid.cells.First(c => Game.currentGame.CheckBuildable(Configurations._configs.buildings.GetBuildingByType(BuildingType.Tree), c));
                game.Type("click Tree", "cell " + (cell.Coordinates.X + cell.Coordinates.Z / 2) + " " + cell.Coordinates.Z, "wait 2");
                LogData built = GameData.loadedData.logs.Single(l => l.logType == TerraScape.Gameplay.LogType.BuiltBuilding);
                Assert.Equal(BuildingType.Tree, built.buildingType);
                Assert.Equal(cell.Coordinates, built.coordinates);
                Assert.Equal(Game.currentGame.localPlayer.GetPlayerDisplayName(), built.playerName);
                string text = string.Join("|", UnityEngine.Object.FindObjectsOfType<LogEntry>().SelectMany(e => e.GetComponentsInChildren<TMPro.TMP_Text>(true)).Select(t => t.text));
                Assert.Contains(built.playerName + " built Building Tree for " + built.points + " points", System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", ""));
            }
        }

        [Fact]
        public void TheLogShowsItsNewestEntryFirstOnceItReusesItsEntries()
        {
            using (Start game = new Start())
            {
                game.Type("click Multiplayer", "click Host Game", "click Host Online", "click Start Game", "wait 3");
                Game.currentGame.AddBuilding(BuildingType.Tree, LegendaryBuildingType.None, 7);
                game.Type("click Tree");
                foreach (HexCell cell in Game.currentGame.hexGrid.cells.Where(c => Game.currentGame.CheckBuildable(Configurations._configs.buildings.GetBuildingByType(BuildingType.Tree), c)).Take(12).ToList())
                {
                    game.Type("cell " + (cell.Coordinates.X + cell.Coordinates.Z / 2) + " " + cell.Coordinates.Z);
                }
                string[] newestFirst = GameData.loadedData.logs.Where(l => l.logType == TerraScape.Gameplay.LogType.BuiltBuilding).Reverse().Take(10).Select(l => l.points.ToString()).ToArray();
                Assert.True(newestFirst.Distinct().Count() > 1);
                string shown = System.Text.RegularExpressions.Regex.Replace(game.Type("show"), "<[^>]*>", "");
                Assert.Equal(newestFirst, System.Text.RegularExpressions.Regex.Matches(shown, " built Building Tree for (\\d+) points").Select(m => m.Groups[1].Value));
            }
        }

        [Fact]
        public void TheTutorialPanelOpensAndCloses()
        {
            using (Start game = new Start())
            {
                game.Type(NewMediumSquareGame.Split('|'));
                Assert.Contains("opened: TutorialPanel", game.Type("click Tutorial"));
                Assert.Contains("closed: TutorialPanel", game.Type("click Close Tutorial"));
            }
        }
    }
}
