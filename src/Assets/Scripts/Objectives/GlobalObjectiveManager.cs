/*
 * Scene singleton that creates, indexes and persists objectives. Awake publishes the instance.
 * Start loads the objectives config and either builds all objectives at once when no game is
 * running, or waits for the local game's late start. Each configured setting with a prefab that
 * passes CanCreate is instantiated under this object, and its Initialize calls back into
 * RegisterObjective, which files it in a flat list and in a list keyed by concrete type. Saved
 * data for map objectives comes from the local player and otherwise from MetaProgression, which is
 * saved on a timer and on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.UI;
using MyBox;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace TerraScape.Objectives
{
    public class GlobalObjectiveManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. RegisterObjective and UnRegisterObjective ignore calls while it is null;
        /// the lookups that read it do so without a check.
        /// </summary>
        private static GlobalObjectiveManager instance;

        public static GlobalObjectiveManager Instance => instance;
        public Configs.Objectives ObjectivesDB => objectivesDB;
        public static bool IsMainMenu { get; private set; }

        private Configs.Objectives objectivesDB;
        /// <summary>
        /// Holds only BaseObjective instances, because RegisterObjective is the only place that
        /// adds to it; the casts in the lookups below rely on that.
        /// </summary>
        private List<GameEvent> objectives = new List<GameEvent>();
        /// <summary>
        /// Filled through AddMapGoalRequirement and RemoveMapGoalRequirement, and read by the win
        /// and lose requirement checks.
        /// </summary>
        private List<MapGoalRequirementObjective> mapGoalRequirements = new List<MapGoalRequirementObjective>();
        /// <summary>
        /// Keyed by the exact runtime type, so a subclass is filed under its own type and not under
        /// its base types.
        /// </summary>
        Dictionary<Type, List<BaseObjective>> typeSortedObjectives = new Dictionary<Type, List<BaseObjective>>();

        /// <summary>
        /// Raised only for quests, on the Started to Completed transition inside SetObjectiveData.
        /// </summary>
        public Action<ObjectiveData> onObjectiveCompleted;

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            OnInitialize();
        }
        
        private void OnDestroy()
        {
            // Saves once more on teardown, because the periodic save only runs every
            // MetaProgression.SaveTime seconds.
            MetaProgression.Save();
            StopAllCoroutines();
        }

        public static void RegisterObjective(BaseObjective objective)
        {
            if (instance == null)
            {
                return;
            }
            Type type = objective.GetType();
            if (instance.typeSortedObjectives.ContainsKey(type))
            {
                instance.typeSortedObjectives[type].Add(objective);
            }
            else
            {
                instance.typeSortedObjectives.Add(type, new List<BaseObjective>(){objective});
            }
            instance.objectives.Add(objective);
        }

        public static void UnRegisterObjective(BaseObjective objective)
        {
            if (instance == null)
            {
                return;
            }
            Type type = objective.GetType();
            if (instance.typeSortedObjectives.ContainsKey(type))
            {
                instance.typeSortedObjectives[type].Remove(objective);
            }
            instance.objectives.Remove(objective);
        }

        public static void CreateDynamicObjective(string uniqueID)
        {
            GameEventSetting gameEventSetting = Instance.objectivesDB.GetSettingByID(uniqueID);
            // Going through TryCreateObjective applies the same prefab and CanCreate checks as
            // startup creation.
            Instance.TryCreateObjective(gameEventSetting, true);
        }

        public static List<BaseObjective> GetObjectivesOfType<T>()
        {
            Type type = typeof(T);
            // Returns null rather than an empty list when no objective of exactly type T has
            // registered; otherwise it returns the live internal list.
            return instance.typeSortedObjectives.ContainsKey(type) ? instance.typeSortedObjectives[type] : null;
        }

        public static List<GameEvent> GetAllObjectives()
        {
            return Instance.objectives;
        }

        /// <summary>
        /// Linear scan; if IDs repeat, the first registered objective with a matching ID wins.
        /// </summary>
        public static GameEvent GetObjectiveById(string id)
        {
            for (int i = 0; i < Instance.objectives.Count; i++)
            {
                if (Instance.objectives[i].ID.Equals(id))
                {
                    return Instance.objectives[i];
                }
            }
            return null;
        }

        public static ObjectiveData GetObjectiveData(string id, ObjectiveType objectiveType)
        {
            // Map objectives keep their data on the local player and return null when no game or
            // player exists. Achievement, GlobalStat, Unlock and Quest are read from
            // MetaProgression, and any other type has no stored data.
            if (objectiveType == ObjectiveType.MapGoal || objectiveType == ObjectiveType.MapRequirement)
            {
                if (Game.currentGame == null || Game.currentGame.localPlayer == null)
                {
                    return null;
                }
                return Game.currentGame.localPlayer.GetObjectives().Find(x => x.uniqueID == id);
            }
            else if (objectiveType == ObjectiveType.Achievement || objectiveType == ObjectiveType.GlobalStat || objectiveType == ObjectiveType.Unlock || objectiveType == ObjectiveType.Quest)
            {
                return MetaProgression.GetObjectiveData(id, true);
            }

            return null;
        }

        public static List<ObjectiveData> GetMapGoalsData()
        {
            return Game.currentGame.localPlayer.GetObjectives();
        }

        public static GameObject GetObjectivePrefabByID(string id)
        {
            return instance.objectivesDB.GetSettingByID(id).GetPrefab;
        }

        public static BaseObjective GetPrefabBaseObjectiveByID(string id)
        {
            GameEventSetting objectiveSetting = Instance.objectivesDB.GetSettingByID(id);
            return objectiveSetting?.GetPrefab.GetComponent<BaseObjective>();
        }

        public static BaseObjective GetObjective(string id)
        {
            for (int i = 0; i < Instance.objectives.Count; i++)
            {
                BaseObjective currentBaseObjective = (BaseObjective) Instance.objectives[i];
                if (currentBaseObjective.ID.Equals(id))
                {
                    return currentBaseObjective;
                }
            }
            return null;
        }
        
        public static BaseObjective GetObjective(string id, ObjectiveType objectiveType)
        {
            for (int i = 0; i < Instance.objectives.Count; i++)
            {
                BaseObjective currentBaseObjective = (BaseObjective) Instance.objectives[i];
                if (currentBaseObjective.ID.Equals(id) && currentBaseObjective.Type == objectiveType)
                {
                    return currentBaseObjective;
                }
            }
            return null;
        }

        public static void SetObjectiveData(BaseObjective baseObjective, ObjectiveData objectiveData, ObjectiveType objectiveType)
        {
            // The state is captured before Update so that a quest's move from Started to Completed
            // can be detected within this call.
            GameEventState previousState = objectiveData.state;
            objectiveData.Update(baseObjective);
            switch (objectiveType)
            {
                case ObjectiveType.MapGoal: case ObjectiveType.MapRequirement:
                    // Map data is written back to the local player; types other than Quest and the
                    // map types are only updated in place.
                    Game.currentGame.localPlayer.SetObjectiveLocal(objectiveData);
                    return;
                case ObjectiveType.Quest:
                    // The notification fires only on that transition and only in a running game,
                    // so data that was already Completed does not trigger it again.
                    if (previousState == GameEventState.Started && objectiveData.state == GameEventState.Completed && Game.currentGame != null)
                    {
                        Instance.onObjectiveCompleted?.Invoke(objectiveData);
                        Game.currentGame.gameMenu.TriggerQuestCompletedNotification((QuestObjective) baseObjective);
                    }
                    return;
            }
        }

        public static bool IsObjectiveActive<T>() where T : BaseObjective
        {
            for (int i = 0; i < Instance.objectives.Count; i++)
            {
                BaseObjective currentBaseObjective = (BaseObjective) Instance.objectives[i];
                // Exact type match, so a subclass of T is not counted.
                if (currentBaseObjective.GetType().Equals(typeof(T)) && currentBaseObjective.GameEventState == GameEventState.Started)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsObjectiveCompleted(string id, ObjectiveType objectiveType)
        {
            return GetObjectiveData(id, objectiveType).state == GameEventState.Completed;
        }

        /// <summary>
        /// Example: a MapGoal whose saved state is Completed returns true only if the objective
        /// panel keeps completed map objectives. Any other saved state, or no saved entry for the
        /// ID, returns true.
        /// </summary>
        public static bool CanCreateMapObjective(string uniqueID, ObjectiveType objectiveType)
        {
            List<ObjectiveData> objectiveDatas = Game.currentGame.localPlayer.GetObjectives();
            if (objectiveDatas == null )
            {
                return true;
            }
            for (int i = 0; i < objectiveDatas.Count; i++)
            {
                if (objectiveDatas[i].uniqueID == uniqueID)
                {
                    if (objectiveDatas[i].state == GameEventState.Completed || objectiveDatas[i].state == GameEventState.Failed)
                    {
                        if (objectiveType == ObjectiveType.MapGoal)
                        {
                            return !Game.currentGame.gameMenu.GetObjectivePanel().IsMapObjectiveDestroyOnCompletion();
                        }
                        else if (objectiveType == ObjectiveType.MapRequirement)
                        {
                            return !Game.currentGame.gameMenu.GetObjectivePanel().IsMapRequirementDestroyOnCompletion();
                        }
                    }
                }
            }
            return true;
        }

        public static void TryOpenMapRating()
        {
            if (Game.currentGame != null)
            {
                Game.currentGame.gameMenu.TryUpdateAndOpenMapRatingPanel();
            }
        }

        public static void AddMapGoalRequirement(MapGoalRequirementObjective mapGoalRequirement)
        {
            instance.mapGoalRequirements.Add(mapGoalRequirement);
        }

        public static void RemoveMapGoalRequirement(MapGoalRequirementObjective mapGoalRequirement)
        {
            instance.mapGoalRequirements.Remove(mapGoalRequirement);
        }

        /// <summary>
        /// Checks saved data: returns true if any registered Win requirement has a saved entry
        /// still in Started. HasActiveWinningRequirement checks the live requirement objects
        /// instead.
        /// </summary>
        public static bool HasActiveWinMapRequirementsData()
        {
            List<ObjectiveData> objectiveDatas = Game.currentGame.localPlayer.GetObjectives();
            if (objectiveDatas == null || objectiveDatas.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < instance.mapGoalRequirements.Count; i++)
            {
                if (instance.mapGoalRequirements[i].MapGoalRequirementType == MapGoalRequirementType.Win)
                {
                    ObjectiveData objectiveData = objectiveDatas.Find(x => x.uniqueID == instance.mapGoalRequirements[i].ID);
                    if (objectiveData != null &&  objectiveData.state == GameEventState.Started)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Matches on the requirement object's live GameEventState, so a Lose requirement counts
        /// only once it has reached Failed.
        /// </summary>
        public static bool HasRequirement(MapGoalRequirementType mapGoalRequirementType, GameEventState gameEventState)
        {
            for (int i = 0; i < instance.mapGoalRequirements.Count; i++)
            {
                if (instance.mapGoalRequirements[i].MapGoalRequirementType == mapGoalRequirementType && instance.mapGoalRequirements[i].GameEventState == gameEventState)
                {
                    return true;
                }
            }
            return false;
        }
        
        public static bool HasActiveWinningRequirement()
        {
            return HasRequirement(MapGoalRequirementType.Win, GameEventState.Started);
        }

        public static bool HasCompletedLoseRequirement()
        {
            return HasRequirement(MapGoalRequirementType.Lose, GameEventState.Failed);
        }
        
        public void OnInitialize()
        {
            // With no running game, objectives are built immediately; inside a game, creation
            // waits for onLateStartLocalGame.
            if (Game.currentGame == null)
            {
                objectivesDB = Configurations._configs.objectives;
                InitializeObjectives();
                return;
            }
            objectivesDB = Configurations._configs.objectives;
            Game.currentGame.onLateStartLocalGame += LateStart;
        }

        private void LateStart()
        {
            // Unsubscribes before building, so objectives are created only once even if the event
            // is raised again.
            Game.currentGame.onLateStartLocalGame -= LateStart;
            InitializeObjectives();
        }

        private void InitializeObjectives()
        {
            // Set before any objective is created, so their initialization already sees the
            // correct value.
            IsMainMenu = FindObjectOfType<MainMenu>();
            List<GameEventSetting> gameEvents = objectivesDB.GetAllSettings();
            for (int i = 0; i < gameEvents.Count; i++)
            {
                TryCreateObjective( gameEvents[i]);
            }
            // The save loop starts only after creation and repeats until the coroutines are
            // stopped in OnDestroy.
            StartCoroutine(SaveRoutine());
        }

        private GameEvent TryCreateObjective(GameEventSetting setting, bool isDynamic = false)
        {
            if (setting.GetPrefab != null && setting.CanCreate())
            {
                return CreateObjective(setting, isDynamic);
            }
            return null;
        }

        public GameEvent CreateObjective(GameEventSetting setting, bool isDynamic = false)
        {
            GameObject masteryObject = Instantiate(setting.GetPrefab);
            masteryObject.name = setting.GetName;
            // Parenting under the manager means Unity destroys the objective together with this
            // object.
            masteryObject.transform.parent = transform;
            GameEvent gameEvent = masteryObject.GetComponent<GameEvent>();
            ((BaseObjective)gameEvent).IsDynamic = true;
            // Initialize registers the new objective with this manager, so callers do not add it
            // themselves.
            gameEvent.Initialize();
            return gameEvent;
        }

        private IEnumerator SaveRoutine()
        {
            while (true)
            {
                // MetaProgression.SaveTime is read on each iteration, so a change takes effect
                // from the next wait.
                yield return new WaitForSeconds(MetaProgression.SaveTime);
                MetaProgression.Save();
            }
        }
    }
}
