using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public struct LandscapeConfigurations
    {
        public LandscapeType landscapeType;
        public AnimationCurve curve;
    }
}
