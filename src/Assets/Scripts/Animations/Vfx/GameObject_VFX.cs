/*
 * A serializable pair of a string id and a VisualEffect that can be edited in the Unity Inspector.
 */
using MyBox;
using UnityEngine;
using UnityEngine.VFX;

namespace TerraScape.Animations
{
    [System.Serializable]
    public struct VfxElement
    {
        public string id;
        public VisualEffect effect;
    }
} // namespace TerraScape.Animations
