/*
 * Fires its own hint when another hint, named by hintID, completes. If that hint exists, it
 * listens for its completion. If the hint was never created but saved hint data records it, this
 * fires once its own event finishes initializing. An optional constraint suppresses firing once
 * the local player owns any built building.
 */
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.HintSystem
{
    public class SpecificHintCompletedHintCondition : HintCondition
    {
        [SerializeField] private string hintID = string.Empty;
        [Header("Additional constraints")]
        [SerializeField, FormerlySerializedAs("onlyBeforeKeepWasBuilt")] private bool onlyBeforeFirstBuiltBuilding;

        private GameEvent hint;

        public override void Initialize(GameEvent gameEvent)
        {
            // Called with waitCondition left false, so no polling is registered; firing is purely
            // event driven.
            base.Initialize(gameEvent);

            // Null when that hint was not created, which the manager skips for hints whose
            // completion is already recorded.
            hint = GlobalHintManager.GetHintByID(hintID);

            if (hint != null)
            {
                hint.onComplete += OnComplete;
            }
            else if (GlobalHintManager.HasHintBeenCompletedById(hintID))
            {
                this.gameEvent.onInitializationComplete += Trigger;
            }
        }

        private void OnComplete()
        {
            if (hint != null && CanComplete())
            {
                // Unsubscribes only when CanComplete passes; Trigger still runs either way.
                hint.onComplete -= OnComplete;
            }

            Trigger();
        }

        private void Trigger()
        {
            if (onlyBeforeFirstBuiltBuilding)
            {
                // Example: with the flag on and one built building, the count is 1, so OnTrigger
                // is skipped and the condition stays untriggered.
                if (Game.currentGame.localPlayer.GetOwnBuiltBuildings().Count == 0)
                {
                    OnTrigger();
                }
            }
            else
            {
                OnTrigger();
            }
        }
    }
}
