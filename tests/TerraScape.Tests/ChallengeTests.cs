using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using Xunit;

namespace TerraScape.Tests
{
    public class ChallengeTests
    {
        /// <summary>
        /// Each step is split on '|' into its own input. The 'wait 2' at the end gives the game
        /// scene time to load before anything is checked.
        /// </summary>
        private const string StartFirstChallenge = "click Challenges|click Challenge_challenge_1|click Start Challenge|wait 2";

        [Fact]
        public void TheFirstChallengeStartsWithItsNameDeckExtrasAndMap()
        {
            using (Start game = new Start())
            {
                // Type returns the text the game showed during these steps, and the asserts search
                // it with Contains.
                string shown = game.Type(StartFirstChallenge.Split('|'));
                Assert.Contains("scene: Game", shown);
                Assert.Equal(GameMode.Challenge, GameData.loadedData.GetCurrentGameMode());
                Assert.Equal("challenge_1", GameData.loadedData.challengeData.challengeId);
                Assert.Equal("1001", GameData.loadedData.GetCurrentSeedString());
                Assert.Contains("text: targetPoints = 30", shown);
                Assert.Contains("text: cardName = Hunter", shown);
                Assert.Contains("text: cardName = Recycle", shown);
                Assert.Contains("text: challengeNameLocaText = Into the Woods", shown);
            }
        }

        [Fact]
        public void ABronzeMedalWinsTheChallengeAndTheRatingStartsTheUnlockedNext()
        {
            using (Start game = new Start())
            {
                game.Type(StartFirstChallenge.Split('|'));
                game.Type("click Tree");
                // Trees are placed only on forest cells, at most five of them. Placing stops once
                // the score reaches 10.
                foreach (TerraScape.Map.HexCell cell in Game.currentGame.hexGrid.cells.Where(c => !c.IsGhostCell && !c.IsUnderwater && c.CurrentFeatureType == HexCellFeature.Forest).Take(5).ToArray())
                {
                    if (Game.currentGame.localPlayer.playerData.points < 10)
                    {
                        // 'cell' takes offset coordinates: X plus Z/2, rounded toward zero, then
                        // Z. For example, X = 3 and Z = 4 give '5 4'.
                        game.Type("cell " + (cell.Coordinates.X + cell.Coordinates.Z / 2) + " " + cell.Coordinates.Z);
                    }
                }
                game.Type("wait 2");
                int points = Game.currentGame.localPlayer.playerData.points;
                // The score stays below the target of 30 shown at the start, so the win comes from
                // reaching a medal.
                Assert.InRange(points, 10, 29);
                Assert.Equal(GameOverState.ChallengeWon, Game.currentGame.localPlayer.GetGameOverState());
                ChallengeEntryData entry = GameManager.highscores.GetHighscoreDataChallenge("challenge_1");
                // A score of 20 or more earns Silver; 10 to 19 earns Bronze.
                Assert.Equal(points >= 20 ? MapRanking.Silver : MapRanking.Bronze, entry.ranking);
                Assert.Equal(points, entry.highscore);
                Assert.True(GameManager.HasNextUnlockedChallenge("challenge_1"));
                Assert.Contains("opened: MapRatingPanel", game.Type("action RatingPanel"));
                Assert.Contains("closed: MapRatingPanel", game.Type("click Next Challenge", "wait 2"));
                Assert.Equal("challenge_2", GameData.loadedData.challengeData.challengeId);
                // Going back through the main menu checks that challenge 2 can now be opened from
                // the list.
                game.Type("key Escape", "click Main Menu", "click positiveButton", "wait 2");
                string path = game.Type("click Challenges", "click Challenge_challenge_2");
                Assert.Contains("text: mapLoca = A Village Grows", path);
            }
        }

        [Fact]
        public void ALockedChallengeCannotBeChosen()
        {
            using (Start game = new Start())
            {
                game.Type("click Challenges");
                string path = game.Type("click Challenge_challenge_2", "wait 2");
                Assert.DoesNotContain("A Village Grows", path);
                Assert.DoesNotContain("scene: Game", path);
                // This is a fresh start, so no score exists for challenge 1, and challenge 2 stays
                // locked.
                Assert.Null(GameManager.highscores.GetHighscoreDataChallenge("challenge_1"));
            }
        }
        [Fact]
        public void OfflineTheWeeklyChallengeStaysClosed()
        {
            using (Start game = new Start())
            {
                string shown = game.Type("click Weekly Challenge");
                // the start panel's own description shows once it has the challenge (the menu's news has a title too)
                for (int i = 0; i < 50 && UnityEngine.GameObject.Find("WeeklyChallengePanel") != null; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    shown += game.Type("wait 0.1");
                }
                // With no date there is no challenge, so the panel never shows its title.
                Assert.DoesNotContain("titleTextField", shown);
                Assert.DoesNotContain("scene: Game", game.Type("click Start Weekly Challenge", "wait 2"));
                // The time lookup has finished but produced no date.
                Assert.True(TerraScape.Gameplay.GlobalTime.Initialized);
                Assert.False(TerraScape.Gameplay.GlobalTime.HasValue);
                Assert.Null(UnityEngine.GameObject.Find("WeeklyChallengePanel"));
            }
        }

        [Fact]
        public void TheWeeklyChallengeOfTheNetworkDateStarts()
        {
            // The local server answers every request with this date as its HTTP Date header.
            using (TimeServer server = new TimeServer("Wed, 14 Jan 2026 12:00:00 GMT"))
            using (Start game = new Start(connectivityHost: server.Address))
            {
                string shown = game.Type("click Weekly Challenge");
                // the start panel's own description shows once it has the challenge (the menu's news has a title too)
                for (int i = 0; i < 50 && !shown.Contains("descriptionLocaField"); i++)
                {
                    System.Threading.Thread.Sleep(100);
                    shown += game.Type("wait 0.1");
                }
                Assert.Contains("text: titleTextField = Weekly Challenge #2", shown);
                // closed, the popup leaves none of its texts on the menu; reopened, it shows them again
                string closed = game.Type("key Escape", "show");
                Assert.DoesNotContain("remainingTimeLocaField", closed);
                Assert.DoesNotContain("topPlayerName", closed);
                Assert.DoesNotContain("leaderboardPlayerRank", closed);
                Assert.Contains("remainingTimeLocaField", game.Type("click Weekly Challenge", "show"));
                Assert.Contains("scene: Game", game.Type("click Start Weekly Challenge", "wait 2"));
                Assert.Equal("weekly_2", GameData.loadedData.PeriodicChallenge.ID);
                Assert.Equal("weekly_2", GameData.loadedData.challengeData.challengeId);
                Assert.Equal(GameMode.Challenge, GameData.loadedData.GetCurrentGameMode());
            }
        }

        /// <summary>A time server on this machine: answers every request with the given date.</summary>
        internal sealed class TimeServer : System.IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port; Address reads it only after Start.
            /// </summary>
            private readonly System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            private readonly string date;

            public TimeServer(string date)
            {
                this.date = date;
                listener.Start();
                // Serving runs on the thread pool without being awaited, so the constructor
                // returns at once.
                System.Threading.Tasks.Task.Run(Serve);
            }

            public string Address => "127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;

            private async System.Threading.Tasks.Task Serve()
            {
                // Stop in Dispose makes the pending accept throw, which ends the loop. The empty
                // catch lets that exception end the task without being reported.
                try
                {
                    while (true)
                    {
                        // Each connection gets exactly one answer and is then closed.
                        using (System.Net.Sockets.TcpClient client = await listener.AcceptTcpClientAsync().ConfigureAwait(false))
                        using (System.IO.Stream stream = client.GetStream())
                        {
                            byte[] buffer = new byte[4096];
                            // The request is read once, up to 4096 bytes, and its content is
                            // ignored.
                            await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
                            // The answer has no body and asks for the connection to close, so only
                            // the Date header carries information.
                            byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nDate: " + date + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                            await stream.WriteAsync(answer, 0, answer.Length).ConfigureAwait(false);
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }

            public void Dispose()
            {
                listener.Stop();
            }
        }
    }
}
