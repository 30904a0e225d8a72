/*
 * Sets itself up on Start as the shared static instance: it runs first-launch setup, initialises
 * configs and settings, loads highscore data and then fires two static completion callbacks. Its
 * static methods then serve the rest of the game: they forward challenge lookups and rewards to
 * the serialized Challenges asset, record points and medals in the shared highscore data, and set
 * the pause state. Scene transitions (main menu, new game, retry, next challenge) follow one
 * pattern: fade the overlay in if there is one, store the current highscore, save it
 * asynchronously, and only inside the save callback rebuild GameData.loadedData and load the
 * scene. Static members that read _gameManager or highscores rely on Initialize having run first.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TerraScape.Configs;
using TerraScape.HintSystem;
using TerraScape.Networking;
using TerraScape.Save;
using TerraScape.Settings;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TerraScape.Gameplay
{
    public class GameManager : MonoBehaviour
    {
        [Header("Information")] [SerializeField]
        public Configurations configs;
        [SerializeField] public GameSettings gameSettings;
        [SerializeField] private Challenges challenges;
        [SerializeField] private LoadingScreen loadingScreen;
        /// <summary>
        /// Assigned in Initialize; the challenge, reward and loading-screen helpers dereference it
        /// without a null check, so they must not run before Initialize.
        /// </summary>
        public static GameManager _gameManager;
        public static OverlayPanel overlayPanel;
        /// <summary>
        /// Created and loaded in Initialize and shared by every highscore, points, medals and save
        /// helper below.
        /// </summary>
        public static HighscoreData highscores;
        /// <summary>
        /// Invoked at the end of Initialize with this instance and cleared in OnDestroy, so
        /// subscribers have to register again for any later manager.
        /// </summary>
        public static Action<GameManager> onInitializationComplete;
        /// <summary>
        /// Invoked right after onInitializationComplete but not cleared in OnDestroy, so its
        /// subscribers stay attached across manager instances.
        /// </summary>
        public static Action onPersistentInitializationComplete;

        private void OnApplicationQuit()
        {
            TaskHelper.CancelAllTokenSources();
        }

        private void OnApplicationFocus(bool focus)
        {
            // Passes the inverse of the focus flag, so the frame-rate target is applied for the
            // unfocused case whenever the window loses focus.
            GraphicSettings.ApplyTargetFpsStatic(!focus);
        }

        private void Update()
        {
            // Play stats only accumulate while unpaused and while a game with a local player
            // exists; each frame adds that frame's elapsed seconds.
            if (!CurrentSettings.isPaused && Game.currentGame != null && Game.currentGame.localPlayer != null)
            {
                Game.currentGame.localPlayer.AddGameStats(Time.deltaTime);
            }
        }

        private void Start()
        {
            Initialize();
        }

        private void OnDestroy()
        {
            // Drops static subscribers so they do not outlive this manager, and DOTween.Clear
            // removes any remaining tweens along with it.
            CurrentSettings.languageChangeEvent = null;
            onInitializationComplete = null;
            DOTween.Clear();
        }

        public void Initialize()
        {
            // The instance is set first so that code reached later in this method, including the
            // callbacks, can already use the static helpers.
            _gameManager = this;
            // Runs before configs and settings are initialised, so first-launch state is in place
            // before anything reads it.
            DoVersionSpecificStuff();
            configs.InitStaticConfigs();
            configs.InitData();
            gameSettings.InitStaticGameSettings();
            
            // Can be null when the scene has no OverlayPanel; the transition methods then run
            // their action immediately instead of after a fade.
            overlayPanel = FindObjectOfType<OverlayPanel>();
            highscores = new HighscoreData();
            highscores.Load();
            onInitializationComplete?.Invoke(this);
            onPersistentInitializationComplete?.Invoke();
        }

        private void DoVersionSpecificStuff()
        {
            string lastPlayedVersion = CurrentSettings.GetLastPlayedVersion();
            // A null or empty last-played version is treated as a first launch, and the stored
            // hint data is reset to a default HintData serialised as JSON. The version is recorded
            // afterwards either way.
            if(lastPlayedVersion == null || lastPlayedVersion == "")
            {
                CurrentSettings.SetCurrentHintData(JsonUtility.ToJson(new HintData()));
            }
            CurrentSettings.SetLastPlayedVersion();
        }

        public static void TryShowLoadingScreen()
        {
            // Instantiates a new loading screen on each call; no existing instance is looked for.
            if (_gameManager.loadingScreen != null)
            {
                Instantiate(_gameManager.loadingScreen);
            }
        }

        public static bool PlayerIsCheating()
        {
            // With no running game or no local player, the player counts as not cheating.
            if (Game.currentGame == null || Game.currentGame.localPlayer == null) return false;
            return Game.currentGame.localPlayer.CheckIfPlayerIsCheating();
        }

        public static bool IsTestBuild()
        {
            return GameSettings.gameSettings.isTestBuild;
        }

        public static bool SteamHighscoresAndAchievementsAvailable()
        {
            // Both conditions must hold; for example, a release build with a non-cheating player
            // gives true, and a test build gives false whatever the player does.
            return !IsTestBuild() && !PlayerIsCheating();
        }

        public static KeepUpgradeStep GetChallengeKeepUpgradeStep()
        {
            return _gameManager.challenges.GetChallengeKeepUpgradeStep();
        }

        public static List<Challenge> GetChallenges()
        {
            return _gameManager.challenges.GetChallenges();
        }

        public static Challenge GetChallengeById(string id)
        {
            return _gameManager.challenges.GetChallengeById(id);
        }

        public static Challenge GetChallengeAfterId(string id)
        {
            return _gameManager.challenges.GetChallengeAfterId(id);
        }

        public static bool HasNextUnlockedChallenge(string id)
        {
            // The next challenge counts as unlocked if it already has a ranking other than None,
            // or if the given challenge has one. For example, finishing the given challenge with
            // Bronze unlocks the next; with no record for either the result is false, as it is
            // when there is no next challenge.
            var afterId = GetChallengeAfterId(id);

            if(afterId != null)
            {
                // check if already done challenge
                var challengeData = highscores.GetHighscoreDataChallenge(afterId.ChallengeData.challengeId);
                if (challengeData != null && challengeData.ranking != MapRanking.None)
                {
                    return true;
                }

                var challengeBeforeData = highscores.GetHighscoreDataChallenge(id);
                if(challengeBeforeData == null)
                {
                    return false;
                }
                return challengeBeforeData.ranking != MapRanking.None;
            }

            return false;
        }

        public static bool HasNextChallenge(string id)
        {
            var afterId = GetChallengeAfterId(id);
            if (afterId == null) return false;

            return true;
        }


        public static bool HasNextPlayableChallenge(string id)
        {
            var afterId = GetChallengeAfterId(id);
            // Only the challenge that directly follows is checked; a non-playable one gives false
            // even if later ones are playable.
            if (afterId == null) return false;

            return afterId.IsPlayable;
        }

        public static int GetChallengeRewardByRanking(MapRanking mapRanking)
        {
            // None and any unlisted ranking give a reward of 0.
            switch (mapRanking)
            {
                case MapRanking.Bronze:
                    return _gameManager.challenges.RewardBronze;
                case MapRanking.Silver:
                    return _gameManager.challenges.RewardSilver;
                case MapRanking.Gold:
                    return _gameManager.challenges.RewardGold;
                case MapRanking.None:
                default:
                    return 0;
            }
        }

        public static bool IsNewChallengeHighscore(MapRanking newRanking, out MapRanking previousRanking)
        {
            MapRanking prevRanking = MapRanking.None;
            // For periodic challenges the previous ranking is derived from the stored score
            // through the challenge's own ranking thresholds. A new highscore needs a strictly
            // better ranking by the enum's numeric order, so an equal ranking returns false.
            if (GameData.loadedData.IsPeriodicChallenge)
            {
                PeriodicChallenge periodicChallenge = GameData.loadedData.PeriodicChallenge;
                int score = MetaProgression.GetData.PeriodicChallengeData.GetScore(periodicChallenge.ID);
                prevRanking = periodicChallenge.GetMapRanking(score);
                previousRanking = prevRanking;
                return prevRanking < newRanking;
            }
            else
            {
                var challengeData = highscores.GetHighscoreDataChallenge(GameData.loadedData.challengeData.challengeId);
                // Defaults to None before the stored record is looked up, so the out value is
                // always assigned.
                previousRanking = prevRanking;

                if (challengeData != null)
                {
                    previousRanking = challengeData.ranking;
                    return previousRanking < newRanking;
                }
                else
                {
                    // With no stored record, any ranking counts as new and previousRanking stays
                    // None.
                    return true;
                }
            }
        }

        public static PeriodicChallenges GetPeriodicChallengesData()
        {
            return _gameManager.challenges.GetPeriodicChallengesScriptable();
        }

        public static void AddCurrentHighscore()
        {
            highscores.AddCurrentHighscoreData();
        }

        public static void AddCurrentHighscoreAndSave()
        {
            highscores.AddCurrentHighscoreData(true);
        }

        public static void AddNewPoints(int points)
        {
            highscores.AddNewPoints(points);
        }

        public static void AddNewPointsAndSave(int points)
        {
            highscores.AddNewPoints(points);
            // Points are added first and then persisted, so the save includes them.
            highscores.Save();
        }

        public static void AddNewMedals(int medals)
        {
            highscores.AddNewMedals(medals);
        }

        public static void AddNewMedalsAndSave(int medals)
        {
            highscores.AddNewMedals(medals);
            highscores.Save();
        }

        public static void Continue()
        {
            SetPaused(false);
        }

        public static void TogglePause()
        {
            SetPaused(!CurrentSettings.isPaused);
        }

        public static void SetPaused(bool paused, bool adjustUI = true)
        {
            // When adjustUI is false only the flag changes and the game menu is left as it is.
            CurrentSettings.isPaused = paused;

            if (Game.currentGame != null && adjustUI)
            {
                Game.currentGame.gameMenu.SetPaused(paused);
            }
        }

        public static void LoadSceneStatic(SceneLoader.Scene scene)
        {
            // In a multiplayer game where this client is the host, the scene change goes through
            // the network manager's server so connected clients follow; otherwise the scene loads
            // locally.
            if(GameData.loadedData != null && GameData.loadedData.IsCurrentGameModeMultiplayer()
                && Mirror.NetworkClient.activeHost)
            {
                NetworkManager._networkManager.ServerChangeScene(SceneLoader.GetSceneName(scene));
            }
            else
            {
                if (scene == SceneLoader.Scene.MainMenu)
                {
                    // The main menu is not reloaded when it is already loaded; other scenes always
                    // load.
                    if (SceneLoader.IsSceneLoaded(scene))
                    {
                        return;
                    }
                }
                SceneLoader.LoadAddressableSceneStatic(scene);
            }
        }

        public static void OpenMainMenu()
        {
            var scene = SceneManager.GetActiveScene();
            // The action stores the highscore, unpauses, saves and then loads the main menu in the
            // save callback, ignoring whether the save succeeded.
            Action action = () =>
            {
                LoadingScreen.Create(SceneLoader.Scene.MainMenu,"MainMenu");
                AddCurrentHighscore();
                SetPaused(false);

                highscores.Save(success =>
                {
                    LoadSceneStatic(SceneLoader.Scene.MainMenu);

                });
            };
            
            
            // When the active scene is already the main menu, nothing is saved or loaded; only an
            // open MultiplayerJoinPanel, if one is found, is cancelled.
            if (!scene.name.Equals(SceneLoader.GetSceneName(SceneLoader.Scene.MainMenu)))
            {
                if (overlayPanel != null)
                {
                    overlayPanel.StartFadeIn(action);
                }
                else
                {
                    action.Invoke();
                }
            }
            else
            {
                var join = FindObjectOfType<MultiplayerJoinPanel>();
                if (join != null)
                {
                    join.Cancel();
                }
            }
        }

        public static void StartNewGame()
        {
            Action action = () =>
            {
                TryShowLoadingScreen();
                AddCurrentHighscore();
                highscores.Save(success =>
                {
                    // These defaults (big rectangular forest map, zero offsets, Free mode) are
                    // used only when no game data is loaded; otherwise the current settings carry
                    // over into a fresh GameData.
                    MapSize mapSize = MapSize.BIG;
                    MapShape mapShape = MapShape.Rectangle;
                    LandscapeType landscapeType = LandscapeType.Forest;
                    int offset = 0;
                    Vector2 normOffset = Vector2.zero;

                    GameMode gameModeToUse = GameMode.Free;
                    if (GameData.loadedData != null)
                    {
                        mapSize = GameData.loadedData.GetCurrentMapSize();
                        mapShape = GameData.loadedData.GetCurrentMapShape();
                        landscapeType = GameData.loadedData.GetCurrentLandscape();
                        offset = GameData.loadedData.GetElevationOffset();
                        normOffset = GameData.loadedData.GetCurrentNormalizedOffset();

                        gameModeToUse = GameData.loadedData.GetCurrentGameMode();
                    }

                    UnityEngine.Debug.Log("START NEW GAME");
                    GameData.loadedData = new GameData(mapSize, mapShape, landscapeType, offset, normOffset, gameModeToUse);
                    LoadSceneStatic(SceneLoader.Scene.Game);
                });
            };
            if (overlayPanel != null)
            {
                overlayPanel.StartFadeIn(action);
            }
            else
            {
                action.Invoke();
            }
        }

        public static void Retry()
        {
            Action action = () =>
            {
                TryShowLoadingScreen();
                AddCurrentHighscore();
                highscores.Save(success =>
                {
                    if (GameData.loadedData != null)
                    {
                        if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge 
                            && GameData.loadedData.challengeData != null)
                        {
                            // Periodic challenges are rebuilt from their own definition, while
                            // regular challenges are looked up again by id and recreated from the
                            // challenge asset.
                            if (GameData.loadedData.IsPeriodicChallenge)
                            {
                                GameData.loadedData = GameData.loadedData.PeriodicChallenge.GetGameData();
                            }
                            else
                            {
                                Challenge challenge = GetChallengeById(GameData.loadedData.challengeData.challengeId);
                                UnityEngine.Debug.Log("RETRY CHALLENGE: " + challenge.ChallengeData.challengeId);
                                GameData.loadedData = new GameData(challenge);
                            }
                        }
                        else
                        {
                            // Other modes copy the current map data and clear the modified cells,
                            // so the retry starts on the same seed without the player's changes.
                            MapData mapData = new MapData(GameData.loadedData.mapData);
                            mapData.modifiedCellDatas.Clear();
                            UnityEngine.Debug.Log("RETRY GAME: " + mapData.seed);
                            GameData.loadedData = new GameData(mapData,
                                GameData.loadedData.GetCurrentGameMode());
                        }                       
                    }
                    // The game scene is loaded even when no game data was loaded, which keeps the
                    // previous GameData.loadedData value.
                    LoadSceneStatic(SceneLoader.Scene.Game);
                });
            };
            if(overlayPanel != null)
            {
                overlayPanel.StartFadeIn(action);
            }
            else
            {
                action.Invoke();
            }
        }

        public static void NextChallenge()
        {
            // The highscore is stored before the fade, unlike the other transitions, which store
            // it inside the action.
            AddCurrentHighscore();
            Action action = () =>
            {
                TryShowLoadingScreen();
                highscores.Save(success =>
                {
                    if (GameData.loadedData != null)
                    {
                        if (GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge
                        && GameData.loadedData.challengeData != null)
                        {
                            Challenge nextChallenge = GetChallengeAfterId(GameData.loadedData.challengeData.challengeId);
                            if (nextChallenge != null)
                            {
                                UnityEngine.Debug.Log("NEXT CHALLENGE: " + nextChallenge.ChallengeData.challengeId);
                                GameData.loadedData = new GameData(nextChallenge);
                                LoadSceneStatic(SceneLoader.Scene.Game);
                                // Returns once the next challenge is loading; every other path
                                // falls back to OpenMainMenu, which stores and saves the highscore
                                // again.
                                return;
                            }
                            else
                            {
                                OpenMainMenu();
                            }
                        }                         
                        else
                        {
                            OpenMainMenu();
                        }
                    }
                    else
                    {
                        OpenMainMenu();
                    }
                });
            };
            if (overlayPanel != null)
            {
                overlayPanel.StartFadeIn(action);
            }
            else
            {
                action.Invoke();
            }
        }

        public static void SaveQuit()
        {
            AddCurrentHighscore();
            // The game state is saved first, and the highscores are saved and the application quit
            // only when that save reports success; on failure nothing quits.
            SaveLoadManager.Instance.Save(success=>
            {
                if (success)
                {
                    highscores.Save(a =>
                    {
                        Quit();
                    });
                }
            },false);       
        }

        public static void Quit()
        {
            Application.Quit();
        }

       
    }


}
