/*
 * Serializable list of per-challenge best scores keyed by string ID. AddOrUpdate keeps only the
 * highest score per ID and calls MetaProgression.Save only when it adds or raises an entry.
 * Lookups scan the list linearly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [Serializable]
    public class MetaPeriodicChallengeData
    {
        [SerializeField]
        private List<PeriodicChallengeSaveData> elements = new();

        public void AddData(PeriodicChallengeSaveData data)
        {
            // No duplicate check here; GetByID returns only the first entry with a matching ID.
            elements.Add(data);
        }

        public void AddOrUpdate(string id, int score)
        {
            var data = GetByID(id);
            if (data != null)
            {
                // Example: stored 50, new 40 leaves 50 without saving; new 70 stores 70 and saves.
                if (data.Score < score)
                {
                    data.Score = score;
                    MetaProgression.Save();
                }
            }
            else
            {
                AddData(new PeriodicChallengeSaveData(id, score));
                MetaProgression.Save();
            }
        }

        public PeriodicChallengeSaveData GetByID(string id)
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

        public int GetScore(string id)
        {
            var data = GetByID(id);

            if (data != null)
            {
                return data.Score;
            }

            // Unknown IDs read as a score of 0.
            return 0;
        }
    }
}
