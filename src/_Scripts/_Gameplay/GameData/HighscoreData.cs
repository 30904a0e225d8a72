/*
 * Keeps the local player's best results and writes them through FileAccess to the highscore save
 * file under the default save path. Three lists are kept: scores per map size and shape, tier
 * scores per map, and scores per challenge. Each list is merged so that a stored entry changes
 * only when a new result beats it. AddCurrentHighscoreData reads the running game, builds the
 * entry that fits its mode, merges it and queues a Steam leaderboard upload. Save first runs
 * AddNewPointsAndMedalsToEntry, then stamps the version and writes the file; Load replaces the
 * lists from the file depending on its version.
 */
using System;
using System.Collections.Generic;
using TerraScape.Leaderboards;
using TerraScape.Saving;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [Serializable]
    public class HighscoreData
    {
        public static string saveName = "highscores";
        public static string saveAppendix = ".save";
        private static string backupName = "highscores_backup";
        /// <summary>
        /// Every Save writes this from currentHighscoreSaveVersion, and ApplyLoadedData reads it
        /// back to decide whether the loaded lists are kept.
        /// </summary>
        [SerializeField] private string version;
        /// <summary>
        /// The entries are reference objects, since their fields are set in place through the list
        /// indexer. The getters below therefore hand out the stored objects themselves, not copies.
        /// </summary>
        [SerializeField] public List<HighscoreEntryData> highscoreDatas = new List<HighscoreEntryData>();
        [SerializeField] public List<TierHighscoreEntryData> tierHighscoreDatas = new List<TierHighscoreEntryData>();
        [SerializeField] public List<ChallengeEntryData> challengeDatas = new List<ChallengeEntryData>();

        /// <summary>
        /// This value must match the case in ApplyLoadedData that keeps data. Files written with a
        /// version that has no matching case fall into the default branch and are reset on load.
        /// </summary>
        public static string currentHighscoreSaveVersion = "v0003";

        /// <summary>
        /// Raised at the end of AddCurrentHighscoreData for every mode except periodic challenges,
        /// once the game, player and Steam checks pass, even when nothing was recorded.
        /// </summary>
        public Action onAddNewMedal;

        /// <summary>
        /// AddNewPoints and AddNewMedals add to these running totals. They are cleared only in
        /// AddNewPointsAndMedalsToEntry, when the current game is a non-scenario kingdom map in
        /// free mode.
        /// </summary>
        private int newPoints = 0;
        private int newMedals = 0;
        
        /// <summary>
        /// Creates a backup of Highscore Data
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static private void CreateBackupHighscoreData()
        {
            //Create a copy of the highscore save (if there is one)
            FileAccess.Instance.Copy(FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), saveName, saveAppendix), 
                                     FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), backupName, saveAppendix));
        }
        
        /// <summary>
        /// Passing saveInstant runs the full Save, including AddNewPointsAndMedalsToEntry, which
        /// may reset the counter right after this addition.
        /// </summary>
        public void AddNewPoints(int points, bool saveInstant = false)
        {
            newPoints += points;

            if (saveInstant)
                Save();
        }
        
        public void AddNewMedals(int medals, bool saveInstant = false)
        {
            newMedals += medals;

            if (saveInstant)
                Save();
        }
        
        /// <summary>
        /// A linear search on the size and shape pair: the first match wins, and null means there
        /// is no entry yet.
        /// </summary>
        public HighscoreEntryData GetHighscoreDataForMap(MapSize mapSize, MapShape mapShape)
        {
            for (int i = 0; i < highscoreDatas.Count; i++)
            {
                if (highscoreDatas[i].mapSize == mapSize && highscoreDatas[i].mapShape == mapShape)
                {
                    return highscoreDatas[i];
                }
            }

            return null;
        }

        public TierHighscoreEntryData GetTierHighscoreDataForMap(MapSize mapSize, MapShape mapShape)
        {
            for (int i = 0; i < tierHighscoreDatas.Count; i++)
            {
                if (tierHighscoreDatas[i].mapSize == mapSize && tierHighscoreDatas[i].mapShape == mapShape)
                {
                    return tierHighscoreDatas[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Matching is ordinal and case-sensitive through string.Equals.
        /// </summary>
        public ChallengeEntryData GetHighscoreDataChallenge(string challengeId)
        {
            for (int i = 0; i < challengeDatas.Count; i++)
            {
                if (challengeDatas[i].challengeId.Equals(challengeId))
                {
                    return challengeDatas[i];
                }
            }

            return null;
        }

        public void AddCurrentHighscoreData(bool saveInstant = true)
        {
            GameData gameData = GameData.loadedData;
            
            // Nothing is recorded without loaded game data, a running game and a local player. The
            // method also stops when Steam highscores are not available.
            if (gameData != null && Game.currentGame != null && Game.currentGame.localPlayer != null)
            {
                if (!GameManager.SteamHighscoresAndAchievementsAvailable())
                    return;

                int currentPoints = Game.currentGame.localPlayer.GetCurrentPoints();
                 
                // Free mode records only on kingdom maps, as a tier entry. Other free maps fall
                // through to the medal callback without storing anything.
                if (gameData.GetCurrentGameMode() == GameMode.Free)
                {
                    TerraScape.Configs.Map map = Configurations._configs.mapInfos.GetMapBySizeAndShape(gameData.GetCurrentMapSize(), gameData.GetCurrentMapShape());
                    
                    if (map != null && map.IsKingdomTerra)
                    {
                        TierHighscoreEntryData highscoreData = new TierHighscoreEntryData(gameData.GetCurrentMapSize(), 
                                                                                      gameData.GetCurrentMapShape(),
                                                                                      currentPoints,
                                                                                      map.GetCurrentReachedTierFromPoints(currentPoints, GameData.defaultGameSpeedPointsMultiplier).tierType);
                        AddTierHighscoreData(highscoreData, saveInstant);
                        // After the merge the stored entry exists, so this lookup is not null. A
                        // result equal to or above the stored best, including a tie, is sent to
                        // the leaderboard.
                        if (currentPoints >= GetTierHighscoreDataForMap(gameData.GetCurrentMapSize(), gameData.GetCurrentMapShape()).highscore)
                            SaveFreeTerraHighscoreToSteamLeaderboards(map, currentPoints);
                    }
                }
                else if(gameData.GetCurrentGameMode() == GameMode.Challenge)
                {
                    //If Periodic Challenge
                    if (gameData.IsPeriodicChallenge)
                    {
                        // Periodic challenges bypass the challenge list: the score goes to
                        // MetaProgression and the leaderboard, and the early return skips
                        // onAddNewMedal.
                        PeriodicChallenge periodicChallenge = gameData.PeriodicChallenge;
                        MetaProgression.GetData.PeriodicChallengeData.AddOrUpdate(periodicChallenge.ID, currentPoints);
                        SavePeriodicChallengeHighscoreToSteamLeaderboards(periodicChallenge, currentPoints);
                        return;
                    }
                    else //Not Periodic Challenge
                    {
                        MapRanking mapRanking = MapRanking.None;

                        // Keeps the highest ranking whose point threshold is reached. For example,
                        // thresholds of 100 and 300 with 250 points yield the ranking of the 100
                        // threshold; below every threshold the ranking stays None.
                        foreach (ChallengeRanking challengeRanking in gameData.challengeData.GetChallengeRankings())
                        {
                            if (currentPoints >= challengeRanking.points && challengeRanking.mapRanking > mapRanking)
                                mapRanking = challengeRanking.mapRanking;
                        }

                        //Save Highscoredata
                        ChallengeEntryData challengeHighscoreData = new ChallengeEntryData(gameData.challengeData.challengeId, currentPoints, mapRanking);
                        
                        AddChallengeData(challengeHighscoreData, saveInstant);   
                    }
                }
                
                onAddNewMedal?.Invoke();
            }
        }
        
        /// <summary>
        /// Merges by map size and shape: an existing entry takes the new score and ranking only
        /// when the new score is strictly higher. For example, a stored 500 stays when 500 arrives
        /// and becomes 600 when 600 arrives. An unknown pair is appended as the passed object
        /// itself.
        /// </summary>
        public void AddHighscoreData(HighscoreEntryData highscoreData, bool saveInstant = true)
        {
            int index = -1;
            for (int i = 0; i < highscoreDatas.Count; i++)
            {
                if (highscoreDatas[i].mapSize == highscoreData.mapSize && highscoreDatas[i].mapShape == highscoreData.mapShape)
                {
                    index = i;
                    break;
                }
            }

            if (index > -1)
            {
                if (highscoreDatas[index].highscore < highscoreData.highscore)
                {
                    highscoreDatas[index].highscore = highscoreData.highscore;
                    highscoreDatas[index].ranking = highscoreData.ranking;
                }
            }
            else
            {
                highscoreDatas.Add(highscoreData);
            }
            
            if (saveInstant)
                Save();
        }

        /// <summary>
        /// Follows the same merge rule as AddHighscoreData, with the tier replacing the ranking
        /// alongside a strictly higher score.
        /// </summary>
        public void AddTierHighscoreData(TierHighscoreEntryData tierHighscoreData, bool saveInstant = true)
        {
            int index = -1;
            for (int i = 0; i < tierHighscoreDatas.Count; i++)
            {
                if (tierHighscoreDatas[i].mapSize == tierHighscoreData.mapSize && tierHighscoreDatas[i].mapShape == tierHighscoreData.mapShape)
                {
                    index = i;
                    break;
                }
            }

            if (index > -1)
            {
                if (tierHighscoreDatas[index].highscore < tierHighscoreData.highscore)
                {
                    tierHighscoreDatas[index].highscore = tierHighscoreData.highscore;
                    tierHighscoreDatas[index].tier = tierHighscoreData.tier;
                }
            }
            else
            {
                tierHighscoreDatas.Add(tierHighscoreData);
            }

            if (saveInstant)
                Save();
        }

        public void AddChallengeData(ChallengeEntryData challengeEntryData, bool saveInstant = true)
        {
            int index = -1;
            for (int i = 0; i < challengeDatas.Count; i++)
            {
                if (challengeDatas[i].challengeId == challengeEntryData.challengeId)
                {
                    index = i;
                    break;
                }
            }

            if (index > -1)
            {
                ChallengeEntryData _challengeData = challengeDatas[index];

                // Either a higher score or a better ranking triggers the update, and both values
                // are then taken from the new entry together. So a stored 800 points with a lower
                // ranking, met by a new 700 with a higher ranking, ends up as 700 with that
                // ranking.
                if (_challengeData.highscore < challengeEntryData.highscore || _challengeData.ranking < challengeEntryData.ranking)
                {
                    challengeDatas[index].highscore = challengeEntryData.highscore;
                    challengeDatas[index].ranking = challengeEntryData.ranking;
                }
            }
            else
            {
                challengeDatas.Add(challengeEntryData);
            }

            if (saveInstant)
                Save();
        }
        
        /// <summary>
        /// Acts only in free mode on a kingdom map that is not a scenario, and never when
        /// GameManager reports cheating.
        /// </summary>
        private void AddNewPointsAndMedalsToEntry()
        {
            if (GameManager.PlayerIsCheating())
                return;
            
            GameData gameData = GameData.loadedData;

            if (gameData != null && gameData.GetCurrentGameMode() == GameMode.Free)
            {
                MapSize mapSize = gameData.GetCurrentMapSize();
                MapShape mapShape = gameData.GetCurrentMapShape();
                TerraScape.Configs.Map currentMap = Configurations._configs.mapInfos.GetMapBySizeAndShape(mapSize, mapShape);
                
                if (currentMap != null && !currentMap.IsScenarioTerra && currentMap.IsKingdomTerra)
                {
                    int currentHighscoreIndex = -1;
                    for (int i = 0; i < tierHighscoreDatas.Count; i++)
                    {
                        if (tierHighscoreDatas[i].mapSize == mapSize && tierHighscoreDatas[i].mapShape == mapShape)
                        {
                            currentHighscoreIndex = i;
                            break;
                        }
                    }
                    
                    // With no tier entry yet, AddCurrentHighscoreData records one and saves. That
                    // nested Save comes back here, finds the entry and stops, so one outer Save
                    // can write the file twice.
                    if (currentHighscoreIndex == -1)
                    {
                        AddCurrentHighscoreData();
                    }

                    
                    // On this path the counters are cleared whether or not an entry was added
                    // above.
                    newPoints = 0;
                    newMedals = 0;
                }
            }
        }
        
        /// <summary>
        /// Saves this highscore data
        /// </summary>
        public void Save(Action<bool> callback = null)
        {
            // This runs before the version stamp and the write, so an entry added for the current
            // game is part of this write.
            AddNewPointsAndMedalsToEntry();
            
            version = currentHighscoreSaveVersion;
            var save = this;
            FileAccess.Instance.Save(save, FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), saveName, saveAppendix), false, callback);
        }

        /// <summary>
        /// Loads the highscore data
        /// </summary>
        /// <returns></returns>
        public HighscoreData Load(Action<HighscoreData> callbackSuccess = null, Action callbackFailure = null)
        {
            // The read's outcome arrives through callbacks, and the method returns this instance
            // either way. On success the lists are replaced from the read object, while
            // callbackSuccess receives this instance rather than the read one.
            FileAccess.Instance.Read<HighscoreData>(FileAccess.FilenameToPath(FileAccess.Instance.GetDefaultSavePath(), saveName, saveAppendix), 
            (highscoreData) =>
            {
                ApplyLoadedData(highscoreData);
                callbackSuccess?.Invoke(this);
            },
            () =>
            {
                callbackFailure?.Invoke();
            });
            
            return this;
        }

        /// <summary>
        /// A null read result leaves everything unchanged. Version v0003 adopts the three lists,
        /// while v0001, v0002, any unknown value and a missing version all reset to empty lists
        /// stamped with the current version.
        /// </summary>
        private void ApplyLoadedData(HighscoreData highscoreData)
        {
            if (highscoreData != null)
            {
                if (!string.IsNullOrEmpty(highscoreData.version))
                {
                    switch (highscoreData.version)
                    {
                        case "v0003":
                            {
                                // The lists are taken over by reference from the read object
                                // rather than merged with what this instance already holds.
                                tierHighscoreDatas = highscoreData.tierHighscoreDatas;
                                highscoreDatas = highscoreData.highscoreDatas;
                                challengeDatas = highscoreData.challengeDatas;
                                break;
                            }
                        default:
                        case "v0002":
                        case "v0001":
                            {
                                //Start over
                                version = currentHighscoreSaveVersion;
                                tierHighscoreDatas = new List<TierHighscoreEntryData>();
                                highscoreDatas = new List<HighscoreEntryData>();
                                challengeDatas = new List<ChallengeEntryData>();
                                break;
                            }
                    }
                }
                else
                {
                    //Start over
                    version = currentHighscoreSaveVersion;
                    tierHighscoreDatas = new List<TierHighscoreEntryData>();
                    highscoreDatas = new List<HighscoreEntryData>();
                    challengeDatas = new List<ChallengeEntryData>();
                }
            }
        }
        
        /// <summary>
        /// The score is queued as a request that captures the map's leaderboard name and score
        /// limit in its closure, together with the score details from GameStatsHelper.
        /// </summary>
        private void SaveFreeTerraHighscoreToSteamLeaderboards(TerraScape.Configs.Map currentMap, int points)
        {
            if (!GameManager.SteamHighscoresAndAchievementsAvailable())
                return;
            
            //Upload best score to Steam Leaderboards, but only if the player does not cheat
            string leaderboardName = currentMap.LeaderboardName;
            int scoreLimit = currentMap.LeaderboardScoreLimit;
            SteamLeaderboard.AddRequest(() => SteamLeaderboard.SetValidatedScore(leaderboardName, points, scoreLimit, GameStatsHelper.GetLeaderboardScoreDetails()));
            
        }

        private void SavePeriodicChallengeHighscoreToSteamLeaderboards(PeriodicChallenge periodicChallenge, int points)
        {
            if (!GameManager.SteamHighscoresAndAchievementsAvailable())
                return;
            
            //Upload best score to Steam Leaderboards, but only if the player does not cheat
            string leaderboardName = periodicChallenge.GetLeaderboardName();
            // Besides the challenge's score limit, the upload carries the challenge's UTC start
            // time and its validation end time.
            SteamLeaderboard.AddRequest(() => SteamLeaderboard.SetValidatedScore(leaderboardName, points, periodicChallenge.ScoreLimit, periodicChallenge.StartDateTimeUTC, periodicChallenge.LeaderboardValidationEndDateTimeUTC));
        }

        /// <summary>
        /// A public path for periodic challenges that writes the score to MetaProgression without
        /// the Steam availability check that AddCurrentHighscoreData makes first. The leaderboard
        /// upload itself still makes that check.
        /// </summary>
        public void SaveCurrentPeriodicChallengeHighscoreToSteamLeaderboards()
        {
            if (Game.currentGame == null || Game.currentGame.localPlayer == null)
                return;
            
            GameData gameData = GameData.loadedData;
            int currentPoints = Game.currentGame.localPlayer.GetCurrentPoints();
            
            if (gameData.GetCurrentGameMode() == GameMode.Challenge && gameData.IsPeriodicChallenge)
            {
                PeriodicChallenge periodicChallenge = gameData.PeriodicChallenge;
                MetaProgression.GetData.PeriodicChallengeData.AddOrUpdate(periodicChallenge.ID, currentPoints);
                SavePeriodicChallengeHighscoreToSteamLeaderboards(periodicChallenge, currentPoints);
            }
        }
    }
}
