using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct DeckUnlockData
    {
        public DeckType deckType;
        public bool unlockByKeep;
        public int keepUnlockLevel;
        public int keepLockedAgainLevel;
    }
}
