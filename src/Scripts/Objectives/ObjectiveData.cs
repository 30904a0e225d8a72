/*
 * Holds the saved snapshot of one objective: its unique ID, event state and progress count. Update
 * overwrites state and progress from a live game event and returns the same instance, so calls can
 * be chained. ToString prints all four values on one line.
 */
using LumenWorks.Framework.IO.Csv;
using MyBox;
using TerraScape.GameEvents;
using UnityEngine;

namespace TerraScape.Objectives
{
    [System.Serializable]
    public class ObjectiveData
    {
        public ObjectiveType ObjectiveType { get; set; }
        public string uniqueID = string.Empty;
        public GameEventState state;
        public int progress;

        public ObjectiveData()
        {
        }

        public ObjectiveData(string uniqueID) => this.uniqueID = uniqueID;
        public ObjectiveData(string uniqueID, GameEventState state)
        {
            this.uniqueID = uniqueID;
            this.state = state;
        }

        public ObjectiveData(string uniqueID, GameEventState state, int progress)
        {
            this.uniqueID = uniqueID;
            this.state = state;
            this.progress = progress;
        }

        public ObjectiveData Update(GameEvent gameEvent)
        {
            this.state = gameEvent.GameEventState;
            // The event must be a BaseObjective, because any other GameEvent makes this cast throw
            // InvalidCastException.
            this.progress = ((BaseObjective)gameEvent).GetProgress;
            return this;
        }

        public override string ToString() => $"Objective: {uniqueID} {ObjectiveType} {state.ToString()} {progress.ToString()}";

    }
}
