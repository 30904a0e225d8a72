using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class NodeData : INodeData
    {
        [SerializeField] protected int id;
        [SerializeField] protected NodeBehaviorType behaviorType;
        [SerializeField] protected Vector3 localPosition;

        public int ID => id;
        public NodeBehaviorType BehaviorType => behaviorType;
        public Vector3 LocalPosition => localPosition;
    }
}
