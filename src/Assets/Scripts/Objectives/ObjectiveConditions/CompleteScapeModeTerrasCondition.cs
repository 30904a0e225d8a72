/*
 * Gates an objective on how many Scape Mode entries in the global highscores reach a ranking.
 * CanCreate passes once that count meets requiredAmount, so an amount of zero or less always
 * passes.
 */
using MyBox;
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class CompleteScapeModeTerrasCondition : ObjectiveCondition, IGroupDescription
    {
        [SerializeField]
        private int requiredAmount = 1;
        [SerializeField]
        private bool any;
        [SerializeField, ConditionalField(nameof(any), true)]
        private MapRanking mapRanking;

        public string GetGroup => "Dependency/";

        public override bool CanCreate()
        {
            return GetTerraCount() >= requiredAmount;
        }

        private int GetTerraCount()
        {
            HighscoreData highscores = GameManager.highscores;

            int count = default;
            for (int i = 0; i < highscores.highscoreDatas.Count; i++)
            {
                // An entry counts if it is at or above mapRanking, or, when any is on, at Bronze
                // or better. mapRanking is still compared even while any is on.
                if (highscores.highscoreDatas[i].ranking >= mapRanking || (any && highscores.highscoreDatas[i].ranking >= MapRanking.Bronze))
                    count++;
            }

            return count;
        }
    }
}
