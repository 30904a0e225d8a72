using System;

namespace TerraScape.Configs
{
    [Serializable]
    public struct GlossaryHint
    {
        public string hintTitleLoca;
        public string hintTextLoca;
    }
}
