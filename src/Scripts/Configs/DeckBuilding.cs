using System;

namespace TerraScape.Configs
{
    [Serializable]
    public class DeckBuilding
    {
        public BuildingType buildingType;
        public LegendaryBuildingType legendaryBuildingType;
        public int deckUnlockLevel;
        public int weight = 1;
        public int pickAfterCards;
    }
}
