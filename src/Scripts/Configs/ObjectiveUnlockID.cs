using System;

namespace TerraScape.Configs
{
    [Serializable]
    public class ObjectiveUnlockID
    {
        public string ID;
    }
}
