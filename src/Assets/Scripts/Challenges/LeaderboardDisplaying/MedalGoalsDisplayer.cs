/*
 * In Challenge mode, creates one medal element per challenge ranking under the medal container.
 * Each gets that ranking's map ranking and points, and then the container is shown.
 */
using System.Collections.Generic;
using UnityEngine;

using TerraScape.Configs;
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.UI;

namespace TerraScape.Objectives
{
    public class MedalGoalsDisplayer : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private GameObject medalContainer;

        [SerializeField]  
        private MedalGoalElement medalPrefab;

        #endregion

        /// <summary>
        /// Each call adds new elements without removing earlier ones. Outside Challenge mode, or
        /// with no game or no challenge data, nothing is created or shown.
        /// </summary>
        public void SetMedals()
        {
            if (GameData.loadedData.gameMode != GameMode.Challenge) return;

            ChallengeData challengeData = GameData.loadedData.challengeData;
            if (Game.currentGame == null || challengeData == null) return;

            List<ChallengeRanking> rankings = challengeData.GetChallengeRankings();
            for (int i = 0; i < rankings.Count; i++)
            {
                // The elements are created in ranking-list order, so display order follows
                // GetChallengeRankings.
                MedalGoalElement newElement = Instantiate<MedalGoalElement>(medalPrefab, medalContainer.transform);
                newElement.Initialize(rankings[i].mapRanking, rankings[i].points);
            }

            SetContainer(true);

        }

        private void SetContainer(bool state)
        {
            // A null container is ignored, and SetActive is only called when the state actually
            // changes.
            if (medalContainer != null && medalContainer.activeSelf != state)
                medalContainer.SetActive(state);
        }



    }
}
