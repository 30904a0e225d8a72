/*
 * Caches its required Collider in Awake and exposes it and its world bounds; calls made before
 * Awake find no cached collider.
 */
using UnityEngine;

namespace TerraScape.Gameplay
{
    [RequireComponent(typeof(Collider))]
    public class Triggerable : MonoBehaviour
    {
        private Collider collider;

        private void Awake()
        {
            collider = GetComponent<Collider>();
        }

        public Collider GetCollider()
        {
            return collider;
        }

        public Bounds GetBounds()
        {
            return collider.bounds;
        }
    }
}
