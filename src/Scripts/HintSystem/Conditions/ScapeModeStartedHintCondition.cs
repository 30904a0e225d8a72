/*
 * Polls every tick until the hex grid exists and reports map creation completed, then fires once
 * CanComplete allows it. As an ICanCreateGameEvent it also stops its hint from being created
 * unless a game exists and the loaded game mode is Free, because Hint.CanCreateEvent asks every
 * such component on the object.
 */
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public class ScapeModeActiveHintCondition : HintCondition, ICanCreateGameEvent
    {

        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            base.Initialize(gameEvent);

            if (Game.currentGame == null)
            {
                return;
            }

            if (!waitCondition)
            {
                OnTrigger();
            }
        }

        public override bool ConditionCheck()
        {
            if (Game.currentGame.hexGrid != null && Game.currentGame.hexGrid.mapCreationCompleted && CanComplete())
            {
                return true;
            }

            return false;
        }

        public bool CanCreate()
        {
            // Consulted on the prefab before instantiation, so it decides whether the hint exists
            // at all, not when it fires.
            if (!Game.currentGame || GameData.loadedData.GetCurrentGameMode() != GameMode.Free)
            {
                return false;
            }

            return true;
        }
    }
}
