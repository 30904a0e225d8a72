using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class LocaReplacementTag
    {
        public LocaTagType Type;
        public string ReplacementTag;
        public string LocaID;
        public bool IsDynamic;
        public Color Color = Color.white;
        public List<LocaStyleType> Styles = new List<LocaStyleType>();
    }
}
