/*
 * Defines challenge entries that are edited in the Unity inspector. Each entry holds localisation
 * keys, an icon, a menu position and two JSON text assets, which are parsed into ChallengeData and
 * MapData on every property read. The ScriptableObject container holds the list of entries, reward
 * amounts and references to a keep upgrade step and to periodic challenges. Its OnValidate gives
 * each entry a read-only display name numbered from 1, and lookups by id walk the list, parsing
 * each entry's challenge JSON until one matches.
 */
using MyBox;
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [Serializable]
    public class Challenge
    {
        [SerializeField, ReadOnly]
        private string name;
        [SerializeField]
        private string loca = "";
        [SerializeField]
        private string descriptionLoca = "";
        [SerializeField]
        private Sprite challengeIcon;
        [SerializeField]
        private Vector2 menuPosition = Vector2.zero;
        [SerializeField]
        private bool isPlayable = true;

        [Header("Data")]
        [SerializeField]
        public TextAsset challengeFile;
        [SerializeField]
        public TextAsset mapFile;

        public Sprite ChallengeIcon => challengeIcon;
        public string Loca => loca;
        public string DescriptionLoca => descriptionLoca;
        public Vector2 MenuPosition => menuPosition;
        public bool IsPlayable => isPlayable;

        /// <summary>
        /// Parsed again from the JSON text on every read, so each access returns a new object; the
        /// result is null when no file is assigned.
        /// </summary>
        public ChallengeData ChallengeData => LoadChallengeData();

        public MapData MapData => LoadMapData();

        public void OnValidate(int number)
        {
            // Builds the inspector label from the 1-based position and the English and German
            // strings for the loca key, so entry 3 reads "3  ||  <english>  ||  <german>".
            name = $"{number}  ||  {LocaDB.Get(loca, Settings.LocaLanguage.english)}  ||  {LocaDB.Get(loca, Settings.LocaLanguage.german)}";
        }

        private ChallengeData LoadChallengeData()
        {
            if (challengeFile != null)
            {
                return JsonUtility.FromJson<ChallengeData>(challengeFile.text);
            }
            return null;
        }

        private MapData LoadMapData()
        {
            if (mapFile != null)
            {
                return JsonUtility.FromJson<MapData>(mapFile.text);
            }
            return null;
        }
    }

    [CreateAssetMenu(fileName = "Challenges", menuName = "TerraScape/Challenges/Challenges", order = 1)]
    public class Challenges : ScriptableObject
    {
        [SerializeField]
        private List<Challenge> challenges = new();
        [Header("Rewards")]
        [SerializeField]
        private int rewardBronze = 100;
        [SerializeField]
        private int rewardSilver = 100;
        [SerializeField]
        private int rewardGold = 100;

        [SerializeField]
        private KeepUpgradeStep challengeKeepInfo;

        [SerializeField]
        private PeriodicChallenges periodicChallenges;

        private bool alwaysSaveToNew = true;

        public int RewardBronze => rewardBronze;
        public int RewardSilver => rewardSilver;
        public int RewardGold => rewardGold;

        private void OnValidate()
        {
            // Runs after each inspector change, so the labels follow the list order after entries
            // are reordered.
            for (int i = 0; i < challenges.Count; i++)
            {
                challenges[i].OnValidate(i + 1);
            }
        }

        public KeepUpgradeStep GetChallengeKeepUpgradeStep()
        {
            return challengeKeepInfo;
        }

        public List<Challenge> GetChallenges()
        {
            // Returns a copy of the list, so callers can add or remove entries without changing
            // the asset; the Challenge objects themselves are still shared.
            return new(challenges);
        }
        
        public Challenge GetChallengeById(string id)
        {
            // FindIndex stops at the first match, so if two entries have the same id, the earlier
            // one is returned.
            int index = challenges.FindIndex(x => x.ChallengeData.challengeId == id);

            if (index > -1)
            {
                return challenges[index];
            }
            return null;
        }

        public Challenge GetChallengeAfterId(string id)
        {
            int index = challenges.FindIndex(x => x.ChallengeData.challengeId == id);
            int nextIndex = index + 1;

            // With three entries, an id at index 2 gives a nextIndex of 3, which is out of range,
            // so the last challenge has no successor and null is returned; an unknown id gives an
            // index of -1 and also returns null.
            if (index > -1 && nextIndex < challenges.Count)
            {
                return challenges[nextIndex];
            }
            return null;
        }

        public PeriodicChallenges GetPeriodicChallengesScriptable()
        {
            return periodicChallenges;
        }
    }
}
