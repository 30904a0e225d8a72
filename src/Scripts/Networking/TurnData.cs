using System;

namespace TerraScape.Networking
{
    public partial class NetworkPlayer
    {
        [Serializable]
        public struct TurnData
        {
            public bool hasTurn;
            public int turn;
            public int overallTurn;
            public int lastOverallTurn;
            public bool isLastTurn;
            public bool checkGameOverStateAtStart;

            public TurnData(bool hasTurn, int turn, int overallTurn, int lastOverallTurn, bool isLastTurn, bool checkGameOverStateAtStart)
            {
                this.hasTurn = hasTurn;
                this.turn = turn;
                this.overallTurn = overallTurn;
                this.lastOverallTurn = lastOverallTurn;
                this.isLastTurn = isLastTurn;
                this.checkGameOverStateAtStart = checkGameOverStateAtStart;
            }

            public TurnData(TurnData turnData)
            {
                this.hasTurn = turnData.hasTurn;
                this.turn = turnData.turn;
                this.overallTurn = turnData.overallTurn;
                this.lastOverallTurn = turnData.lastOverallTurn;
                this.isLastTurn = turnData.isLastTurn;
                this.checkGameOverStateAtStart = turnData.checkGameOverStateAtStart;
            }
        }
    }
}
