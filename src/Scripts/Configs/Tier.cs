using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class Tier
    {
        public TierType TierType;
        public string TierLoca;
        public int Reward;
        public Sprite Icon;
        public Sprite IconSmall;
        public Sprite BackgroundIcon;
        public Color BackgroundColor = Color.white;
        public Color ProgressBarColor1 = Color.white;
        public Color ProgressBarColor2 = Color.white;
        public NoticeColors NoticeColors = new NoticeColors();
    }
}
