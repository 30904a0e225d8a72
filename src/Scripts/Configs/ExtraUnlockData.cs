using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct ExtraUnlockData
    {
        public ExtraCardType extraType;
        public bool unlockByKeep;
        public int keepUnlockLevel;
        public int keepLockedAgainLevel;
    }
}
