/*
 * Shows in the inspector the names of the two biome base-map textures on this object's
 * MeshRenderer property block, read each time the component is enabled.
 */
using UnityEngine;

namespace TerraScape.Optimizations
{
    public class TextureNameReader : MonoBehaviour
    {
        public string nameAProperty = "_Biome_A_Base_Map";
        public string nameBProperty = "_Biome_B_Base_Map";

        public string nameA;
        public string nameB;

        MaterialPropertyBlock block;

        private void Awake()
        {
            // Awake runs before the first OnEnable, so the block exists when OnEnable fills it.
            block = new MaterialPropertyBlock();
        }

        private void OnEnable()
        {
            var renderer = GetComponent<MeshRenderer>();

            renderer.GetPropertyBlock(block);
            // The null-conditional leaves a name null rather than empty when the block yields no
            // texture for that property.
            nameA = block.GetTexture(nameAProperty)?.name;
            nameB = block.GetTexture(nameBProperty)?.name;
        }
    }
}
