/*
 * Specializes the periodic challenge panel by calling SetState(false) in Awake and leaving
 * initialization to the base class.
 */
using UnityEngine;
using DG.Tweening;
using TerraScape.Objectives;
using TerraScape.UI;

namespace TerraScape.Gameplay
{
    public class PeriodicChallengeNewsPanel : PeriodicChallengePanel
    {
        protected override void Awake()
        {
            // This runs before base.Awake, so the base setup starts with this state already
            // applied.
            SetState(false);

            base.Awake();
        }

        protected override void OnInitializationComplete()
        {
            base.OnInitializationComplete();

        }
    }
}
