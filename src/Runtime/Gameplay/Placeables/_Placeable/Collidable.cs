/*
 * Links a collider-bearing object to its Placeable and raises onDestroy with that Placeable when
 * the component is destroyed.
 */
using UnityEngine;

namespace TerraScape.Gameplay
{
    [RequireComponent(typeof(Collider))]
    [RequireComponent(typeof(Rigidbody))]
    public class Collidable : MonoBehaviour
    {
        [HideInInspector]
        public Placeable placeable;

        public System.Action<Placeable> onDestroy;

        private void OnDestroy()
        {
            onDestroy?.Invoke(placeable);
        }
    }
}
