using System;
using System.Collections.Generic;

namespace TerraScape.Configs
{
    [Serializable]
    public class LocaReplacementTags
    {
        public List<LocaReplacementTag> replacementTags = new List<LocaReplacementTag>();

        public LocaReplacementTag GetLocaReplacementTagByType(LocaTagType type)
        {
            return replacementTags.Find(x => x.Type == type);
        }

        public List<LocaReplacementTag> GetAllReplacementTags()
        {
            return replacementTags;
        }
    }
}
