/*
 * Gates an objective on how many challenge map results in the global highscores reach a ranking.
 * CanCreate passes once that count meets requiredAmount, so an amount of zero or less always
 * passes.
 */
using MyBox;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class CompleteChallengeMapsCondition : ObjectiveCondition, IGroupDescription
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
            return GetChallengeCount() >= requiredAmount;
        }

        private int GetChallengeCount()
        {
            HighscoreData highscores = GameManager.highscores;

            int count = default;
            for (int i = 0; i < highscores.challengeDatas.Count; i++)
            {
                // An entry counts if it is at or above mapRanking, or, when any is on, at Bronze
                // or better. mapRanking is still compared while any hides it in the inspector.
                if (highscores.challengeDatas[i].ranking >= mapRanking || (any && highscores.challengeDatas[i].ranking >= MapRanking.Bronze))
                    count++;
            }

            return count;
        }
    }
}
