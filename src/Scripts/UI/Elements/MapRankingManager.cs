/*
 * Tracks which map ranking the local player's score has reached and notifies listeners when it
 * changes. Awake registers the static instance and hooks game initialization. OnEnable subscribes
 * to map point changes only when the loaded game mode is listed in activeModes. At initialization
 * in Challenge mode, the challenge rankings become the point thresholds, and the current ranking
 * is computed and broadcast. Each later score change recomputes it, broadcasts on change and
 * records it as the player's highest medal when it beats the stored value.
 */
using System;
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.UI
{
    public class MapRankingManager : MonoBehaviour
    {
        /// <summary>
        /// The lookup scans from the last definition down and takes the first threshold met. It
        /// therefore returns the highest ranking only if definitions are in ascending point order.
        /// </summary>
        private class MapRankingDefinition
        {
            public MapRanking mapRanking;
            public int requiredPoints;
        }

        /// <summary>
        /// The most recent Awake wins. While this is null, the static accessors return None or do
        /// nothing.
        /// </summary>
        private static MapRankingManager instance;

        [SerializeField] private GameMode[] activeModes;

        /// <summary>
        /// Set only by TryEnable when the game mode matches; OnInitialize returns immediately
        /// without it.
        /// </summary>
        private bool isActive;

        private MapRanking currentRanking;
        private MapRankingDefinition[] mapRankingDefinitions;

        public MapRanking CurrentMapRanking => currentRanking;
        private event Action<MapRanking> onRankingChanged;

        private void Awake()
        {
            instance = this;
            // OnEnable runs right after Awake and sets isActive before initialization can call
            // OnInitialize.
            Game.currentGame.onGameInitializationComplete += OnInitialize;
        }

        private void OnInitialize()
        {
            if (!isActive)
                return;

            if(GameData.loadedData.GetCurrentGameMode() == GameMode.Challenge)
            {
                var challengeRankings = GameData.loadedData.challengeData.GetChallengeRankings();
                // Thresholds are copied in the order the challenge data returns them.
                mapRankingDefinitions = new MapRankingDefinition[challengeRankings.Count];
                for (int i = 0; i < challengeRankings.Count; i++)
                {
                    mapRankingDefinitions[i] = new MapRankingDefinition()
                    {
                        mapRanking = challengeRankings[i].mapRanking,
                        requiredPoints = challengeRankings[i].points
                    };
                }
            }

            // The value is broadcast even if it matches the default, so listeners receive an
            // initial ranking.
            currentRanking = GetCurrentMapRankingFromPoints();
            onRankingChanged?.Invoke(currentRanking);
        }

        private void TryEnable()
        {
            for (int i = 0; i < activeModes.Length; i++)
            {
                if (GameData.loadedData.gameMode == activeModes[i])
                {
                    PointsManager.onMapPointsChanged += OnScoreChanged;
                    isActive = true;
                    return;
                }
            }
        }

        private void OnEnable()
        {
            TryEnable();
        }

        private void OnDisable()
        {
            if (isActive)
            {
                PointsManager.onMapPointsChanged -= OnScoreChanged;
                isActive = false;
            }
        }

        private void OnScoreChanged(int score)
        {
            MapRanking newMapRanking = GetCurrentMapRanking_Internal(score);
            // Only a change in ranking fires the event. With thresholds 100, 250 and 500, a score
            // of 300 falls in the 250 band, and rising to 400 stays in that band without an event.
            if(newMapRanking != currentRanking)
            {
                currentRanking = newMapRanking;
                onRankingChanged?.Invoke(currentRanking);
                // This also runs when the ranking drops. TryAddHighestRanking ignores any value
                // not above the stored one, so the record only rises.
                TryAddHighestRanking(currentRanking);
            }
        }

        private MapRanking GetCurrentMapRanking_Internal(int score)
        {
            for (int i = mapRankingDefinitions.Length - 1; i >= 0; i--)
            {
                if (score >= mapRankingDefinitions[i].requiredPoints)
                {
                    return mapRankingDefinitions[i].mapRanking;
                }
            }
            return MapRanking.None;
        }

        public MapRanking GetHighestRanking()
        {
            // The stored medal is an int cast back to the enum, so the comparison below relies on
            // the enum's numeric order.
            return (MapRanking)Game.currentGame.localPlayer.GetGameStats().highestMedalValue;
        }

        public void TryAddHighestRanking(MapRanking mapRanking)
        {
            if (GetHighestRanking() < mapRanking)
            {
                Game.currentGame.localPlayer.AddGameStatsHighestMedal((int)mapRanking);
            }
        }

        #region Static
        /// <summary>
        /// Returns the cached ranking, which changes only through initialization or score events.
        /// </summary>
        public static MapRanking GetCurrentMapRanking()
        {
            if(instance == null)
            {
                return MapRanking.None;
            }

            return instance.currentRanking;
        }

        /// <summary>
        /// Recomputes the ranking from the local player's current points instead of using the
        /// cached value.
        /// </summary>
        public static MapRanking GetCurrentMapRankingFromPoints()
        {
            if (instance == null)
            {
                return MapRanking.None;
            }

            return instance.GetCurrentMapRanking_Internal(Game.currentGame.localPlayer.GetCurrentPoints());
        }

        public static void AddOnRankingReachedListener(Action<MapRanking> listener)
        {
            if (instance == null)
                return;

            instance.onRankingChanged += listener;
        }

        public static void RemoveOnRankingReachedListener(Action<MapRanking> listener)
        {
            if (instance == null)
                return;

            instance.onRankingChanged -= listener;
        }
        #endregion
    }
}
