/*
 * A serializable pair of a string id and a GameObject, for lists edited in the Inspector.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.Animations
{
    [System.Serializable]
    public struct VfxObject
    {
        public string id;
        public GameObject gameobject;
    }
} // namespace TerraScape.Animations
