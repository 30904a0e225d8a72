/*
 * Asks for a displayed objective entry and gates creation on a map parameter: the challenge map
 * parameter decides when it is active, otherwise the terra parameter does.
 */
using TerraScape.GameEvents;
using UnityEngine;

namespace TerraScape.Objectives
{
    public class DescriptiveMapGoalObjective : DisplayedObjective, ICanCreateGameEvent
    {
        [SerializeField] ChallengeMapCounterParameter challengeMapParameter;
        [SerializeField] protected TerraCounterParamter terraCounterParamter;

        public override void Initialize()
        {
            // Set ahead of base.Initialize so the flag is already in place while the base
            // initializes.
            CreateDisplayObjective = true;
            base.Initialize();
        }

        public bool CanCreate()
        {
            if (challengeMapParameter.Active)
            {
                return challengeMapParameter.CanCreate();
            }
            return terraCounterParamter.CanCreate();
        }
    }
}
