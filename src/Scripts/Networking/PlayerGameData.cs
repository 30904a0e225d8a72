using System;
using System.Collections.Generic;
using TerraScape.Configs;

namespace TerraScape.Networking
{
    public partial class NetworkPlayer
    {
        [Serializable]
        public struct PlayerGameData
        {
            public int playerLevel;
            public int overallHighestPlayerLevel;
            public int keepLevel;
            public int overallHighestKeepLevel;
            public bool choseDeckOrExtraForTurn;
            public List<DeckType> unlockedDecks;
            public List<BuildingStack> currentBuildings;
            public List<CardStack> currentExtras;

            public PlayerGameData(int playerLevel, int overallHighestPlayerLevel, int keepLevel, int overallHighestKeepLevel, bool choseDeckOrExtraForTurn, List<DeckType> unlockedDecks, List<BuildingStack> currentBuildings, List<CardStack> currentExtras)
            {
                this.playerLevel = playerLevel;
                this.overallHighestPlayerLevel = overallHighestPlayerLevel;
                this.keepLevel = keepLevel;
                this.overallHighestKeepLevel = overallHighestKeepLevel;
                this.choseDeckOrExtraForTurn = choseDeckOrExtraForTurn;
                this.unlockedDecks = unlockedDecks != null ? new List<DeckType>(unlockedDecks) : new List<DeckType>();
                this.currentBuildings = currentBuildings != null ? new List<BuildingStack>(currentBuildings) : new List<BuildingStack>();
                this.currentExtras = currentExtras != null ? new List<CardStack>(currentExtras) : new List<CardStack>();
            }

            public PlayerGameData(PlayerGameData playerGameData)
                : this(playerGameData.playerLevel, playerGameData.overallHighestPlayerLevel, playerGameData.keepLevel, playerGameData.overallHighestKeepLevel, playerGameData.choseDeckOrExtraForTurn, playerGameData.unlockedDecks, playerGameData.currentBuildings, playerGameData.currentExtras)
            {
            }
        }
    }
}
