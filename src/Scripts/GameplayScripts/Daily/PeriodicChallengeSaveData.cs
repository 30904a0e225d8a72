/*
 * Serializable pair of a challenge id and a score; the id is fixed when the object is constructed,
 * while the score can be changed in place.
 */
using UnityEngine;

namespace TerraScape.Gameplay
{
    [System.Serializable]
    public class PeriodicChallengeSaveData
    {
        [SerializeField] private string id = string.Empty;
        [SerializeField] private int score;

        public string ID { get { return id; } }
        public int Score { get { return score; } set { score = value; } }

        public PeriodicChallengeSaveData(string id, int score)
        {
            this.id = id;
            this.score = score;
        }
    }
}
