/*
 * Holds one game's saveable state (mode, players, map settings, placed buildings, extras, markers,
 * logs and challenge data) and moves it to and from save files through FileAccess. A static
 * loadedData instance is the shared current game. SaveAs stamps name, time and version on both
 * this instance and loadedData, GetData refreshes loadedData.players from the connected network
 * players, and the object written to disk is loadedData. Loading reads a GameData, and
 * ApplyLoadedData copies it into this instance according to its saved version, migrating older
 * layouts, then makes this the new loadedData. Two per-type dictionaries index the built-building
 * lists and must be rebuilt by SetCache whenever those lists are replaced wholesale.
 */
using MyBox;
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Networking;
using TerraScape.Saving;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.Gameplay
{
    /// <summary>
    /// For Unity's serializer, such as the JsonUtility.ToJson call in Set, only public or
    /// [SerializeField] fields are written, so the private caches and _isLoadedData are not part of
    /// that output.
    /// </summary>
    [Serializable]
    public class GameData
    {
        /// <summary>
        /// File names without extension. Save and Load join one of them with a FileAccess directory
        /// and saveAppendix, so a manual save always targets the same single file name in the save
        /// folder.
        /// </summary>
        public static string prevSaveName = "playerdata";
        public static string autosaveName = "autosave";
        /// <summary>
        /// Multiplayer autosave name. Save picks it from loadedData.gameMode, while Load picks it
        /// from its multiplayer argument.
        /// </summary>
        public static string autosaveNameMP = "autosave_mp";
        public static string saveAppendix = ".save";

        /// <summary>
        /// Stamped into every file by SaveAs and set on this instance after each accepted load.
        /// Raising it needs a matching case in ApplyLoadedData's switch; otherwise files in the new
        /// version fall to the default branch and load as an empty game.
        /// </summary>
        public static string currentSaveGameVersion = "v0010";
        /// <summary>
        /// Older versions that IsValidSaveGameVersion still accepts when isScenario is false.
        /// ApplyLoadedData has a migrating case for each of them.
        /// </summary>
        public static string[] otherValidSaveGameVersions = {
            "v0006", "v0007", "v0008", "v0009"
        };

        /// <summary>
        /// Narrower list used when isScenario is true: besides the current version, only v0008 and
        /// v0009 pass.
        /// </summary>
        public static string[] otherValidScenarioSaveGameVersions = {
            "v0008", "v0009"
        };

        /// <summary>
        /// The value Initialize gives gameSpeedPointsMultiplier. The multiplayer and MapData
        /// constructors can override it.
        /// </summary>
        public static float defaultGameSpeedPointsMultiplier = 1.0f;
        /// <summary>
        /// Factor applied to a player's currentPoints before hashing into the pteranodon string
        /// when migrating v0006 saves. For example, 100 points become the float 2700 before
        /// hashing.
        /// </summary>
        public static float pteranodonMultiplier = 27.0f;

        /// <summary>
        /// Set by SaveAs from the file name of the save path. GetBasicInfos falls back to the path
        /// when this is empty.
        /// </summary>
        [SerializeField] public string name;
        [SerializeField] public Timestamp timestamp;
        [SerializeField] public string version;
        private BasicGameDataInfos basicInfos;
        /// <summary>
        /// Null or empty is rejected, the current version is accepted, and anything else is looked
        /// up in the list chosen by isScenario. Example: "v0007" passes with isScenario false but
        /// fails with true, while "v0010" passes either way.
        /// </summary>
        public bool IsValidSaveGameVersion(string version, bool isScenario = false)
        {
            return !string.IsNullOrEmpty(version) && (version.Equals(currentSaveGameVersion) || IsValidOtherSaveGameVersion(version, isScenario));
        }
        public BasicGameDataInfos BasicInfos { get { return basicInfos; } }
        
        [SerializeField] public bool legendariesEnabled = true;
        [SerializeField] public GameMode gameMode;
        /// <summary>
        /// Taken from a save file only by the v0010 branch and by Set. Older formats leave this
        /// instance's value in place.
        /// </summary>
        [SerializeField] public float gameSpeedPointsMultiplier = 1.0f;
        [SerializeField] public GameOverState gameOverState;
        [SerializeField] public List<PlayerData> players = new List<PlayerData>();
        /// <summary>
        /// The configured number of seats, which can differ from players.Count. GetBasicInfos sizes
        /// its name array by this value.
        /// </summary>
        [SerializeField] public int playerCount = 1;

        /// <summary>
        /// Set to true by LoadFrom's read callback before ApplyLoadedData runs, even when that call
        /// then rejects the file.
        /// </summary>
        private bool _isLoadedData;
        public bool isLoadedData { get { return _isLoadedData; } set { _isLoadedData = value; } }
        /// <summary>
        /// FormerlySerializedAs makes Unity read values stored under the older key into this field.
        /// GetMultiplayerMapGoal returns it, and its default from Initialize is zero.
        /// </summary>
        [SerializeField] [FormerlySerializedAs("customMPMapgGoal")] public int customMPMapGoal = 0;

        [SerializeField] public List<LogData> logs = new List<LogData>();

        /// <summary>
        /// Never shared with a caller: SetCurrentMapData and every load path store a new MapData
        /// constructed from the source.
        /// </summary>
        [SerializeField]
        public MapData mapData = new MapData();
        /// <summary>
        /// builtBuildings and builtMergedBuildings are mirrored by the per-type caches below.
        /// Change them through the Add and Remove methods, or through Set or a load, which call
        /// SetCache; otherwise the Cached lookups go stale.
        /// </summary>
        [SerializeField]
        public List<BuiltBuilding> builtBuildings = new List<BuiltBuilding>();
        [SerializeField]
        public List<BuiltMergedBuilding> builtMergedBuildings = new List<BuiltMergedBuilding>();
        [SerializeField]
        public List<BuiltExtra> builtExtras = new List<BuiltExtra>();
        [SerializeField]
        public List<PlacedMapMarker> placedMarkers = new List<PlacedMapMarker>();
        [SerializeField] 
        public List<BuildingType> newlyUnlockedBuildings = new List<BuildingType>();
        /// <summary>
        /// Stays null unless a challenge constructor or a load supplies challenge data.
        /// </summary>
        [SerializeField]
        public ChallengeData challengeData = null;
        /// <summary>
        /// Unity's persistent data folder. Save and Load take their folders from FileAccess
        /// instead.
        /// </summary>
        public static string prevSaveDirectoryPath { get { return Application.persistentDataPath; } }
        [SerializeField]
        public PeriodicChallengeReference periodicChallengeData = new PeriodicChallengeReference();
        /// <summary>
        /// True while the wrapped reference holds a challenge; the setter below writes into that
        /// same reference.
        /// </summary>
        public bool IsPeriodicChallenge { get { return periodicChallengeData.PeriodicChallenge != null; } }
        public PeriodicChallenge PeriodicChallenge { get { return periodicChallengeData.PeriodicChallenge; } set { periodicChallengeData.PeriodicChallenge = value; } }
        /// <summary>
        /// Reads the map info of the static Game.currentGame rather than this instance's mapData,
        /// so the result reflects whichever game is active when it is called.
        /// </summary>
        public bool IsScenario { get { return gameMode == GameMode.Free && Game.currentGame.currentMapInfo.IsScenarioTerra; } }

        /// <summary>
        /// Per-type indexes holding the same object references as the built lists. A key appears
        /// once a building of that type is added, and its list can later become empty after
        /// removals.
        /// </summary>
        private Dictionary<BuildingType, List<BuiltBuilding>> builtBuildingCache = new Dictionary<BuildingType, List<BuiltBuilding>>();
        private Dictionary<MergedBuildingType, List<BuiltMergedBuilding>> builtMergedBuildingCache = new Dictionary<MergedBuildingType, List<BuiltMergedBuilding>>();

        /// <summary>
        /// Resets every serialized field through Initialize. It is also used for the static
        /// loadedData and whenever a load is rejected.
        /// </summary>
        public GameData()
        {
            Initialize();
        }

        /// <summary>
        /// Free-play setup: the MapData is built from these settings and the seed, which may be
        /// null.
        /// </summary>
        public GameData(MapSize mapSize, MapShape mapShape, LandscapeType landscape, int elevationOffset, Vector2 normalizedCurveOffset, GameMode gameMode = GameMode.Free, string seedString = null)
        {
            Initialize();
            SetCurrentMapData(new MapData(seedString, mapSize, mapShape, landscape, elevationOffset, normalizedCurveOffset));
            this.gameMode = gameMode;
        }

        /// <summary>
        /// Multiplayer setup, defaulting to MultiplayerVS. It also records the seat count, map
        /// goal, legendaries flag and speed multiplier.
        /// </summary>
        public GameData(MapSize mapSize, MapShape mapShape, LandscapeType landscape, int elevationOffset, Vector2 normalizedCurveOffset, int playerCount, GameMode gameMode = GameMode.MultiplayerVS, int customMapGoal = 0, float customGameSpeed = 1.0f, bool enableLegendaries = true, string seedString = null)
        {
            Initialize();
            SetCurrentMapData(new MapData(seedString, mapSize, mapShape, landscape, elevationOffset, normalizedCurveOffset));
            this.gameMode = gameMode;
            this.playerCount = playerCount;
            this.customMPMapGoal = customMapGoal;
            this.legendariesEnabled = enableLegendaries;
            this.gameSpeedPointsMultiplier = customGameSpeed;
        }

        /// <summary>
        /// Starts from an existing MapData, stored as a new MapData made from it.
        /// </summary>
        public GameData(MapData mapData, GameMode gameMode = GameMode.Free, float customGameSpeed = 1.0f, bool enableLegendaries = true)
        {
            Initialize();
            SetCurrentMapData(mapData);
            this.gameMode = gameMode;
            this.legendariesEnabled = enableLegendaries;
            this.gameSpeedPointsMultiplier = customGameSpeed;
        }

        /// <summary>
        /// A null challenge leaves the Initialize defaults: Free mode, an empty MapData and no
        /// challengeData.
        /// </summary>
        public GameData(Challenge challenge)
        {
            Initialize();
            if (challenge != null)
            {
                challengeData = new ChallengeData(challenge.ChallengeData);
                SetCurrentMapData(challenge.MapData);
                gameMode = GameMode.Challenge;
            }
        }

        /// <summary>
        /// Both arguments must be non-null to switch to Challenge mode; if either is null, nothing
        /// beyond Initialize is set.
        /// </summary>
        public GameData(ChallengeData challengeData, MapData mapData)
        {
            Initialize();
            if (challengeData != null && mapData != null)
            {
                this.challengeData = new ChallengeData(challengeData);
                SetCurrentMapData(mapData);
                gameMode = GameMode.Challenge;
            }
        }

        /// <summary>
        /// Puts every serialized field at its starting value, matching the field initializers. Each
        /// constructor calls it first so later assignments override it. The two caches are not
        /// touched here.
        /// </summary>
        private void Initialize()
        {
            timestamp = new Timestamp(DateTime.Now);
            gameMode = GameMode.Free;
            gameOverState = GameOverState.running;
            legendariesEnabled = true;
            playerCount = 1;
            customMPMapGoal = 0;
            players = new List<PlayerData>();
            logs = new List<LogData>();
            gameSpeedPointsMultiplier = defaultGameSpeedPointsMultiplier;
            mapData = new MapData();
            builtBuildings = new List<BuiltBuilding>();
            builtMergedBuildings = new List<BuiltMergedBuilding>();
            builtExtras = new List<BuiltExtra>();
            placedMarkers = new List<PlacedMapMarker>();
            newlyUnlockedBuildings = new List<BuildingType>();
            challengeData = null;
        }

        /// <summary>
        /// The shared current game. Successful loads and Set replace it with the instance they ran
        /// on, rejected loads replace it with a fresh GameData, and Save writes it to disk.
        /// </summary>
        public static GameData loadedData = new GameData();

        /// <summary>
        /// Linear scan of one of the two version lists. otherVersion must be non-null because
        /// Equals is called on it, which IsValidSaveGameVersion checks before calling.
        /// </summary>
        public bool IsValidOtherSaveGameVersion(string otherVersion, bool isScenario = false)
        {
            if (isScenario)
            {
                for (int i = 0; i < otherValidScenarioSaveGameVersions.Length; i++)
                {
                    if (otherVersion.Equals(otherValidScenarioSaveGameVersions[i]))
                    {
                        return true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < otherValidSaveGameVersions.Length; i++)
                {
                    if (otherVersion.Equals(otherValidSaveGameVersions[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stores a new MapData constructed from the argument rather than the argument itself.
        /// </summary>
        public void SetCurrentMapData(MapData mapData)
        {
            this.mapData = new MapData(mapData);
        }

        public string GetCurrentSeedString()
        {
            return this.mapData.seed;
        }

        public MapSize GetCurrentMapSize()
        {
            return this.mapData.mapSize;
        }

        public MapShape GetCurrentMapShape()
        {
            return this.mapData.mapShape;
        }

        public LandscapeType GetCurrentLandscape()
        {
            return this.mapData.landscape;
        }

        public int GetElevationOffset()
        {
            return this.mapData.elevationOffset;
        }

        /// <summary>
        /// Rebuilds a Vector2 from the two float fields that MapData keeps.
        /// </summary>
        public Vector2 GetCurrentNormalizedOffset()
        {
            return new Vector2(this.mapData.normalizedCurveOffsetX, this.mapData.normalizedCurveOffsetY);
        }

        public GameMode GetCurrentGameMode()
        {
            return gameMode;
        }

        /// <summary>
        /// Only the two multiplayer modes count; Free and Challenge do not.
        /// </summary>
        public bool IsCurrentGameModeMultiplayer()
        {
            return gameMode == GameMode.MultiplayerVS || gameMode == GameMode.MultiplayerCoop;
        }

        /// <summary>
        /// This and the other list getters return the live lists, so a caller's edits change this
        /// data directly.
        /// </summary>
        public List<PlayerData> GetPlayers()
        {
            return players;
        }

        public int GetMultiplayerMapGoal()
        {
            return customMPMapGoal;
        }

        public List<LogData> GetLogs()
        {
            return logs;
        }

        /// <summary>
        /// Stores a new list holding the given entries, so later edits to the argument list are not
        /// seen here. The argument must not be null.
        /// </summary>
        public void SetLogs(List<LogData> logs)
        {
            this.logs = new List<LogData>(logs);
        }

        public void AddLog(LogData log)
        {
            logs.Add(log);
        }

        /// <summary>
        /// Adding to or removing from the returned list directly bypasses builtBuildingCache. Use
        /// AddBuiltBuilding and RemoveBuiltBuilding to keep both in step.
        /// </summary>
        public List<BuiltBuilding> GetBuiltBuildings()
        {
            return builtBuildings;
        }

        /// <summary>
        /// Returns the live cached list for the type, or null if no building of that type has been
        /// added since the cache was last rebuilt. A type whose buildings were all removed gives an
        /// empty list, not null.
        /// </summary>
        public List<BuiltBuilding> GetBuiltBuildingsByTypeCached(BuildingType buildingType)
        {
            if(builtBuildingCache.TryGetValue(buildingType, out List<BuiltBuilding> builtBuildings)) 
            {
                return builtBuildings;
            }
            return null;
        }
        /// <summary>
        /// Linear search of the type's cached list by buildingId using string equality. It returns
        /// the first match, or default when the type is absent or no id matches.
        /// </summary>
        public BuiltBuilding GetBuiltBuildingCached(BuildingType buildingType, string id)
        {
            List<BuiltBuilding> builtBuildings = GetBuiltBuildingsByTypeCached(buildingType);
            if (builtBuildings != null)
            {
                for (int i = 0, ni = builtBuildings.Count; i < ni; i++) 
                {
                    if (builtBuildings[i].buildingId == id) return builtBuildings[i];
                }
            }
            return default;
        }

        /// <summary>
        /// Merged counterpart of GetBuiltBuildingsByTypeCached: the live list, or null for a type
        /// never cached.
        /// </summary>
        public List<BuiltMergedBuilding> GetBuiltMergedBuildingsByTypeCached(MergedBuildingType buildingType)
        {
            if (builtMergedBuildingCache.TryGetValue(buildingType, out List<BuiltMergedBuilding> builtMergedBuildings))
            {
                return builtMergedBuildings;
            }
            return null;
        }
        /// <summary>
        /// Same search as GetBuiltBuildingCached, matching on mergedBuildingId in the merged index.
        /// </summary>
        public BuiltMergedBuilding GetBuiltMergedBuildingCached(MergedBuildingType buildingType, string id)
        {
            List<BuiltMergedBuilding> builtBuildings = GetBuiltMergedBuildingsByTypeCached(buildingType);
            if (builtBuildings != null)
            {
                for (int i = 0, ni = builtBuildings.Count; i < ni; i++)
                {
                    if (builtBuildings[i].mergedBuildingId == id) return builtBuildings[i];
                }
            }
            return default;
        }

        public List<BuiltMergedBuilding> GetBuiltMergedBuildings()
        {
            return builtMergedBuildings;
        }

        /// <summary>
        /// Appends to the serialized list and to the type index in one step, so Cached lookups see
        /// the building immediately.
        /// </summary>
        public void AddBuiltBuilding(BuiltBuilding building)
        {
            builtBuildings.Add(building);
            AddBuiltBuildingToCache(building);
        }

        /// <summary>
        /// Creates the per-type list on first use. TryAdd cannot fail here because the key was just
        /// found missing.
        /// </summary>
        private void AddBuiltBuildingToCache(BuiltBuilding building)
        {
            if(builtBuildingCache.TryGetValue(building.buildingType, out List<BuiltBuilding> builtBuildingCacheList))
            {
                builtBuildingCacheList.Add(building);
            }
            else 
            {
                List<BuiltBuilding> newBuilt = new List<BuiltBuilding>();
                newBuilt.Add(building);
                builtBuildingCache.TryAdd(building.buildingType, newBuilt);
            }
        }
        /// <summary>
        /// Same as AddBuiltBuildingToCache for merged buildings, keyed by their buildingType field.
        /// </summary>
        private void AddBuiltMergedBuildingToCache(BuiltMergedBuilding building)
        {
            if (builtMergedBuildingCache.TryGetValue(building.buildingType, out List<BuiltMergedBuilding> builtMergedBuildingCacheList))
            {
                builtMergedBuildingCacheList.Add(building);
            }
            else
            {
                List<BuiltMergedBuilding> newBuilt = new List<BuiltMergedBuilding>();
                newBuilt.Add(building);
                builtMergedBuildingCache.TryAdd(building.buildingType, newBuilt);
            }
        }

        /// <summary>
        /// Removes the first matching entry from both the list and its type index. A building that
        /// is not present leaves both unchanged.
        /// </summary>
        public void RemoveBuiltBuilding(BuiltBuilding building)
        {
            builtBuildings.Remove(building);
            RemoveBuiltBuildingFromCache(building);
        }

        /// <summary>
        /// building.buildingType must still hold the type the building was cached under; otherwise
        /// the entry stays in the old type's list.
        /// </summary>
        private void RemoveBuiltBuildingFromCache(BuiltBuilding building)
        {
            if (builtBuildingCache.TryGetValue(building.buildingType, out List<BuiltBuilding> builtBuildingCacheList))
            {
                builtBuildingCacheList.Remove(building);
            }
        }

        private void RemoveBuiltMergedBuildingFromCache(BuiltMergedBuilding building)
        {
            if (builtMergedBuildingCache.TryGetValue(building.buildingType, out List<BuiltMergedBuilding> builtMergedBuildingCacheList))
            {
                builtMergedBuildingCacheList.Remove(building);
            }
        }

        /// <summary>
        /// Keeps builtMergedBuildings and its type index in step, like AddBuiltBuilding.
        /// </summary>
        public void AddBuiltMergedBuilding(BuiltMergedBuilding mergedBuilding)
        {
            builtMergedBuildings.Add(mergedBuilding);
            AddBuiltMergedBuildingToCache(mergedBuilding);
        }

        public void RemoveBuiltMergedBuilding(BuiltMergedBuilding mergedBuilding)
        {
            builtMergedBuildings.Remove(mergedBuilding);
            RemoveBuiltMergedBuildingFromCache(mergedBuilding);
        }

        public List<BuiltExtra> GetBuiltExtras()
        {
            return builtExtras;
        }

        /// <summary>
        /// Adds only extras whose configured card is Buildable; other extras are dropped without
        /// notice.
        /// </summary>
        public void AddBuiltExtra(BuiltExtra extra)
        {
            if (Configurations._configs.extraCards.GetExtraByType(extra.extraType).Buildable)
            {
                builtExtras.Add(extra);
            }
        }

        public void RemoveBuiltExtra(BuiltExtra extra)
        {
            builtExtras.Remove(extra);
        }

        public List<PlacedMapMarker> GetPlacedMarkers()
        {
            return placedMarkers;
        }

        public void AddPlacedMarker(PlacedMapMarker placedMarker)
        {
            placedMarkers.Add(placedMarker);
        }

        public void RemovePlacedMarker(PlacedMapMarker placedMarker)
        {
            placedMarkers.Remove(placedMarker);
        }

        public List<BuildingType> GetNewlyUnlockedBuildings()
        {
            return newlyUnlockedBuildings;
        }

        /// <summary>
        /// Appends every given type, keeping any duplicates already present.
        /// </summary>
        public void AddNewlyUnlockedBuildings(List<BuildingType> newlyUnlockedBuildings)
        {
            this.newlyUnlockedBuildings.AddRange(newlyUnlockedBuildings);
        }

        public void SetGameOverState(GameOverState gameOver)
        {
            gameOverState = gameOver;
        }

        /// <summary>
        /// Builds the target path, then SaveAs writes loadedData there. An autosave goes to the
        /// autosave folder under the multiplayer or single-player name, chosen by
        /// loadedData.gameMode rather than this instance's mode. A manual save always goes to
        /// prevSaveName in the save folder.
        /// </summary>
        public void Save(Action<bool> callback = null, bool autosave = false)
        {
            string savePath;
            if (autosave)
            {
                if (loadedData.gameMode == GameMode.MultiplayerVS || loadedData.gameMode == GameMode.MultiplayerCoop)
                {
                    savePath = FileAccess.FilenameToPath(FileAccess.Instance.GetAutoSaveGamePath(), autosaveNameMP, saveAppendix);
                }
                else
                {
                    savePath = FileAccess.FilenameToPath(FileAccess.Instance.GetAutoSaveGamePath(), autosaveName, saveAppendix);
                }
            }
            else
            {
                savePath = FileAccess.FilenameToPath(FileAccess.Instance.GetSaveGamePath(), prevSaveName, saveAppendix);
            }

            SaveAs(savePath, callback);
        }

        /// <summary>
        /// Writes nothing and reports false when there is no NetworkManager or no connected player.
        /// Otherwise it stamps name, time and version on both this instance and loadedData,
        /// refreshes loadedData.players through GetData, and passes loadedData and the callback to
        /// FileAccess.Save.
        /// </summary>
        public void SaveAs(string savePathOrName, Action<bool> callback = null)
        {
            if (NetworkManager._networkManager == null || NetworkManager._networkManager.connectedPlayers.Count == 0)
            {
                callback?.Invoke(false);
                return;
            }

            // The stored name is the file name taken from the given path or name, with
            // saveAppendix removed.
            name = loadedData.name = FileAccess.PathToFilename(savePathOrName, saveAppendix);
            timestamp = loadedData.timestamp = new Timestamp(DateTime.Now);
            version = loadedData.version = currentSaveGameVersion;

            GetData();

            // loadedData, not this instance, is written; the two are the same object after a
            // successful load or Set on this instance.
            FileAccess.Instance.Save(loadedData, savePathOrName, false, callback);
        }

        /// <summary>
        /// Refreshes loadedData.players from NetworkManager's connected players and needs a
        /// NetworkManager, which SaveAs checks first. With no saved players, each connected player
        /// becomes one entry in connection order; otherwise matching entries are replaced in place
        /// by player id.
        /// </summary>
        public void GetData()
        {
            // Empty for any GameData fresh from a constructor until players are filled.
            if (loadedData.players.Count == 0)
            {
                List<PlayerData> players = new List<PlayerData>();
                foreach (NetworkPlayer p in NetworkManager._networkManager.connectedPlayers)
                {
                    players.Add(new PlayerData(p.GetPlayerId(), p.GetPlayerSteamId(), p.GetPlayerSteamName(), p.GetCurrentPoints(), p.GetPreviousDeckThreshhold(), p.GetCurrentDeckThreshhold(),
                            p.GetCurrentLevel(), p.GetCurrentKeepLevel(), p.GetPreviousKeepLevel(), p.GetCurrentSelectableBuildings(), p.GetCurrentSelectableExtraCards(), 
                            p.GetCurrentSelectableDeckTypes(), p.GetCurrentSelectableExtraCardStacks(), p.GetGameOverState(), p.HasDeckChoice(),
                            p.GetUnlockedDecks(), p.GetDeckLevels(), p.GetNewlyUnlockedBuildings(), p.GetNewlyUnlockedDecks(), p.GetAllUnlockedBuildings(), 
                            p.GetAllPlacedBuildings(), p.GetAdditionalUnlockedMergedBuildings(), p.GetGameStats(), p.GetNotificationEntryData(),
                            p.GetDeckDeterministics(), p.GetDeckBudgetDeterministics(), p.GetBuildingDeterministics(), p.GetExtraCategoryDeterministics(), p.GetExtraDeterministics(),
                            p.GetObjectives(), p.GetTurnData(), p.GetPlayerGameData(), p.GetCurrentPteranodon(), p.GetPlayerIsCheating()));
                }
                loadedData.players = new List<PlayerData>(players);
            }
            else
            {
                // Records which saved slots were refreshed by a connected player.
                List<int> indices = new List<int>();
                foreach (NetworkPlayer p in NetworkManager._networkManager.connectedPlayers)
                {
                    PlayerData newData = new PlayerData(p.GetPlayerId(), p.GetPlayerSteamId(), p.GetPlayerSteamName(), p.GetCurrentPoints(), p.GetPreviousDeckThreshhold(), p.GetCurrentDeckThreshhold(),
                            p.GetCurrentLevel(), p.GetCurrentKeepLevel(), p.GetPreviousKeepLevel(), p.GetCurrentSelectableBuildings(), p.GetCurrentSelectableExtraCards(),
                            p.GetCurrentSelectableDeckTypes(), p.GetCurrentSelectableExtraCardStacks(), p.GetGameOverState(), p.HasDeckChoice(),
                            p.GetUnlockedDecks(), p.GetDeckLevels(), p.GetNewlyUnlockedBuildings(), p.GetNewlyUnlockedDecks(), p.GetAllUnlockedBuildings(),
                            p.GetAllPlacedBuildings(), p.GetAdditionalUnlockedMergedBuildings(), p.GetGameStats(), p.GetNotificationEntryData(),
                            p.GetDeckDeterministics(), p.GetDeckBudgetDeterministics(), p.GetBuildingDeterministics(), p.GetExtraCategoryDeterministics(), p.GetExtraDeterministics(),
                            p.GetObjectives(), p.GetTurnData(), p.GetPlayerGameData(), p.GetCurrentPteranodon(), p.GetPlayerIsCheating());
                    // Only the first saved entry with the same id is replaced. A connected player
                    // without a saved entry is not added.
                    for (int i = 0; i < loadedData.players.Count; i++)
                    {
                        if (loadedData.players[i].playerId.Equals(p.GetPlayerId()))
                        {
                            loadedData.players[i] = newData;
                            indices.Add(i);
                            break;
                        }
                    }
                }
                // Example: saved players A, B and C with only A and C connected give indices 0 and
                // 2. B then loses its turn and, in MultiplayerVS, is marked MPCannotBuild.
                for (int i = 0; i < loadedData.players.Count; i++)
                {
                    if (!indices.Contains(i))
                    {
                        loadedData.players[i].turnData.hasTurn = false;
                        if (loadedData.gameMode == GameMode.MultiplayerVS)
                        {
                            loadedData.players[i].gameOverState = GameOverState.MPCannotBuild;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the file like Save does. An autosave load reads the multiplayer name from the MP
        /// save folder when multiplayer is true, otherwise the single-player autosave. A manual
        /// load always reads prevSaveName from the save folder.
        /// </summary>
        public void Load(Action<GameData> callbackSuccess = null, Action callbackFailure = null, bool autosave = false, bool multiplayer = false)
        {
            string savePath;
            if (autosave)
            {
                if (multiplayer)
                {
                    savePath = FileAccess.FilenameToPath(FileAccess.Instance.GetMPSaveGamePath(), autosaveNameMP, saveAppendix);
                }
                else
                {
                    savePath = FileAccess.FilenameToPath(FileAccess.Instance.GetAutoSaveGamePath(), autosaveName, saveAppendix);
                }
            }
            else
            {
                savePath = FileAccess.FilenameToPath(FileAccess.Instance.GetSaveGamePath(), prevSaveName, saveAppendix);
            }

            LoadFrom(savePath, callbackSuccess, callbackFailure);
        }

        /// <summary>
        /// Asks FileAccess to read a GameData and, on success, applies it and passes loadedData to
        /// callbackSuccess; callbackFailure goes to FileAccess unchanged. Right after starting the
        /// read it reloads PlayerCommandData.loadedCommands and returns this, whether or not the
        /// read callback has run yet.
        /// </summary>
        public GameData LoadFrom(string savePathOrName, Action<GameData> callbackSuccess = null, Action callbackFailure = null)
        {
            FileAccess.Instance.Read<GameData>(savePathOrName, (gameData) =>
            {
                _isLoadedData = true;

                ApplyLoadedData(gameData, savePathOrName);

                // loadedData is passed on rather than this instance. For rejected versions
                // ApplyLoadedData has set it to a fresh GameData, so the callback receives an
                // empty game.
                callbackSuccess?.Invoke(loadedData);
            }, callbackFailure);

            PlayerCommandData.loadedCommands.Load();

            return this;
        }

        /// <summary>
        /// Reports a summary of a save file without changing this instance or loadedData. A failed
        /// read reports null.
        /// </summary>
        public void GetBasicInfosFrom(string savePath, Action<BasicGameDataInfos?> callback)
        {
            FileAccess.Instance.Read<GameData>(savePath, (gameData) =>
            {
                callback?.Invoke(GetBasicInfos(gameData, savePath));
            }, () =>
            {
                callback?.Invoke(null);
            });
        }
        /// <summary>
        /// Builds the summary shown for a save. Points and keep level come from players[0] except
        /// in MultiplayerVS, where both are -1, so other modes need at least one player. The
        /// version check uses the scenario list when the map for the saved size and shape is not a
        /// KingdomTerra; for example, a v0007 save on such a map is reported invalid.
        /// </summary>
        private BasicGameDataInfos GetBasicInfos(GameData gameData, string savePath)
        {
            string saveName = !string.IsNullOrEmpty(gameData.name) ? gameData.name : FileAccess.PathToFilename(savePath, saveAppendix);
            Timestamp timestamp = gameData.timestamp;
            int currentPoints = gameData.gameMode != GameMode.MultiplayerVS ? gameData.players[0].currentPoints : -1;
            int currentKeepLevel = gameData.gameMode != GameMode.MultiplayerVS ? gameData.players[0].currentKeepLevel : -1;
            bool NotIsCustomMap = !Configurations._configs.mapInfos.GetMapBySizeAndShape(gameData.mapData.mapSize, gameData.mapData.mapShape).IsKingdomTerra;
            // Sized by playerCount but filled from players, so players.Count must not exceed
            // playerCount. Seats without a player stay null.
            string[] playerNames = new string[gameData.playerCount];
            for (int i = 0; i < gameData.players.Count; i++)
            {
                playerNames[i] = gameData.players[i].steamName;
            }

            return new BasicGameDataInfos(savePath, saveName, timestamp, gameData.version, IsValidSaveGameVersion(gameData.version, NotIsCustomMap), 
                gameData.gameMode, gameData.legendariesEnabled, currentPoints, currentKeepLevel, gameData.playerCount, playerNames, gameData.customMPMapGoal, 
                gameData.mapData.seed, gameData.mapData.mapSize, gameData.mapData.mapShape, gameData.mapData.landscape);
        }

        /// <summary>
        /// Only Free-mode saves with a valid version report real values, taken from players[0].
        /// Every other case, including a failed read, reports the fallback Small, Squircle, 0
        /// points and new GameStats(false).
        /// </summary>
        public void GetStatsFrom(string savePath, Action<MapSize, MapShape, int, GameStats> callback)
        {
            FileAccess.Instance.Read<GameData>(savePath, (gameData) =>
            {
                bool isFree = gameData.gameMode == GameMode.Free;
                if (isFree)
                {
                    bool NotIsCustomMap = !Configurations._configs.mapInfos.GetMapBySizeAndShape(gameData.mapData.mapSize, gameData.mapData.mapShape).IsKingdomTerra;
                    if (IsValidSaveGameVersion(gameData.version, NotIsCustomMap))
                    {
                        callback?.Invoke(gameData.mapData.mapSize, gameData.mapData.mapShape, gameData.players[0].currentPoints, gameData.players[0].gameStats);
                    }
                    else
                    {
                        callback?.Invoke(MapSize.Small, MapShape.Squircle, 0, new GameStats(false));
                    }

                }
                else
                {
                    callback?.Invoke(MapSize.Small, MapShape.Squircle, 0, new GameStats(false));
                }

            }, () =>
            {
                callback?.Invoke(MapSize.Small, MapShape.Squircle, 0, new GameStats(false));
            });
        }

        /// <summary>
        /// Dispatches on the saved version string. Each accepted version copies the file's data
        /// into this instance, adapting older layouts, stamps currentSaveGameVersion, makes this
        /// the new loadedData and rebuilds the caches. Versions v0001 to v0005, unknown strings, a
        /// null result or an empty version leave this instance's fields unchanged and set
        /// loadedData to a fresh GameData.
        /// </summary>
        private void ApplyLoadedData(GameData gameData, string savePath)
        {
            if (gameData != null && !string.IsNullOrEmpty(gameData.version))
            {
                string version = gameData.version;
                switch (version)
                {
                    case "v0001":
                    case "v0002":
                    case "v0003":
                    case "v0004":
                    case "v0005":
                        loadedData = new GameData();

                        break;

                    // v0006: fields not assigned here, such as customMPMapGoal,
                    // gameSpeedPointsMultiplier and logs, keep this instance's current values, and
                    // legendaries are forced on.
                    case "v0006":
                        name = gameData.name;
                        timestamp = gameData.timestamp;
                        gameMode = gameData.gameMode;
                        legendariesEnabled = true;
                        gameOverState = gameData.gameOverState;
                        playerCount = gameData.playerCount;
                        players = new List<PlayerData>();
                        for (int i = 0; i < gameData.players.Count; i++)
                        {
                            players.Add(gameData.players[i]);
                            // The pteranodon string is recomputed as the Hash128 of currentPoints
                            // times pteranodonMultiplier.
                            Hash128 hash = Hash128.Compute(players[i].currentPoints * pteranodonMultiplier);
                            players[i].pteranodon = hash.ToString();
                        }
                        mapData = new MapData(gameData.mapData);
                        builtBuildings = new List<BuiltBuilding>(gameData.builtBuildings);
                        builtMergedBuildings = new List<BuiltMergedBuilding>(gameData.builtMergedBuildings);
                        placedMarkers = new List<PlacedMapMarker>(gameData.placedMarkers);
                        builtExtras = new List<BuiltExtra>(gameData.builtExtras);
                        newlyUnlockedBuildings = new List<BuildingType>(gameData.newlyUnlockedBuildings);
                        challengeData = new ChallengeData(gameData.challengeData);
                        // Once stamped with the current version, a later save writes this data in
                        // the current layout.
                        this.version = currentSaveGameVersion;

                        // This instance becomes the shared game only after all fields are filled,
                        // and SetCache then indexes the lists just copied.
                        loadedData = this;
                        SetCache();
                        break;

                    // v0007: rebuilds each player's allUnlockedBuildings and clears
                    // additionalUnlockedMergedBuildings; the other fields are copied as in v0006.
                    case "v0007":
                        name = gameData.name;
                        timestamp = gameData.timestamp;
                        gameMode = gameData.gameMode;
                        gameOverState = gameData.gameOverState;
                        legendariesEnabled = true;
                        playerCount = gameData.playerCount;
                        players = new List<PlayerData>();
                        for (int i = 0; i < gameData.players.Count; i++)
                        {
                            players.Add(gameData.players[i]);

                            // Starts from the selectable building types, then adds the types the
                            // player's stats show as built, skipping duplicates.
                            List<BuildingType> currentSelectableBuildingsCache = new List<BuildingType>();

                            for (int j = 0; j < players[i].currentSelectableBuildings.Count; j++)
                            {
                                currentSelectableBuildingsCache.Add(players[i].currentSelectableBuildings[j].buildingType);
                            }

                            for (int j = 0; j < players[i].gameStats.builtBuildings.Count; j++)
                            {
                                if (!currentSelectableBuildingsCache.Contains(players[i].gameStats.builtBuildings[j].buildingType))
                                {
                                    currentSelectableBuildingsCache.Add(players[i].gameStats.builtBuildings[j].buildingType);
                                }
                            }

                            // Then adds each configured building that is the main building of a
                            // deck the player has unlocked, when its unlock level in that deck is
                            // at most the player's level for that deck.
                            Building[] buildings = Configurations._configs.buildings.GetAllBuildings();

                            for (int j = 0; j < buildings.Length; j++)
                            {
                                if (!currentSelectableBuildingsCache.Contains(buildings[j].BuildingType) && buildings[j].MainBuildingInDeck != DeckType.None && players[i].unlockedDecks.Contains(buildings[j].MainBuildingInDeck))
                                {
                                    // The deck's StartDeckLevel is the fallback, and a later
                                    // matching deckLevels entry overrides an earlier one.
                                    int level = Configurations._configs.decks.GetDeckByType(buildings[j].MainBuildingInDeck).StartDeckLevel;
                                    for (int k = 0; k < players[i].deckLevels.Count; k++)
                                    {
                                        if (players[i].deckLevels[k].deckType == buildings[j].MainBuildingInDeck)
                                        {
                                            level = players[i].deckLevels[k].level;
                                        }
                                    }

                                    // Stays zero when the building is not listed in the deck's
                                    // buildings, so it passes for any level of zero or more.
                                    // Example: at player level 3, a building with unlock level 2
                                    // is added but one with unlock level 4 is not.
                                    int deckUnlockLevel = 0;
                                    foreach (DeckBuilding deckBuildings in Configurations._configs.decks.GetDeckByType(buildings[j].MainBuildingInDeck).DeckBuildings)
                                    {
                                        if (deckBuildings.buildingType == buildings[j].BuildingType)
                                        {
                                            deckUnlockLevel = deckBuildings.deckUnlockLevel;
                                        }
                                    }

                                    if (deckUnlockLevel <= level)
                                    {
                                        currentSelectableBuildingsCache.Add(buildings[j].BuildingType);
                                    }
                                }
                            }

                            // Replaces the player's list outright with the rebuilt one.
                            players[i].allUnlockedBuildings = currentSelectableBuildingsCache;
                            players[i].additionalUnlockedMergedBuildings = new List<MergedBuildingType>();
                        }
                        mapData = new MapData(gameData.mapData);
                        builtBuildings = new List<BuiltBuilding>(gameData.builtBuildings);
                        builtMergedBuildings = new List<BuiltMergedBuilding>(gameData.builtMergedBuildings);
                        placedMarkers = new List<PlacedMapMarker>(gameData.placedMarkers);
                        builtExtras = new List<BuiltExtra>(gameData.builtExtras);
                        newlyUnlockedBuildings = new List<BuildingType>(gameData.newlyUnlockedBuildings);
                        challengeData = new ChallengeData(gameData.challengeData);
                        this.version = currentSaveGameVersion;

                        loadedData = this;
                        SetCache();

                        break;

                    // v0008 and v0009: players are copied as they are, and each marker is replaced
                    // by a copy whose color is set from its marker type.
                    case "v0008":
                    case "v0009":
                        name = gameData.name;
                        timestamp = gameData.timestamp;
                        gameMode = gameData.gameMode;
                        legendariesEnabled = true;
                        gameOverState = gameData.gameOverState;
                        playerCount = gameData.playerCount;
                        players = new List<PlayerData>(gameData.players);
                        mapData = new MapData(gameData.mapData);
                        builtBuildings = new List<BuiltBuilding>(gameData.builtBuildings);
                        builtMergedBuildings = new List<BuiltMergedBuilding>(gameData.builtMergedBuildings);
                        placedMarkers = new List<PlacedMapMarker>(gameData.placedMarkers);

                        for(int i = 0; i < placedMarkers.Count; i++)
                        {
                            PlacedMapMarker marker = new PlacedMapMarker(placedMarkers[i]);

                            // Marker types not listed keep the color their copy carries over.
                            switch (placedMarkers[i].markerType)
                            {
                                case MapMarkerType.QuestionMark1:
                                    marker.markerColorType = MapMarkerColorType.Yellow;
                                    break;
                                case MapMarkerType.Exclamation1:
                                    marker.markerColorType = MapMarkerColorType.Red;
                                    break;
                                case MapMarkerType.QuestionMark2:
                                    marker.markerColorType = MapMarkerColorType.Blue;
                                    break;
                                case MapMarkerType.Exclamation2:
                                    marker.markerColorType = MapMarkerColorType.Purple;
                                    break;
                                case MapMarkerType.QuestionMark3:
                                    marker.markerColorType = MapMarkerColorType.Green;
                                    break;
                            }
                            
                            placedMarkers[i] = marker;
                        }

                        builtExtras = new List<BuiltExtra>(gameData.builtExtras);
                        newlyUnlockedBuildings = new List<BuildingType>(gameData.newlyUnlockedBuildings);
                        challengeData = new ChallengeData(gameData.challengeData);
                        this.version = currentSaveGameVersion;

                        loadedData = this;
                        SetCache();

                        break;

                    // v0010 is the current layout, copied field by field, including logs, the map
                    // goal, the speed multiplier and the saved legendaries flag.
                    case "v0010":
                        name = gameData.name;
                        timestamp = gameData.timestamp;
                        gameMode = gameData.gameMode;
                        legendariesEnabled = gameData.legendariesEnabled;
                        gameOverState = gameData.gameOverState;
                        playerCount = gameData.playerCount;
                        customMPMapGoal = gameData.customMPMapGoal;
                        gameSpeedPointsMultiplier = gameData.gameSpeedPointsMultiplier;
                        players = new List<PlayerData>(gameData.players);
                        mapData = new MapData(gameData.mapData);
                        builtBuildings = new List<BuiltBuilding>(gameData.builtBuildings);
                        builtMergedBuildings = new List<BuiltMergedBuilding>(gameData.builtMergedBuildings);
                        placedMarkers = new List<PlacedMapMarker>(gameData.placedMarkers);
                        builtExtras = new List<BuiltExtra>(gameData.builtExtras);
                        newlyUnlockedBuildings = new List<BuildingType>(gameData.newlyUnlockedBuildings);
                        challengeData = new ChallengeData(gameData.challengeData);
                        logs = new List<LogData>(gameData.logs);
                        this.version = currentSaveGameVersion;

                        loadedData = this;
                        SetCache();
                        break;

                    default:
                        loadedData = new GameData();
                        break;
                }
                return;
            }

            loadedData = new GameData();
        }

        /// <summary>
        /// Copies every field of another GameData into this instance, makes it loadedData, rebuilds
        /// the caches and reloads the player commands. Unlike ApplyLoadedData it does not branch on
        /// version, and periodicChallengeData is assigned rather than rebuilt.
        /// </summary>
        public void Set(GameData gameData)
        {
            Debug.Log("SET:\n" + JsonUtility.ToJson(gameData));

            name = gameData.name;
            timestamp = gameData.timestamp;
            version = string.IsNullOrEmpty(gameData.version) ? gameData.version : currentSaveGameVersion;
            isLoadedData = gameData.isLoadedData;
            gameMode = gameData.gameMode;
            gameSpeedPointsMultiplier = gameData.gameSpeedPointsMultiplier;
            legendariesEnabled = gameData.legendariesEnabled;
            gameOverState = gameData.gameOverState;
            players = new List<PlayerData>(gameData.players);
            playerCount = gameData.playerCount;
            customMPMapGoal = gameData.customMPMapGoal;
            logs = new List<LogData>(gameData.logs);
            mapData = new MapData(gameData.mapData);
            builtBuildings = new List<BuiltBuilding>(gameData.builtBuildings);
            builtMergedBuildings = new List<BuiltMergedBuilding>(gameData.builtMergedBuildings);
            builtExtras = new List<BuiltExtra>(gameData.builtExtras);
            placedMarkers = new List<PlacedMapMarker>(gameData.placedMarkers);
            newlyUnlockedBuildings = new List<BuildingType>(gameData.newlyUnlockedBuildings);
            challengeData = new ChallengeData(gameData.challengeData);
            periodicChallengeData = gameData.periodicChallengeData;

            // The caches must be rebuilt after the lists above are replaced, because the old
            // indexes point at the previous lists' objects.
            loadedData = this;
            SetCache();

            PlayerCommandData.loadedCommands.Load();
        }

        /// <summary>
        /// Clears both indexes and re-adds every entry in list order, so each cached list keeps the
        /// relative order of the serialized list.
        /// </summary>
        private void SetCache()
        {
            builtBuildingCache.Clear();
            builtMergedBuildingCache.Clear();
            for (int i = 0; i < builtBuildings.Count; i++)
            {
                AddBuiltBuildingToCache(builtBuildings[i]);
            }
            for (int i = 0; i < builtMergedBuildings.Count; i++)
            {
                AddBuiltMergedBuildingToCache(builtMergedBuildings[i]);
            }
        }
        /// <summary>
        /// For each player with the Medieval deck unlocked, strips that deck and its related state
        /// and lowers both keep levels by one; other players pass through untouched. The same
        /// PlayerData objects are changed in place and returned in a new list.
        /// </summary>
        private List<PlayerData> AdjustPlayers(List<PlayerData> players)
        {

            List<PlayerData> updatedPlayers = new List<PlayerData>();
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].unlockedDecks.Contains(DeckType.Medieval))
                { // remove all Medieval-specific processed
                    players[i].unlockedDecks.Remove(DeckType.Medieval);
                    // Both keep levels drop by one, with no lower bound applied.
                    players[i].currentKeepLevel--;
                    players[i].previousKeepLevel--;

                    if (players[i].currentSelectableDecks.Contains(DeckType.Medieval))
                    {
                        players[i].currentSelectableDecks.Remove(DeckType.Medieval);
                    }

                    if (players[i].newlyUnlockedDecks.Contains(DeckType.Medieval))
                    {
                        players[i].newlyUnlockedDecks.Remove(DeckType.Medieval);
                    }

                    // Four specific Medieval buildings are taken out of the newly unlocked list,
                    // and List.Remove drops only one occurrence of each.
                    if (players[i].newlyUnlockedBuildings.Contains(BuildingType.MedievalKeep2))
                    {
                        players[i].newlyUnlockedBuildings.Remove(BuildingType.MedievalKeep2);
                    }
                    if (players[i].newlyUnlockedBuildings.Contains(BuildingType.MedievalKeep1))
                    {
                        players[i].newlyUnlockedBuildings.Remove(BuildingType.MedievalKeep1);
                    }
                    if (players[i].newlyUnlockedBuildings.Contains(BuildingType.MedievalCatapult))
                    {
                        players[i].newlyUnlockedBuildings.Remove(BuildingType.MedievalCatapult);
                    }
                    if (players[i].newlyUnlockedBuildings.Contains(BuildingType.MedievalBarracks2))
                    {
                        players[i].newlyUnlockedBuildings.Remove(BuildingType.MedievalBarracks2);
                    }

                    // Only the first deckLevels entry for the deck is removed, and the same holds
                    // for deckDeterministics below.
                    int index = -1;
                    for (int j = 0; j < players[i].deckLevels.Count; j++)
                    { // deck level
                        if (players[i].deckLevels[j].deckType == DeckType.Medieval)
                        {
                            index = j;
                            break;
                        }
                    }
                    if (index > -1)
                    {
                        players[i].deckLevels.RemoveAt(index);
                    }
                    index = -1;
                    for(int j = 0; j < players[i].deckDeterministics.Count; j++)
                    { // deck draw chance removal
                        if (players[i].deckDeterministics[j].enumValue == (int)DeckType.Medieval)
                        {
                            index = j;
                            break;
                        }
                    }
                    if(index > -1)
                    {
                        players[i].deckDeterministics.RemoveAt(index);
                    }

                    // buildingDeterministics is rebuilt, keeping only entries whose enumValue
                    // matches none of the listed values, so every matching entry is dropped, not
                    // just the first.
                    List<Deterministics> prefabDeterministics = new List<Deterministics>();
                    int[] enumValuesToRemove = new int[] {
                        26, 14, 29, 25
                    };
                    for (int j = 0; j < players[i].buildingDeterministics.Count; j++)
                    { // building draw chance removal
                        bool valid = true;
                        for(int k = 0; k < enumValuesToRemove.Length; k++)
                        {
                            valid &= players[i].buildingDeterministics[j].enumValue != enumValuesToRemove[k];
                        }
                        if (valid)
                        {
                            prefabDeterministics.Add(players[i].buildingDeterministics[j]);
                        }
                    }
                    players[i].buildingDeterministics = prefabDeterministics;
                }
                updatedPlayers.Add(players[i]);
            }
            return updatedPlayers;
        }
    }
}
