using System;

namespace TerraScape.Configs
{
    [Serializable]
    public class ExtraCardSlot
    {
        public int Amount = 1;
        public string UnlockID;
    }
}
