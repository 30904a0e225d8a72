using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mirror;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.Networking;
using TerraScape.UI;
using Xunit;

namespace TerraScape.Tests
{
    /// <summary>
    /// Two players on one machine: this process hosts a Steam lobby from the main menu, a second program (the game started as
    /// `dotnet run --project host` does, with its own data folder and Steam user, sharing the Steam folder) lists it, joins it
    /// over the loopback address and plays.
    /// </summary>
    public sealed class MultiplayerTests : IDisposable
    {
        private string steamFolder;
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own port and Steam
        /// folder.
        /// </summary>
        private readonly string port = FreePort().ToString();
        private Player second;

        public MultiplayerTests()
        {
            // These variables configure the host in this process. The second program gets its own
            // values in Player.
            NewSteamFolder();
            Environment.SetEnvironmentVariable("TERRASCAPE_STEAM_PORT", port);
            Environment.SetEnvironmentVariable("TERRASCAPE_STEAM_ID", "76561198000000101");
            Environment.SetEnvironmentVariable("TERRASCAPE_STEAM_NAME", "Hosty");
        }

        public void Dispose()
        {
            // The second program is stopped first, so it no longer uses the Steam folder deleted
            // below.
            second?.Dispose();
            foreach (string name in new[] { "TERRASCAPE_STEAM_DIR", "TERRASCAPE_STEAM_PORT", "TERRASCAPE_STEAM_ID", "TERRASCAPE_STEAM_NAME" })
            {
                Environment.SetEnvironmentVariable(name, null);
            }
            try
            {
                // A file still held open can make deletion fail; the folder is then left behind
                // rather than failing the test.
                Directory.Delete(steamFolder, true);
            }
            catch (IOException)
            {
            }
        }

        private void NewSteamFolder()
        {
            steamFolder = Path.Combine(Path.GetTempPath(), "terrascape-steam-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(steamFolder);
            Environment.SetEnvironmentVariable("TERRASCAPE_STEAM_DIR", steamFolder);
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port. The listener is stopped at once so
            // the game can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        /// <summary>Hosts a lobby here and joins it from the second program, both sides running frames until each shows what it waits for.</summary>
        private void HostAndJoin(Start game, string seed = null)
        {
            // The seed is written after the host panel opens and before Host Online creates the
            // lobby from its settings.
            game.Type("click Multiplayer", "click Host Game");
            if (seed != null)
            {
                // the host settings' seed field
                UnityEngine.Object.FindObjectsOfType<MultiplayerStartPane>().Single(p => p.name == "MultiplayerStartPane").customSeedInput.text = seed;
            }
            // The wait runs a frame so the lobby exists before its name is checked.
            string hosted = game.Type("wait", "click Host Online");
            Assert.Contains("lobbyName = Hosty's Lobby", hosted);
            // The second program starts only once the lobby exists, so its list can show it.
            second = new Player(game, steamFolder, port);
            second.Type("click Multiplayer", "click Join Game");
            Assert.True(second.WaitFor("lobbyName = Hosty's Lobby"), second.Output);
            second.Type("click Join");
            // Joining needs frames on both sides, since the host must accept the connection, so
            // Pump is used rather than WaitFor.
            Assert.True(Pump(game, () => Players() == 2 && second.Output.Contains("text: nameText = Hosty")), second.Output);
        }

        private static int Players()
        {
            // The host counts itself, so 2 means host and joiner, and 1 means nobody joined.
            return TerraScape.Networking.NetworkManager._networkManager.connectedPlayersCount;
        }

        /// <summary>Runs both games a second at a time, the host on while the second program runs, until the condition holds (at most a minute).</summary>
        private bool Pump(Start game, Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            // The condition is checked before any frame, so one that already holds returns at
            // once. On timeout this returns false rather than throwing.
            while (!done())
            {
                if (clock.Elapsed > TimeSpan.FromSeconds(60))
                {
                    return false;
                }
                game.Type("wait");
                // Type on the second program also idles the host until the output arrives, so the
                // host keeps running meanwhile.
                second.Type("wait");
            }
            return true;
        }

        [Fact]
        public void ASecondProgramListsTheHostedLobbyAndJoinsIt()
        {
            using (Start game = new Start())
            {
                HostAndJoin(game);
                Assert.Contains("STEAM: OnLobbyEntered: Hosty's Lobby", second.Output);
                // the joiner's lobby shows the lobby's name as it is entered
                second.Type("wait");
                // Only the latest screen's output counts, so a lobby name shown on an earlier
                // screen cannot satisfy this.
                Assert.Contains("text: lobbyName = Hosty's Lobby", second.Output.Substring(second.Output.LastIndexOf("scene: ")));
                Assert.Contains("NETWORK PLAYER: RpcUpdateGameData", second.Output);
                Assert.Contains("PlayerDataChangedHook displayName = Hosty, steamId = 76561198000000101", second.Output);
            }
        }

        [Fact]
        public void TheJoiningPlayerKeepsTheIdAndColourTheHostGaveItAndBothLobbyListsShowIt()
        {
            using (Start game = new Start())
            {
                HostAndJoin(game);
                Assert.True(Pump(game, () => second.Output.Contains("text: nameText = Joey")), second.Output);
                // On the host, the joiner is the only player that is not local.
                NetworkPlayer joey = TerraScape.Networking.NetworkManager._networkManager.connectedPlayers.Single(p => !p.isLocalPlayer);
                Assert.Equal("Joey", joey.NetworkplayerData.playerName);
                // The colour must have been assigned, not left at the default of Color.
                Assert.NotEqual(new UnityEngine.Color(0, 0, 0, 0), joey.NetworkplayerData.playerColor);
                // The trailing space keeps an id such as 1 from matching a longer id that starts
                // with it.
                Assert.Contains("PlayerDataChangedHook displayName = Joey, steamId = 76561198000000102 playerId = " + joey.GetPlayerId() + " ", second.Output);
                // Entries are named "LobbyPlayerEntry <name> <id>".
                Assert.Contains(UnityEngine.Object.FindObjectsOfType<LobbyPlayerEntry>(), e => e.name == "LobbyPlayerEntry Joey " + joey.GetPlayerId());
            }
        }

        [Fact]
        public void TheHostStartsTheGameAndItsTurnPassesToTheSecondProgram()
        {
            using (Start game = new Start())
            {
                HostAndJoin(game);
                game.Type("click Start Game");
                // The host moves first, so the joiner first sees the turn held by Hosty.
                Assert.True(Pump(game, () => second.Output.Contains("TurnDataChangedHook - hasTurn: True, turn: 1, someoneWon: False [displayName = Hosty")), second.Output);
                Assert.Contains("RpcOnGameStarted [displayName = Hosty", second.Output);
                Assert.Contains("scene: Game", game.Output);
                Assert.Contains("playerNameText = Hosty", game.Output);
                Assert.Contains("playerNameText = Joey", game.Output);

                // the End Turn button's action (the button itself comes once a keep and a deck are chosen)
                TerraScape.Gameplay.Game.currentGame.OnEndTurnButtonClicked();
                Assert.True(Pump(game, () => second.Output.Contains("GAME: StartLocalPlayerNextTurn: ")), second.Output);
                Assert.Contains("TurnDataChangedHook - hasTurn: True, turn: 1, someoneWon: False [displayName = Joey", second.Output);
                Assert.False(TerraScape.Gameplay.Game.currentGame.localPlayer.HasTurn);
            }
        }

        [Fact]
        public void TheJoinersPointsPanelListsBothPlayersFromTheStart()
        {
            using (Start game = new Start())
            {
                HostAndJoin(game);
                game.Type("click Start Game");
                Assert.True(Pump(game, () => second.Output.Contains("TurnDataChangedHook - hasTurn: True, turn: 1, someoneWon: False [displayName = Hosty")), second.Output);
                // the list comes as the joiner is ready in the game's scene, during the host's first turn
                Assert.True(Pump(game, () =>
                {
                    // If no game scene has been shown yet, LastIndexOf gives -1 and Max keeps the
                    // whole output searchable instead of throwing.
                    string shown = second.Output.Substring(Math.Max(0, second.Output.LastIndexOf("scene: Game", StringComparison.Ordinal)));
                    return shown.Contains("text: playerNameText = Hosty") && shown.Contains("text: playerNameText = Joey");
                }), second.Output);
                // The joiner's turn never began, so the list was there before any turn passed.
                Assert.DoesNotContain("GAME: StartLocalPlayerNextTurn: ", second.Output);
            }
        }

        private static string Offset(HexCell c)
        {
            return (c.Coordinates.X + c.Coordinates.Z / 2) + " " + c.Coordinates.Z;
        }

        private static int Forests(HexCell c)
        {
            // Neighbours off the grid are null and not counted.
            return Enum.GetValues(typeof(HexDirection)).Cast<HexDirection>().Count(d => c.GetNeighbor(d) != null && c.GetNeighbor(d).CurrentFeatureType == HexCellFeature.Forest);
        }

        /// <summary>A versus game hosted (after the given host settings), joined and started, on a map whose seed leaves room for the players' keeps.</summary>
        private Start StartOnAMapWithRoomForKeeps(params string[] hostSettings)
        {
            Start game = new Start();
            game.Type(hostSettings);
            // The fixed seed gives every test built on this the same map. The joiner's output must
            // name that same seed.
            HostAndJoin(game, "4242");
            game.Type("click Start Game");
            Assert.True(Pump(game, () => second.Output.Contains("TurnDataChangedHook - hasTurn: True, turn: 1, someoneWon: False [displayName = Hosty")), second.Output);
            Assert.Contains("\"seed\":\"4242\"", second.Output);
            return game;
        }

        /// <summary>
        /// The host's first turn as a person plays it: a keep (granted as the console and the rewards grant cards) placed, trees
        /// beside forests up to the deck threshold, a deck chosen; then the End Turn button shows. Returns the keep's cell.
        /// </summary>
        private static HexCell PlayFirstTurn(Start game)
        {
            Game current = Game.currentGame;
            List<HexCell> free = current.hexGrid.cells.Where(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None).ToList();
            // This waits up to ten seconds for the host's turn to begin.
            for (int i = 0; i < 10 && !current.localPlayer.HasTurn; i++)
            {
                game.Type("wait 1");
            }
            // One keep card is granted, as the console would.
            current.AddBuilding(BuildingType.Keep, LegendaryBuildingType.None, 1);
            // the first cell where the game lets the keep stand
            HexCell keep = current.hexGrid.cells.First(c => current.CheckBuildable(Configurations._configs.buildings.GetBuildingByType(BuildingType.Keep), c));
            game.Type("click Keep", "cell " + Offset(keep), "wait 2", "click Tree");
            Assert.Equal(BuildingType.Keep, keep.BuildingType);
            // Buildability is checked once, before any tree is placed. Cells with the most forest
            // neighbours come first.
            foreach (HexCell cell in free.Where(c => current.CheckBuildable(Configurations._configs.buildings.GetBuildingByType(BuildingType.Tree), c)).OrderByDescending(Forests).ToList())
            {
                // Placing stops as soon as a deck selection is earned, which is the threshold the
                // summary speaks of.
                if (current.localPlayer.GetNumberOfLeftDeckSelections() > 0)
                {
                    break;
                }
                game.Type("cell " + Offset(cell));
            }
            // End Turn stays hidden until a deck is chosen.
            Assert.False(IngameMultiplayerPanel.Instance.IsNextTurnButtonActive);
            game.Type("wait 2", "click DeckButton", "click DeckSelectionButton(Clone)", "wait 2");
            return keep;
        }

        [Fact]
        public void TheHostEndsItsTurnByTheButtonAndTheOtherPlayerSeesItsBuildings()
        {
            using (Start game = StartOnAMapWithRoomForKeeps())
            {
                game.Type("wait 2");
                HexCell keep = PlayFirstTurn(game);
                NetworkPlayer me = Game.currentGame.localPlayer;
                // The message gathers the player's state, so a failure shows why the button is
                // missing.
                Assert.True(IngameMultiplayerPanel.Instance.IsNextTurnButtonActive, "keep " + me.GetCurrentKeepLevel() + " chose " + me.GetChoseDeckOrExtraThisTurn() + " left " + me.GetNumberOfLeftDeckSelections() + " points " + me.GetCurrentPoints() + " turn " + me.HasTurn + " " + game.Output);
                int points = Game.currentGame.localPlayer.GetCurrentPoints();
                game.Type("click End Turn");
                Assert.True(Pump(game, () => second.Output.Contains("GAME: StartLocalPlayerNextTurn: ")), second.Output);
                Assert.False(Game.currentGame.localPlayer.HasTurn);
                // the other program places the host's buildings and shows its points
                string seen = second.Output.Substring(second.Output.IndexOf("RpcOnPlayerBuiltBuilding Keep at " + keep.Coordinates, StringComparison.Ordinal));
                Assert.Contains("RpcOnPlayerBuiltBuilding Tree", seen);
                Assert.DoesNotContain("[Exception]", seen);
                second.Type("show");
                // Hosty's row must read name, then title, then the points the host itself counted.
                Assert.Matches("playerNameText = Hosty\\r?\\ntext: playerTitleLoca = [^\\n]*\\ntext: currentPoints = " + points + "\\r?\\n", second.Output);
            }
        }

        [Fact]
        public void APlayerWhoLeavesIsWaitedForUntilTheHostStopsWaitingAndTheTurnComesBack()
        {
            using (Start game = StartOnAMapWithRoomForKeeps())
            {
                game.Type("wait 2");
                PlayFirstTurn(game);
                game.Type("click End Turn");
                Assert.True(Pump(game, () => second.Output.Contains("GAME: StartLocalPlayerNextTurn: ")), second.Output);
                // Nulling second keeps the class Dispose from disposing the finished program
                // again.
                second.Dispose();
                second = null;
                string waiting = game.Type("wait 2");
                // Only the countdown's leading characters are checked, so the exact second left
                // does not matter.
                Assert.Contains("text: waitingForReconnectCountdownText = 4:5", waiting);
                // While the host waits, the lobby's disconnected-users entry holds the leaver's
                // id. Stopping the wait empties it.
                Assert.Equal("76561198000000102", Steamworks.SteamMatchmaking.GetLobbyData(Terrascape.Steamworks.SteamLobby.steamLobbyId, Terrascape.Steamworks.SteamLobby.disconnectedUsersKey));
                string stopped = game.Type("click Stop Waiting", "wait 2");
                Assert.Contains("closed: WaitingForReconnectPanel", stopped);
                Assert.Contains("opened: OwnTurnOverlay", stopped);
                Assert.True(Game.currentGame.localPlayer.HasTurn);
                Assert.Equal(string.Empty, Steamworks.SteamMatchmaking.GetLobbyData(Terrascape.Steamworks.SteamLobby.steamLobbyId, Terrascape.Steamworks.SteamLobby.disconnectedUsersKey));
            }
        }

        [Fact]
        public void APlayerWhoLeavesAndJoinsAgainComesBackIntoTheRunningGame()
        {
            using (Start game = new Start())
            {
                HostAndJoin(game);
                game.Type("click Start Game");
                Assert.True(Pump(game, () => second.Output.Contains("TurnDataChangedHook - hasTurn: True, turn: 1, someoneWon: False [displayName = Hosty")), second.Output);
                second.Dispose();
                second = null;
                Assert.Contains("text: waitingForReconnectCountdownText = 4:5", game.Type("wait 2"));
                // The new program has the same Steam id and folder but a fresh data folder, so it
                // returns as the same user with nothing saved.
                second = new Player(game, steamFolder, port);
                second.Type("click Multiplayer", "click Join Game");
                Assert.True(second.WaitFor("lobbyName = Hosty's Lobby"), second.Output);
                second.Type("click Join");
                // it comes back into the running game: the same map, both players' points
                Assert.True(Pump(game, () => second.Output.Contains("text: playerNameText = Hosty") && second.Output.Contains("text: playerNameText = Joey")), second.Output);
                Assert.Equal(2, Players());
                // The map line the host shows must appear unchanged on the rejoined program.
                string map = System.Text.RegularExpressions.Regex.Match(game.Output, "text: textField = Map: [^\\r\\n]*").Value;
                Assert.True(map.Length > 0 && second.Output.Contains(map), second.Output);
            }
        }

        [Fact]
        public void WhenTheHostQuitsTheJoinerGoesBackToTheMainMenu()
        {
            using (Start game = StartOnAMapWithRoomForKeeps())
            {
                game.Type("key Escape", "click Quit", "click Yes");
                Assert.True(game.Runner.QuitRequested);
                // the joiner's program, left in the game, opens the main menu
                Assert.True(Pump(game, () => second.Output.IndexOf("opened: MainMenu", second.Output.LastIndexOf("scene: Game", StringComparison.Ordinal), StringComparison.Ordinal) > 0), second.Output);
            }
        }

        [Fact]
        public void AVersusGameEndsAfterTheRoundInWhichAPlayerReachedTheGoal()
        {
            // the goal left at the dropdown's first value, 240 on Small Squircle
            using (Start game = StartOnAMapWithRoomForKeeps())
            {
                Assert.Contains("text: targetPoints = 240", game.Output);
                // the goal's points open the map rating, which the deck selection waits behind until it is closed
                Assert.Contains("opened: MapRatingPanel", game.Type("wait 2", "action Console", "type points add 250", "key Enter"));
                Assert.Contains("closed: MapRatingPanel", game.Type("action RatingPanel"));
                PlayFirstTurn(game);
                int points = Game.currentGame.localPlayer.GetCurrentPoints();
                game.Type("click End Turn");
                Assert.True(Pump(game, () => second.Output.Contains("GAME: StartLocalPlayerNextTurn: ")), second.Output);
                // the other player's turn, the round's last: a keep, a deck, End Turn
                HexCell keep = Game.currentGame.hexGrid.cells.First(c => Game.currentGame.CheckBuildable(Configurations._configs.buildings.GetBuildingByType(BuildingType.Keep), c));
                // The joiner places a keep, gets 30 points and ends the round, so the host ranks
                // first and Joey second with 30.
                second.Type("action Console", "type buildings add Keep", "key Enter", "click Keep", "cell " + Offset(keep), "wait 2", "action Console", "type points add 30", "key Enter", "wait 2", "click DeckButton", "click DeckSelectionButton(Clone)", "wait 2", "click End Turn");
                Assert.True(Pump(game, () => second.Output.Contains("opened: MultiplayerVSGameOverPanel")), second.Output);
                foreach (string output in new[] { game.Output, second.Output })
                {
                    // The [\s\S]* parts span line breaks between the ranking rows.
                    Assert.Matches("opened: MultiplayerVSGameOverPanel\\r?\\n[\\s\\S]*rankingText = 1st\\r?\\ntext: playerNameText = Hosty\\r?\\ntext: pointsText = " + points + " Points\\r?\\n[\\s\\S]*rankingText = 2nd\\r?\\ntext: playerNameText = Joey\\r?\\ntext: pointsText = 30 Points", output);
                }
            }
        }

        [Fact]
        public void ALanGameIsHostedAndJoinedByAddressThroughTheKcpTransport()
        {
            using (Start game = new Start())
            {
                string lanPort = FreePort().ToString();
                // The KCP port is set before Host LAN, and the joiner is given the same port.
                Environment.SetEnvironmentVariable("TERRASCAPE_KCP_PORT", lanPort);
                Assert.Contains("text: heading = Host LAN Game", game.Type("click Multiplayer", "click Host Game", "click Host LAN"));
                Assert.Contains("text: lobbyName = LAN Lobby", game.Type("click inputField", "type Hosty", "click positiveButton", "wait"));
                Assert.True(NetworkServer.active);
                Assert.IsType<kcp2k.KcpTransport>(Mirror.Transport.active);
                second = new Player(game, steamFolder, port, null, lanPort);
                second.Type("click Multiplayer", "click Join Game", "click Join LAN", "click inputField", "type Joey", "click positiveButton", "click inputField", "type 127.0.0.1", "click positiveButton");
                // both lobby lists show both players
                Assert.True(Pump(game, () => Players() == 2 && second.Output.Contains("text: nameText = Hosty") && second.Output.Contains("text: nameText = Joey")), second.Output);
                // The second word of an entry's name is the player's name.
                Assert.Equal(new[] { "Hosty", "Joey" }, UnityEngine.Object.FindObjectsOfType<LobbyPlayerEntry>().Select(e => e.name.Split(' ')[1]).OrderBy(n => n));
                Assert.Contains("JOIN SERVER LAN... tcp4://127.0.0.1/", second.Output);
                game.Type("click Start Game");
                Assert.True(Pump(game, () => second.Output.Contains("TurnDataChangedHook - hasTurn: True, turn: 1, someoneWon: False [displayName = Hosty")), second.Output);
                Assert.Contains("scene: Game", second.Output);
            }
        }

        [Fact]
        public void AHostedLobbyShowsNoHostButtonAndTheTabLeftShowsNoLobby()
        {
            using (Start game = new Start())
            {
                Environment.SetEnvironmentVariable("TERRASCAPE_KCP_PORT", FreePort().ToString());
                Assert.Contains("text: lobbyName = LAN Lobby", game.Type("click Multiplayer", "click Host Game", "click Host LAN", "click inputField", "type Hosty", "click positiveButton", "wait"));
                // While a LAN lobby is hosted, there is no Host Online button to click.
                Assert.Contains("nothing on screen is named or labelled \"Host Online\"", game.Type("click Host Online"));
                Assert.DoesNotContain("lobbyName", game.Type("click Leave Lobby", "click Host Game", "show"));
                Assert.Contains("text: heading = Host LAN Game", game.Type("click Host LAN"));
            }
        }

        [Fact]
        public void BackOnAHostedLanLobbyLeavesItAndClosesTheMultiplayerPanel()
        {
            using (Start game = new Start())
            {
                string lanPort = FreePort().ToString();
                Environment.SetEnvironmentVariable("TERRASCAPE_KCP_PORT", lanPort);
                Assert.Contains("text: lobbyName = LAN Lobby", game.Type("click Multiplayer", "click Host Game", "click Host LAN", "click inputField", "type Hosty", "click positiveButton", "wait"));
                // Escape leaves the LAN lobby and stops the server, so a later join reaches no
                // server and no client connects.
                Assert.Contains("closed: MultiplayerPanel", game.Type("key Escape"));
                Assert.False(NetworkServer.active);
                Assert.DoesNotContain("lobbyName", game.Type("click Multiplayer"));
                second = new Player(game, steamFolder, port, null, lanPort);
                second.Type("click Multiplayer", "click Join Game", "click Join LAN", "click inputField", "type Joey", "click positiveButton", "click inputField", "type 127.0.0.1", "click positiveButton", "wait 3");
                Assert.Contains("JOIN SERVER LAN... tcp4://127.0.0.1/", second.Output);
                Assert.DoesNotContain("OnClientConnect", second.Output);
            }
        }

        [Fact]
        public void InACoopGameBothPlayersShareTheMapThePointsAndTheGoal()
        {
            using (Start game = new Start())
            {
                // Coop is toggled first. HostAndJoin opening the host panel again must keep that
                // choice.
                game.Type("click Multiplayer", "click Host Game", "click mpModeCoopToggle");
                HostAndJoin(game);
                game.Type("click Start Game");
                Assert.True(Pump(game, () => second.Output.Contains("TurnDataChangedHook - hasTurn: True, turn: 1, someoneWon: False [displayName = Hosty")), second.Output);
                Assert.Equal(GameMode.MultiplayerCoop, GameData.loadedData.GetCurrentGameMode());
                // The joiner's copy of the game data carries the coop mode.
                Assert.Contains("\"gameMode\":3,", second.Output);
                string goal = "text: targetPoints = " + PointsManager.TargetMapPoints;
                Assert.Contains(goal, game.Output);
                Assert.True(Pump(game, () => second.Output.Contains(goal)), second.Output);
                game.Type("wait 2", "click Tree");
                // First tries cells in order, clicking each one, and stops at the first cell that
                // really takes a tree.
                HexCell cell = Game.currentGame.hexGrid.cells.Where(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.None && c.BuildingType == BuildingType.None).OrderByDescending(Forests).ToList().First(c =>
                {
                    game.Type("cell " + Offset(c));
                    return c.BuildingType == BuildingType.Tree;
                });
                game.Type("wait 2");
                int points = Game.currentGame.localPlayer.GetCurrentPoints();
                Assert.True(points > 0);
                Assert.True(Pump(game, () => second.Output.Contains("playerName Joey points: " + points)), second.Output);
                Assert.Contains("RpcOnPlayerBuiltBuilding Tree at " + cell.Coordinates, second.Output);
            }
        }

        [Fact]
        public void ACoopGameInWhichNoOneCanBuildAnyMoreEndsWithTheGameOverPanelOnBothPrograms()
        {
            using (Start game = StartOnAMapWithRoomForKeeps("click Multiplayer", "click Host Game", "click mpModeCoopToggle"))
            {
                // the host's keep, upgraded, and its five trees recycled: no card and no deck left to it, and the joiner was dealt none
                HexCell keep = Game.currentGame.hexGrid.cells.First(c => Game.currentGame.CheckBuildable(Configurations._configs.buildings.GetBuildingByType(BuildingType.Keep), c));
                // The keep is upgraded through the keep menu's deck tree and confirmed.
                game.Type("wait 2", "action Console", "type buildings add Keep", "key Enter", "click Keep", "cell " + Offset(keep), "wait 2", "click KeepButton", "click DeckTreeButton_Medieval", "click Confirm", "wait 2");
                // The five Recycle actions match the five trees the summary speaks of.
                game.Type("click Tree", "action Recycle", "action Recycle", "action Recycle", "action Recycle", "action Recycle", "wait 2", "click End Turn");
                Assert.True(Pump(game, () => second.Output.Contains("opened: MultiplayerCoopGameOverPanel")), second.Output);
                foreach (string output in new[] { game.Output, second.Output })
                {
                    Assert.Matches("opened: MultiplayerCoopGameOverPanel\\r?\\n[\\s\\S]*tierLoca = No Tier[\\s\\S]*playerNameText = Hosty[\\s\\S]*playerNameText = Joey", output);
                }
                // the shared points: the joiner counts the keep's first upgrade (no new model) and the trees the host recycled
                Assert.Equal(10, Game.currentGame.localPlayer.GetCurrentPoints());
                Assert.Equal("10", System.Text.RegularExpressions.Regex.Matches(second.Output, "playerName Joey points: (\\d+) ").Last().Groups[1].Value);
                // each panel's Main Menu, selected first: the joiner's gamepad presses it, the host clicks it, and both are back in the main menu
                int seen = second.Output.Length;
                second.Type("pad buttonSouth");
                Assert.Contains("opened: MainMenu", second.Output.Substring(seen));
                Assert.Contains("opened: MainMenu", game.Type("click Main Menu"));
            }
        }

        [Fact]
        public void AHostedGameSavedFromThePauseMenuIsHostedAgainFromTheHostPanelWithItsBuilding()
        {
            using (Start game = new Start())
            {
                // Here the game is hosted alone; no second program joins.
                game.Type("click Multiplayer", "click Host Game", "wait", "click Host Online", "click Start Game", "wait 2");
                HexCell cell = Game.currentGame.hexGrid.cells.First(c => Game.currentGame.CheckBuildable(Configurations._configs.buildings.GetBuildingByType(BuildingType.Tree), c));
                game.Type("click Tree", "cell " + Offset(cell));
                Assert.Equal(BuildingType.Tree, cell.BuildingType);
                HexCoordinates tree = cell.Coordinates;
                Assert.Contains("text = The game has been saved.", game.Type("key Escape", "click Save", "click newSaveNameInput", "type Our Game", "click newSaveButton"));
                // Main Menu asks first, and the positive button confirms leaving.
                game.Type("click okayButton", "click Main Menu", "click positiveButton", "wait 2");
                string loaded = game.Type("click Multiplayer", "click Host Game", "click Load Game", "click Our Game");
                Assert.Contains("closed: LoadPanel", loaded);
                Assert.Contains("scene: Game", game.Type("click Host Online", "click Start Game", "wait 2"));
                // The tree must stand at the same coordinates after loading.
                Assert.Equal(BuildingType.Tree, Game.currentGame.hexGrid.GetCell(tree).BuildingType);
            }
        }

        [Fact]
        public void ALobbyOfAnotherGameVersionIsListedWithItsVersionAndNotJoined()
        {
            using (Start game = new Start())
            {
                game.Type("click Multiplayer", "click Host Game", "click Host Online");
                // The second program runs as version 0.9.0, so the listed lobby shows the host's
                // 1.0.0 and the join must not start.
                second = new Player(game, steamFolder, port, "0.9.0");
                second.Type("click Multiplayer", "click Join Game");
                Assert.True(second.WaitFor("versionText = 1.0.0"), second.Output);
                second.Type("click Join");
                game.Type("wait");
                Assert.DoesNotContain("JOIN SERVER STEAM", second.Output);
                // Only the host stays connected.
                Assert.Equal(1, Players());
            }
        }

        /// <summary>The second program, fed lines on its standard input; its output is gathered as it comes.</summary>
        private sealed class Player : IDisposable
        {
            private readonly Process process;
            private readonly Start host;
            private readonly StringBuilder output = new StringBuilder();
            /// <summary>
            /// Each Player gets its own data folder, so its saves and settings never mix with the
            /// host's.
            /// </summary>
            private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "terrascape-tests-" + Guid.NewGuid().ToString("N"));

            public Player(Start host, string steamFolder, string port, string version = null, string lanPort = "0")
            {
                this.host = host;
                Directory.CreateDirectory(dataFolder);
                // The host DLL built next to the tests is run with dotnet, with all three streams
                // redirected so it can be driven and read.
                ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "TerraScape.Host.dll") + "\"")
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    WorkingDirectory = dataFolder,
                };
                start.Environment["TERRASCAPE_DATA"] = dataFolder;
                start.Environment["TERRASCAPE_STEAM_DIR"] = steamFolder;
                start.Environment["TERRASCAPE_STEAM_PORT"] = port;
                start.Environment["TERRASCAPE_STEAM_ID"] = "76561198000000102";
                start.Environment["TERRASCAPE_STEAM_NAME"] = "Joey";
                // "0" is used unless a LAN port is given.
                start.Environment["TERRASCAPE_KCP_PORT"] = lanPort;
                if (version != null)
                {
                    start.Environment["TERRASCAPE_VERSION"] = version;
                }
                process = Process.Start(start);
                // Output arrives on other threads, which is why every access to the builder locks
                // it.
                process.OutputDataReceived += (sender, e) => Append(e.Data);
                process.ErrorDataReceived += (sender, e) => Append(e.Data);
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                Assert.True(WaitFor("scene: MainMenu"), Output);
            }

            public string Output
            {
                get
                {
                    lock (output)
                    {
                        return output.ToString();
                    }
                }
            }

            private void Append(string line)
            {
                // A null line marks the end of the stream and is skipped.
                if (line != null)
                {
                    lock (output)
                    {
                        output.AppendLine(line);
                    }
                }
            }

            /// <summary>Types the lines, and waits until the program has taken them (it prints its changes after each).</summary>
            public void Type(params string[] lines)
            {
                foreach (string line in lines)
                {
                    process.StandardInput.WriteLine(line);
                    // Every line is followed by "show", and each show prints one "scene: " line.
                    // That count tells when the program has taken all the lines.
                    process.StandardInput.WriteLine("show");
                    process.StandardInput.Flush();
                }
                int shows = lines.Length;
                Stopwatch clock = Stopwatch.StartNew();
                int seen = Count("scene: ");
                // Type returns without failing after a minute or once the program exits; callers
                // check the output themselves.
                while (Count("scene: ") < seen + shows && clock.Elapsed < TimeSpan.FromSeconds(60) && !process.HasExited)
                {
                    Idle();
                }
            }

            private int Count(string text)
            {
                string all = Output;
                int count = 0;
                // The search starts again one character on, so overlapping matches are counted
                // too.
                for (int at = all.IndexOf(text, StringComparison.Ordinal); at >= 0; at = all.IndexOf(text, at + 1, StringComparison.Ordinal))
                {
                    count++;
                }
                return count;
            }

            public bool WaitFor(string text)
            {
                Stopwatch clock = Stopwatch.StartNew();
                while (!Output.Contains(text))
                {
                    if (clock.Elapsed > TimeSpan.FromSeconds(60) || process.HasExited)
                    {
                        // One last check after the timeout or the exit catches text that arrived
                        // in the meantime.
                        return Output.Contains(text);
                    }
                    Idle();
                }
                return true;
            }

            /// <summary>While this program works, the hosting game runs on at about the same pace.</summary>
            private void Idle()
            {
                // Each idle step advances the host 0.05 seconds and sleeps 50 ms, keeping the two
                // programs at about the same pace.
                host.Type("wait 0.05");
                Thread.Sleep(50);
            }

            public void Dispose()
            {
                if (!process.HasExited)
                {
                    // The program is asked to quit and given ten seconds; only then is it killed.
                    process.StandardInput.WriteLine("quit");
                    process.StandardInput.Flush();
                    if (!process.WaitForExit(10000))
                    {
                        process.Kill();
                        process.WaitForExit();
                    }
                }
                process.Dispose();
                try
                {
                    // A folder still in use stays behind; its IOException is ignored.
                    Directory.Delete(dataFolder, true);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
