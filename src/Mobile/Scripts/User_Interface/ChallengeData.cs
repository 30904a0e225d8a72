/*
 * Holds a challenge setup and saves or loads it as JSON. The setup is a deck of building stacks,
 * extra card stacks, and point thresholds for Gold, Silver and Bronze rankings, plus an id and a
 * timestamp. Deck edits go through list extension methods that either set a count or add to it.
 * Save stamps the current time and writes the object under projectDirectoryPath, using the
 * filename and saveAppendix. Load reads the same path back into the instance and reports the
 * result through callbacks.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Saving;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Gameplay
{
    [System.Serializable]
    public class ChallengeData
    {
        [SerializeField]
        public Timestamp timestamp;
        [SerializeField]
        public string challengeId;
        [SerializeField]
        public List<BuildingStack> buildings;
        [SerializeField]
        public List<CardStack> extras;
        [SerializeField]
        public List<ChallengeRanking> rankings;

        public static string saveAppendix = ".challengesave.json";
        public static string savePrefix = "";
        public static string projectDirectoryPath = "Assets/ScriptableObjects/Challenges/";

        /// <summary>
        /// The ranking list set here is replaced when Initialize runs. A new instance therefore
        /// ends up with Bronze, Silver, Gold order, the current time as its timestamp, and an id
        /// built from that time.
        /// </summary>
        public ChallengeData()
        {
            challengeId = "";
            buildings = new List<BuildingStack>();
            extras = new List<CardStack>();
            rankings = new List<ChallengeRanking>() {
                    new ChallengeRanking(){ mapRanking = MapRanking.Gold, points = 0},
                    new ChallengeRanking(){ mapRanking = MapRanking.Silver, points = 0},
                    new ChallengeRanking(){ mapRanking = MapRanking.Bronze, points = 0},
                };
            Initialize();
        }

        /// <summary>
        /// The copy gets new lists holding the same elements as the source, so adding or removing
        /// items leaves the source's lists unchanged. A null source falls back to Initialize and
        /// gets a fresh id and timestamp.
        /// </summary>
        public ChallengeData(ChallengeData challengeData)
        {
            challengeId = "";
            buildings = new List<BuildingStack>();
            extras = new List<CardStack>();
            rankings = new List<ChallengeRanking>() {
                new ChallengeRanking(){ mapRanking = MapRanking.Gold, points = 0},
                new ChallengeRanking(){ mapRanking = MapRanking.Silver, points = 0},
                new ChallengeRanking(){ mapRanking = MapRanking.Bronze, points = 0},
            };

            if (challengeData != null)
            {
                this.timestamp = challengeData.timestamp;
                this.challengeId = challengeData.challengeId;
                this.buildings = new List<BuildingStack>(challengeData.buildings);
                this.extras = new List<CardStack>(challengeData.extras);
                this.rankings = new List<ChallengeRanking>(challengeData.rankings);
            }
            else
            {
                Initialize();
            }
        }
        void Initialize()
        {
            timestamp = new Timestamp(System.DateTime.Now);
            // The id is the hash of the current DateTime written as a decimal string, so it can be
            // negative.
            challengeId = System.DateTime.Now.GetHashCode().ToString();
            buildings = new List<BuildingStack>();
            extras = new List<CardStack>();
            rankings = new List<ChallengeRanking>() {
                new ChallengeRanking(){ mapRanking = MapRanking.Bronze, points = 0},
                new ChallengeRanking(){ mapRanking = MapRanking.Silver, points = 0},
                new ChallengeRanking(){ mapRanking = MapRanking.Gold, points = 0},
            };
        }

        /// <summary>
        /// Sets the stack's count for its building type rather than adding to it. The legendary
        /// type is always None here.
        /// </summary>
        public void SetDeckBuilding(BuildingStack deckBuilding)
        {
            buildings.SetBuilding(deckBuilding.buildingType, LegendaryBuildingType.None, deckBuilding.count);
        }

        /// <summary>
        /// Adds the stack's count to the building type's current entry rather than replacing it.
        /// </summary>
        public void AddDeckBuilding(BuildingStack deckBuilding)
        {
            buildings.AddOrRemoveBuilding(deckBuilding.buildingType, LegendaryBuildingType.None, deckBuilding.count);
        }

        public void SetExtraStack(CardStack extaCardStack)
        {
            extras.SetExtra(extaCardStack.cardType, extaCardStack.count);
        }

        public void AddExtraStack(CardStack extaCardStack)
        {
            extras.AddOrRemoveExtra(extaCardStack.cardType, extaCardStack.count);
        }

        public List<ChallengeRanking> GetChallengeRankings()
        {
            return rankings;
        }

        /// <summary>
        /// A ranking missing from the list returns 0, the same as a ranking with 0 points.
        /// </summary>
        public int GetChallengeRankingValue(MapRanking ranking)
        {
            var index = rankings.FindIndex(x => x.mapRanking == ranking);
            if (index > -1)
                return rankings[index].points;

            return 0;
        }

        public void SetMapPointsObjectiveValue(MapRanking ranking, int points)
        {
            var index = rankings.FindIndex(x => x.mapRanking == ranking);
            if (index < 0)
                return;
            // The element is read, changed and stored back at its index. This keeps the change in
            // the list whether ChallengeRanking is a value type or a reference type.
            ChallengeRanking challengeRank = rankings[index];
            challengeRank.points = points;
            rankings[index] = challengeRank;
        }

        /// <summary>
        /// The timestamp is refreshed on every save, and the id only when createNewId is set. The
        /// callback may be null, and it receives the success flag from the file write.
        /// </summary>
        public void Save(string filename, System.Action<bool> callback, bool createNewId = false)
        {
            if (createNewId)
            {
                challengeId = System.DateTime.Now.GetHashCode().ToString();
            }
            timestamp = new Timestamp(System.DateTime.Now);

            string filePath = FileAccess.FilenameToPath(projectDirectoryPath, filename, saveAppendix);
            var self = this;
            FileAccess.Instance.SaveAsJson(self, filePath, false, (bool success) =>
            {
                callback?.Invoke(success);
            });

        }

        /// <summary>
        /// On a non-null result, the id and the three lists are taken from the loaded object
        /// itself, not copied, and the timestamp is left as it was. callbackSuccess still runs when
        /// the read yields null and passes that null on; callbackFailure is handed to the reader
        /// unchanged.
        /// </summary>
        public void Load(string filename, System.Action<ChallengeData> callbackSuccess = null, System.Action callbackFailure = null)
        {
            filename = FileAccess.FilenameToPath(projectDirectoryPath, filename, saveAppendix);
            FileAccess.Instance.ReadFromJson(filename,
                (ChallengeData challengeData) =>
                {
                    if (challengeData != null)
                    {
                        challengeId = challengeData.challengeId;
                        buildings = challengeData.buildings;
                        extras = challengeData.extras;
                        rankings = challengeData.rankings;
                    }
                    callbackSuccess?.Invoke(challengeData);
                },
                callbackFailure);
        }
    }
}
