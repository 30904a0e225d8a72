/*
 * Polls every tick and fires once CanComplete allows it and the game's building-preview flag
 * equals previewModeActive.
 */
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public class PreviewModeActiveHintCondition : HintCondition
    {
        [SerializeField] private bool previewModeActive = true;

        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;

            base.Initialize(gameEvent);
        }

        public override bool ConditionCheck()
        {
            // Setting previewModeActive to false makes this wait for the preview to be absent
            // instead.
            if (Game.currentGame.HasBuildingPreview == previewModeActive && CanComplete())
            {
                return true;
            }

            return false;
        }
    }
}
