/*
 * Component that exposes the Animator and Renderer assigned to it in the inspector.
 */
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public class EntityData : MonoBehaviour
    {
        [SerializeField] Animator animator;
        [SerializeField] Renderer meshRenderer;

        public Animator Animator => animator;

        public Renderer MeshRenderer => meshRenderer;
    }
}
