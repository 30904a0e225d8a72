/*
 * Keeps each scenario's best score in a list of save records keyed by string id, found by a linear
 * scan. AddOrUpdate adds a record for an unseen id or raises the stored score of a known one. It
 * calls MetaProgression.Save only when something changed, either a new record or a strictly higher
 * score. GetScore reads the stored value back, with 0 for ids that have no record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [Serializable]
    public sealed class MetaScenarioData 
    {
        [Serializable]
        public sealed class ScenarioSaveData
        {

            [SerializeField] private string id = string.Empty;
            [SerializeField] private int score = 0;
            [SerializeField] private int finishedGoals = 0;
            [SerializeField] private bool completed = false;

            public string ID => id;
            public int Score => score;
            public bool Completed => completed;

            public ScenarioSaveData(string id, int score)
            {
                this.id = id;
                this.score = score;
            }
            public ScenarioSaveData(string id, int score, bool completed)
            {
                this.id = id;
                this.score = score;
                this.completed = completed;
            }
            /// <summary>
            /// Only a strictly higher score replaces the stored one. For example, stored 120 with
            /// incoming 150 stores 150 and returns true, while incoming 120 returns false;
            /// AddOrUpdate saves only on true.
            /// </summary>
            public bool UpdateScore(int score)
            {
                if (score > this.score)
                {
                    this.score = score;
                    return true;
                }
                return false;
            }
        }

        List<ScenarioSaveData> elements = new List<ScenarioSaveData>();

        public void AddOrUpdate(string id, int score)
        {
            var data = GetByID(id);
            if (data != null)
            {
                if (data.UpdateScore(score))
                {
                    MetaProgression.Save();
                }
            }
            else
            {
                AddData(new ScenarioSaveData(id, score));
                MetaProgression.Save();
            }
        }

        public int GetScore(string id)
        {
            var data = GetByID(id);

            if (data != null)
                return data.Score;

            // An unknown id reads as 0, so a caller cannot tell it apart from a stored score of 0.
            return 0;

        }

        void AddData(ScenarioSaveData data)
        {
            elements.Add(data);
        }

        /// <summary>
        /// Returns the first record with a matching id. AddOrUpdate adds a record only after this
        /// lookup fails, so each id appears once.
        /// </summary>
        ScenarioSaveData GetByID(string id)
        {
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].ID == id)
                {
                    return elements[i];
                }
            }
            return null;
        }
    }
}
