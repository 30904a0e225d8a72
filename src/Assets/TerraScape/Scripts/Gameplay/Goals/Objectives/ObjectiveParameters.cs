/*
 * Serializable parameter classes, each deriving from CounterParameter, that configure objective
 * counters in the inspector. ConditionalField attributes show a field only while its selector
 * field (mapCounterType or option) holds one of the listed values. ChallengeMapCounterParameter
 * checks the loaded game data to decide whether a challenge-based objective applies, and filters
 * challenge highscore entries. DeckCounterParameter reads the local player's game stats to compute
 * a count for a deck or for extra cards. The feature and building parameters only expose their
 * configured values through getters.
 */
using System;
using System.Collections.Generic;
using MyBox;
using TerraScape.Configs;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.Objectives
{
    [Serializable]
    public class FeatureCounterParameter : CounterParameter
    {

        [Tooltip("None is currently not supported.")]
        [SerializeField]
        private HexCellFeature destroyedFeatureType;

        public HexCellFeature GetHexCellFeature { get => destroyedFeatureType; }
    }

    [Serializable]
    public class ChallengeMapCounterParameter : CounterParameter
    {
        /// <summary>
        /// Any is -1, so the remaining values keep their default numbering from zero. Unity stores
        /// the numeric value of a serialized enum.
        /// </summary>
        public enum MapCounterType
        {
            Any = -1,
            AnyPuzzleChallenge,
            SpecificPuzzleChallenge,
            AnyPeriodicChallenge,
            SpecificPeriodicChallenge,
            MultipleSpecificPeriodicChallenges
        }

        [SerializeField]
        private MapCounterType mapCounterType;

        /// <summary>
        /// FormerlySerializedAs lets values serialized under the name challengePathID load into
        /// this field.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("challengePathID")]
        [ConditionalField(nameof(mapCounterType), false, new object[] { MapCounterType.SpecificPuzzleChallenge, MapCounterType.SpecificPeriodicChallenge })]
        private string challengeID = string.Empty;
        public string ChallengeID { get => challengeID; }

        [SerializeField]
        [ConditionalField(nameof(mapCounterType), false, new object[] { MapCounterType.MultipleSpecificPeriodicChallenges })]
        private List<string> challengeIDs;

        /// <summary>
        /// The checks run in order and the first match wins; outside Challenge mode nothing
        /// applies. A type that fails its own rule still falls through to the final comparison, so
        /// a challengeID equal to the loaded challengeData.challengeId passes.
        /// SpecificPuzzleChallenge has no check of its own and passes only through that comparison.
        /// </summary>
        public override bool CanCreate()
        {
            if (Gameplay.GameData.loadedData.GetCurrentGameMode() != Gameplay.GameMode.Challenge)
            {
                return false;
            }

            if (mapCounterType == MapCounterType.Any)
            {
                return true;
            }

            if (mapCounterType == MapCounterType.AnyPuzzleChallenge && !Gameplay.GameData.loadedData.IsPeriodicChallenge)
            {
                return true;
            }

            if (mapCounterType == MapCounterType.AnyPeriodicChallenge && Gameplay.GameData.loadedData.IsPeriodicChallenge)
            {
                return true;
            }

            if (mapCounterType == MapCounterType.SpecificPeriodicChallenge && Gameplay.GameData.loadedData.IsPeriodicChallenge
            && challengeID == Gameplay.GameData.loadedData.PeriodicChallenge.ID)
            {
                return true;
            }

            // A null challengeIDs list makes this case fail without throwing.
            if(mapCounterType == MapCounterType.MultipleSpecificPeriodicChallenges && challengeIDs != null && Gameplay.GameData.loadedData.IsPeriodicChallenge
            && challengeIDs.Contains(Gameplay.GameData.loadedData.PeriodicChallenge.ID))
            {
                return true;
            }

            if(challengeID == Gameplay.GameData.loadedData.challengeData.challengeId)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any and AnyPuzzleChallenge return the input list itself, not a copy. Every other type
        /// returns a new list holding only the entries whose challengeId equals challengeID.
        /// Example: three entries with one matching ID give a one-element list. challengeIDs is not
        /// consulted here.
        /// </summary>
        public List<Gameplay.ChallengeEntryData> GetFilteredChallengeDatas(List<Gameplay.ChallengeEntryData> highscores)
        {
            if(mapCounterType == MapCounterType.AnyPuzzleChallenge || mapCounterType == MapCounterType.Any)
            {
                return highscores;
            }

            List<Gameplay.ChallengeEntryData> challengeEntries = new List<Gameplay.ChallengeEntryData>();
            for(int i = 0; i < highscores.Count; i++)
            {
                if(challengeID == highscores[i].challengeId)
                {
                    challengeEntries.Add(highscores[i]);
                }
            }

            return challengeEntries;
        }
    }

    [Serializable]
    public class DeckCounterParameter : CounterParameter
    {
        public enum DeckCounterType
        {
            Normal,
            Special
        }

        /// <summary>
        /// Picks which number a Normal deck counter reports: draws, points, a 1/0 all-placed flag
        /// or a 1/0 unlock flag.
        /// </summary>
        public enum DeckCount
        {
            DrawnDecks,
            Points,
            AllFromDeckPlaced,
            Unlocked
        }

        [SerializeField]
        private DeckCounterType option;

        [ConditionalField("option", false, DeckCounterType.Normal)]
        [SerializeField]
        private DeckType deckType;

        [SerializeField]
        [ConditionalField("option", false, DeckCounterType.Normal)]
        private DeckCount deckCount;

        [SerializeField]
        [ConditionalField("option", false, DeckCounterType.Special)]
        private ExtraCardType extraCardType;

        public DeckCounterType GetOption { get => option; }
        public DeckType GetDeckType { get => deckType; }

        public ExtraCardType GetExtraCardType { get => extraCardType; }

        public bool UseOverallPoints { get => deckCount == DeckCount.Points; }

        public bool UseDrawnDecks { get => deckCount == DeckCount.DrawnDecks; }

        public bool UseAllFromDeckPlaced { get => deckCount == DeckCount.AllFromDeckPlaced; }

        public bool UnlockedDeck { get => deckCount == DeckCount.Unlocked; }

        /// <summary>
        /// Normal counters count by deckCount; Special counters count built extra cards.
        /// </summary>
        public int GetCount()
        {
            if (GetOption == DeckCounterType.Normal)
            {
                return GetNormalCardCount();
            }

            return GetSpecialCardCount();
        }

        /// <summary>
        /// With ExtraCardType.None, the counts of all built extras are summed. Otherwise the count
        /// of the first entry of that type is returned. Example: entries {A:2, B:3} give 5 for None
        /// and 3 for B. A null list, an empty list or no match gives 0.
        /// </summary>
        public int GetSpecialCardCount()
        {
            var gameStats = Gameplay.Game.currentGame.localPlayer.GetGameStats();

            if (gameStats.builtExtras == null || gameStats.builtExtras.Count == 0)
            {
                return 0;
            }

            int count = 0;
            for (int i = 0; i < gameStats.builtExtras.Count; i++)
            {
                if (GetExtraCardType == ExtraCardType.None)
                {
                    count += gameStats.builtExtras[i].count;
                }
                else
                {
                    if(gameStats.builtExtras[i].extraType == GetExtraCardType)
                    {
                        return gameStats.builtExtras[i].count;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Unlocked takes precedence over AllFromDeckPlaced. Points and DrawnDecks both go to
        /// GetDeckPoints.
        /// </summary>
        public int GetNormalCardCount()
        {
            if (UnlockedDeck)
            {
                return HasUnlockedDeck();
            }

            if (UseAllFromDeckPlaced)
            {
                return AllFromDeckPlaced();
            }

            return GetDeckPoints();
        }
        /// <summary>
        /// Returns 1 or 0 so that a yes/no result fits the integer counter.
        /// </summary>
        private int HasUnlockedDeck()
        {
            if (Gameplay.Game.currentGame.localPlayer.GetUnlockedDecks().Contains(deckType))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Counts every pair of a built building with a count above zero and a deck building of the
        /// same type. It returns 1 only when that total equals the deck's building count. Example:
        /// a deck of 3 buildings with only two of them built gives 2, so the result is 0.
        /// </summary>
        private int AllFromDeckPlaced()
        {
            var gameStats = Gameplay.Game.currentGame.localPlayer.GetGameStats();
            int counter = 0;

            var deckToCheck = Configurations._configs.decks.GetDeckByType(GetDeckType);
            for (int i = 0; i < gameStats.builtBuildings.Count; i++)
            {
                for (int j = 0; j < deckToCheck.DeckBuildings.Count; j++)
                {
                    if (gameStats.builtBuildings[i].buildingType == deckToCheck.DeckBuildings[j].buildingType &&
                        gameStats.builtBuildings[i].count > 0)
                    {
                        counter++;
                    }
                }
            }

            if (counter != deckToCheck.DeckBuildings.Count)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Uses the first drawn-deck entry of the configured type. Points returns that entry's
        /// overall points and DrawnDecks its draw count. When no entry of the type exists, the
        /// result is 0.
        /// </summary>
        private int GetDeckPoints()
        {
            var gameStats = Gameplay.Game.currentGame.localPlayer.GetGameStats();
            for (int i = 0; i < gameStats.drawnDecks.Count; i++)
            {
                if (gameStats.drawnDecks[i].deckType == GetDeckType)
                {
                    if (UseOverallPoints)
                    {
                        return gameStats.drawnDecks[i].overallPoints;
                    }

                    if (UseDrawnDecks)
                    {
                        return gameStats.drawnDecks[i].count;
                    }
                }
            }

            return 0;
        }
    }

    [Serializable]
    public class BuildingCounterParameter : CounterParameter
    {
        public enum CountType
        {
            Count,
            OverallPoints,
            HighestPoints
        }

        [SerializeField]
        private Option option;

        /// <summary>
        /// buildingType is shown in the inspector only when option is Option.Specific.
        /// </summary>
        [ConditionalField("option", false, Option.Specific)]
        [SerializeField]
        private BuildingType buildingType;

        [SerializeField]
        private CountType countType;

        public Option GetOption { get => option; }

        public BuildingType GetBuildingType { get => buildingType; }

        /// <summary>
        /// Exactly one of these three flags is true, matching countType.
        /// </summary>
        public bool UseOverallPoints { get => countType == CountType.OverallPoints; }
        public bool UseHighestPoints { get => countType == CountType.HighestPoints; }

        public bool UseCountAsPoints { get => countType == CountType.Count; }
    }
}
