using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class NoticeColors
    {
        public Color colorGlowBack = Color.white;
        public Color colorGlowInside = Color.white;
        public Color colorInnerRing = Color.white;
        public Color colorOuterRing = Color.white;
        public Color colorSpikes = Color.white;
        public Color colorSpikes2 = Color.white;
        public Color colorVignette = Color.white;
        public Color colorLenseFlareXS = Color.white;
        public Color colorLenseFlareS = Color.white;
        public Color colorLenseFlareM = Color.white;
        public Color colorLenseFlareL = Color.white;
        public Color colorLenseFlareXL = Color.white;
    }
}
