/*
 * Lets the hint be created whenever a game exists. It completes once the hex grid exists and has
 * finished creating the map.
 */
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.Objectives;

namespace TerraScape.HintSystem
{
    public class AnyGameModeStartHintCondition : HintCondition, ICanCreateGameEvent
    {
        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;
            base.Initialize(gameEvent);
            
            // If base.Initialize left waitCondition false, OnTrigger fires at once instead of
            // waiting for ConditionCheck.
            if(!waitCondition)
                OnTrigger();
        }
        public override bool ConditionCheck()
        {
            if (Game.currentGame.hexGrid != null && 
                Game.currentGame.hexGrid.mapCreationCompleted && 
                CanComplete() )
            {
                return true;
            }

            return false;
        }

       public bool CanCreate()
       {
           if(Game.currentGame == null)
                return false;

           return true;
       }
    }
}
