/*
 * Same completion rule as the game-start hint: the hex grid exists and has finished creating the
 * map. Creation is limited to a current game whose mode is Challenge.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.Objectives;

namespace TerraScape.HintSystem
{
    public class ChallengeModeActiveHintCondition : HintCondition, ICanCreateGameEvent
    {
        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            base.Initialize(gameEvent);

            // If base.Initialize left waitCondition false, OnTrigger fires right away.
            if(!waitCondition)
                OnTrigger();
        }
        public override bool ConditionCheck()
        {
            if(Game.currentGame.hexGrid != null && 
                Game.currentGame.hexGrid.mapCreationCompleted && 
                CanComplete() )
            {
                return true;
            }
            return false;
        }

        public bool CanCreate()
        {
            if(Game.currentGame == null || GameData.loadedData.GetCurrentGameMode() != GameMode.Challenge)
                return false;

            return true;
        }
    }
}
