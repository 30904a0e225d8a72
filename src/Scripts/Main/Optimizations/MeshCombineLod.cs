/*
 * Pairs a MeshFilter with its MeshRenderer so that one combined-mesh level of detail can be shown
 * or hidden by switching only the renderer.
 */
using UnityEngine;

namespace TerraScape.Optimizations
{
    [System.Serializable]
    public class MeshCombineLod
    {
        [SerializeField] private MeshFilter meshFilter;
        [SerializeField] private MeshRenderer meshRenderer;
        public MeshFilter MeshFilter { get => meshFilter; set => meshFilter = value; }
        public MeshRenderer MeshRenderer { get => meshRenderer; set => meshRenderer = value; }
        public MeshCombineLod() { }
        public MeshCombineLod(MeshRenderer meshRenderer, MeshFilter meshFilter)
        {
            this.meshRenderer = meshRenderer;
            this.meshFilter = meshFilter;
        }
        /// <summary>
        /// Needs meshRenderer assigned first; the parameterless constructor leaves it unset until
        /// the serializer or the setter fills it.
        /// </summary>
        public void SetState(bool state)
        {
            meshRenderer.enabled = state;
        }
    }
}
