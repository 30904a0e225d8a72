/*
 * Completes when any hint listed by id is completed. That can be a hint GlobalHintManager already
 * records as completed when Initialize runs, or a hint object whose IsCompleted later turns true.
 */
using System.Collections.Generic;
using UnityEngine;

using TerraScape.GameEvents;
using TerraScape.Gameplay;

namespace TerraScape.HintSystem
{
    public class AtleastOneHintCompletedHintCondition : HintCondition
    {
        #region Fields

        [SerializeField]
        private List<string> hintIds; 

        /// <summary>
        /// Filled in Initialize with the hint objects found for ids that were not already
        /// completed.
        /// </summary>
        private List<GameEvent> hints = new(); //runtime generated

        /// <summary>
        /// Once set, ConditionCheck returns true without inspecting any hint.
        /// </summary>
        private bool hintPreviouslyCompleted = false;

        #endregion

        public override void Initialize(GameEvent gameEvent)
        {
            waitCondition = true;

            base.Initialize(gameEvent);

           for (int i = 0; i < hintIds.Count; i++)
           {
               // A single completed id fixes the result as true, so the loop stops here. Hints
               // after it are never collected.
               if(GlobalHintManager.HasHintBeenCompletedById(hintIds[i]))
                {
                    hintPreviouslyCompleted = true;
                    break;
                }


                GameEvent hint = GlobalHintManager.GetHintByID(hintIds[i]);
                // Ids with no matching hint are skipped, so they can never complete the condition.
                if(hint != null)
                {
                    hints.Add(hint);
                }
           }
        }
        public override bool ConditionCheck()
        {
           if(hintPreviouslyCompleted)
            return true;

           for (int i = 0; i < hints.Count; i++)
           {
               if(hints[i].IsCompleted)
                return true;
           }


            return false;
        }

    }
}
