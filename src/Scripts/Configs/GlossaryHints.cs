using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    public class GlossaryHints : ScriptableObject
    {
        public List<GlossaryHint> hints = new List<GlossaryHint>();

        public List<GlossaryHint> GetGlossaryHints()
        {
            return hints;
        }

        public GlossaryHint? GetGlossaryHintByTitleLoca(string hintTitleLoca)
        {
            for (int i = 0; i < hints.Count; i++)
            {
                if (hints[i].hintTitleLoca == hintTitleLoca)
                {
                    return hints[i];
                }
            }
            return null;
        }
    }
}
