using System;

namespace TerraScape.Configs
{
    [Serializable]
    public class EntityAnimationData
    {
        public NodeBehaviorType BehaviorType;
        public string StateName;
        public string Trigger;
        public float Duration = 1f;
    }
}
