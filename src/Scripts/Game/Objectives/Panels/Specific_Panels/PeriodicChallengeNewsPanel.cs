using UnityEngine;
using DG.Tweening;
using TerraScape.Objectives;
using TerraScape.UI;
using TerraScape.NetworkingV2;

namespace TerraScape.Gameplay
{
    public class PeriodicChallengeNewsPanel : PeriodicChallengePanel
    {
        protected override void Awake()
        {
            SetState(false);

            base.Awake();
        }

        protected override void OnInitializationComplete()
        {
            base.OnInitializationComplete();

        }
    }
}
