/*
 * Condition that allows its objective to be created only when the serialized challenge map
 * parameter allows creation.
 */
using UnityEngine;
using TerraScape.Map;
namespace TerraScape.Objectives
{
    public class ChallengeMapCondition : ObjectiveCondition, IGroupDescription
    {
        public string GetGroup => "Map/";


        [SerializeField]
        ChallengeMapCounterParameter activeChallenge = new ChallengeMapCounterParameter();

        public override bool CanCreate()
        {
            return activeChallenge.CanCreate();
        }
    }
}
