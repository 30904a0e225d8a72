using System;
using System.Collections.Generic;
using System.Linq;
using TerraScape.Configs;
using TerraScape.GameEvents;
using TerraScape.Objectives;
using TerraScape.PlayerProfile;
using TerraScape.Meta;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [Serializable]
    public class MetaProgressionData
    {
        [SerializeField]
        private MetaPlayerData playerProfile = new MetaPlayerData();
        [SerializeField]
        private MetaPeriodicChallengeData periodicChallengeData = new MetaPeriodicChallengeData();
        [SerializeField]
        private MetaExtraCardsData extraCardsData = new MetaExtraCardsData();

        public List<ObjectiveData> objectives = new List<ObjectiveData>();

        public string version = string.Empty;

        public MetaPlayerData PlayerProfile { get => playerProfile; }
        public MetaPeriodicChallengeData PeriodicChallengeData { get => periodicChallengeData; }
        public MetaExtraCardsData ExtraCardsData { get => extraCardsData; }

        private Dictionary<string, ObjectiveData> objectivesDictionary;

        public void InitializeCache()
        {
            if(objectivesDictionary == null)
            {
                objectivesDictionary = new Dictionary<string, ObjectiveData>();
                AddObjectivesToDictionary(ref objectives);
            }

            if(Configs.Configurations._configs == null)
            {
                GameManager.onInitializationComplete += InitializeObjectiveTypesLate;
            }
            else
            {
                InitializeObjectiveTypes(Configs.Configurations._configs);
            }
        }

        private void InitializeObjectiveTypesLate(GameManager gameManager)
        {
            InitializeObjectiveTypes(gameManager.configs);
            GameManager.onInitializationComplete -= InitializeObjectiveTypesLate;
        }

        private void InitializeObjectiveTypes(Configs.Configurations configurations)
        {
            for (int i = 0; i < objectives.Count; i++)
                {
                    var objectiveConfig = configurations.objectives.GetSettingByID(objectives[i].uniqueID);
                    if (objectiveConfig != null)
                        objectives[i].ObjectiveType = objectiveConfig.GetPrefab.GetComponent<BaseObjective>().Type;
                }
            }
        

        /// <summary>
        /// Save to the profile new objective data.
        /// </summary>
        /// <param name="objectiveData"></param>
        public ObjectiveData AddObjectiveData(ObjectiveData objectiveData)
        {
            objectives.Add(objectiveData);
            objectivesDictionary.Add(objectiveData.uniqueID, objectiveData);
            return objectiveData;
        }

        /// <summary>
        /// Get all objectives of a specific type.
        /// </summary>
        /// <param name="objectiveType"></param>
        /// <returns></returns>
        public int GetObjectiveAmountByType(ObjectiveType objectiveType)
        {
            int total = 0;
            for(int i = 0; i < objectives.Count; i++)
            {
                if (objectives[i].ObjectiveType == objectiveType)
                    total++;
            }
            return total;
        }

        /// <summary>
        /// Get all completed objectives of a specific type.
        /// </summary>
        /// <param name="objectiveType"></param>
        /// <returns></returns>
        public int GetCompletedObjectiveAmountByType(ObjectiveType objectiveType)
        {
            int total = 0;
            for (int i = 0; i < objectives.Count; i++)
            {
                if (objectives[i].ObjectiveType == objectiveType && objectives[i].state == GameEventState.Completed)
                    total++;
            }
            return total;
        }

        /// <summary>
        /// Get all completed objectives of a specific type.
        /// </summary>
        /// <param name="objectiveType"></param>
        /// <returns></returns>
        public List<ObjectiveData> GetCompletedObjectivesByType(ObjectiveType objectiveType)
        {
            List<ObjectiveData> totalIDs = new List<ObjectiveData>();
            for (int i = 0; i < objectives.Count; i++)
            {
                if (objectives[i].ObjectiveType == objectiveType && objectives[i].state == GameEventState.Completed)
                    totalIDs.Add(objectives[i]);

            }
            return totalIDs;
        }

        /// <summary>
        /// Get all the objectives from the profile given a specific type.
        /// </summary>
        /// <param name="objectiveType"></param>
        /// <returns></returns>
        public List<ObjectiveData> GetAllObjectivesByType(ObjectiveType objectiveType)
        {
            List<ObjectiveData> totalIDs = new List<ObjectiveData>();
            for (int i = 0; i < objectives.Count; i++)
            {
                if (objectives[i].ObjectiveType == objectiveType)
                    totalIDs.Add(objectives[i]);
            }
            return totalIDs;
        }
                

        /// <summary>
        /// Gets a objective by its id, if it doesn't exist and create is set it creates one and returns it.
        /// </summary>
        /// <param name="uniqueID"></param>
        /// <param name="create"> Create or return null if it doesn't exist</param>
        /// <returns></returns>
        public ObjectiveData GetObjectiveDataFast(string uniqueID, bool create = false)
        {
            if(objectivesDictionary == null)
            {
                return GetObjectiveData(ref objectives, uniqueID, create);
            }

            ObjectiveData objectiveData = GetObjectiveData(uniqueID);

            if(create && objectiveData == null)
            {
                return AddNewData(ref objectives, uniqueID);
            }
            return objectiveData;
        }

        /// <summary>
        /// Gets a objective by its id, if it doesn't exist and create is set it creates one and returns it.
        /// </summary>
        /// <param name="objectiveDatas"></param>
        /// <param name="uniqueID"></param>
        /// <param name="create"> Create or return null if it doesn't exist</param>
        /// <returns></returns>
        public ObjectiveData GetObjectiveData(ref List<ObjectiveData> objectiveDatas, string uniqueID, bool create)
        {
            for (int i = 0; i < objectiveDatas.Count; i++)
            {
                if (objectiveDatas[i].uniqueID == uniqueID)
                    return objectiveDatas[i];
            }

            if(create)
            {
                objectiveDatas.Add(new ObjectiveData(uniqueID));
                return objectiveDatas[objectiveDatas.Count - 1];
            }
            
            return null;
        }

        /// <summary>
        /// Gets a objective by its id from the cache, or null if it doesn't exist.
        /// </summary>
        /// <param name="uniqueID"></param>
        /// <returns></returns>
        private ObjectiveData GetObjectiveData(string uniqueID)
        {
            if(objectivesDictionary.TryGetValue(uniqueID, out ObjectiveData objective))
            {
                return objective;
            }
            return null;
        }

        private ObjectiveData AddNewData(ref List<ObjectiveData> objectiveDatas, string uniqueID)
        {
            ObjectiveData objective = new ObjectiveData(uniqueID);
            objectiveDatas.Add(objective);
            if(objectivesDictionary != null)
            {
                objectivesDictionary.Add(objective.uniqueID, objective);
            }
            return objective;
        }

        private void AddObjectivesToDictionary(ref List<ObjectiveData> objectiveDatas)
        {
            for (int i = 0; i < objectiveDatas.Count; i++)
            {
                if(!objectivesDictionary.ContainsKey(objectiveDatas[i].uniqueID))
                    objectivesDictionary.Add(objectiveDatas[i].uniqueID, objectiveDatas[i]);

            }
        }

        public override string ToString()
        {
            string debug = string.Empty;

            for (int i = 0; i < objectives.Count; i++)
            {
                debug += objectives[i].ToString() + "\n";
            }

            return debug;
        }
    }
}
