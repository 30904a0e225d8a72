/*
 * A mesh-combine cluster that applies a MaterialPropertyBlock to its combined renderer, and is
 * keyed by a biome pair, texture names and alpha values. An owning group creates it and fills its
 * identity through SetValues. Initialize must be called before Optimize or StartReOptimization has
 * any effect. The match helpers let the owner find an existing cluster for a given biome pair,
 * texture-and-alpha combination or shared material, and IsFull caps membership at maxElements.
 */
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;
namespace TerraScape.Optimizations
{
    [System.Serializable]
    public class OptimizedPropertyBlockCluster : OptimizedMeshCombineCluster
    {
        protected HexCellBiome biomeA;
        protected HexCellBiome biomeB;

        protected string baseMap_A = string.Empty;
        protected string baseMap_B = string.Empty;

        protected float alpha_A = 1;
        protected float alpha_B = 1;

        protected MaterialPropertyBlock materialPropertyBlock;
        protected Material material;

        /// <summary>
        /// The default cap is 50, and the four-argument constructor can override it. With 50,
        /// IsFull becomes true as soon as the 50th mesh object is added.
        /// </summary>
        protected int maxElements = 50;

        protected bool initialized = false;
        public bool IsFull => meshCombineObjects.Count >= maxElements;
        public OptimizedPropertyBlockCluster() { }
        public OptimizedPropertyBlockCluster(GameOptimizer gameOptimizer, GameObject rootObject, OptimizationGroupType optimizationGroupType)
        {
            this.OptimizationGroupType = optimizationGroupType;
            this.gameOptimizer = gameOptimizer;
            this.rootObject = rootObject;
        }
        public OptimizedPropertyBlockCluster(GameOptimizer gameOptimizer, GameObject rootObject, OptimizationGroupType optimizationGroupType, int maxElements)
        {
            this.maxElements = maxElements;
            this.OptimizationGroupType = optimizationGroupType;
            this.gameOptimizer = gameOptimizer;
            this.rootObject = rootObject;
        }
        /// <summary>
        /// Stores references to the property block and the material rather than copies; name is the
        /// inherited cluster name.
        /// </summary>
        public void SetValues(HexCellBiome biomeA, HexCellBiome biomeB, string baseMap_A, string baseMap_B, float alpha_A, float alpha_B, MaterialPropertyBlock materialPropertyBlock, Material sharedMaterial, string name)
        {
            this.biomeA = biomeA;
            this.biomeB = biomeB;
            this.baseMap_A = baseMap_A;
            this.baseMap_B = baseMap_B;
            this.alpha_A = alpha_A;
            this.alpha_B = alpha_B;
            this.materialPropertyBlock = materialPropertyBlock;
            this.material = sharedMaterial;
            this.name = name;
        }
        public void Initialize()
        {
            initialized = true;
        }
        public bool HasTexturesByType(HexCellBiome biomeA, HexCellBiome biomeB)
        {
            if (this.biomeA == biomeA && this.biomeB == biomeB)
                return true;
            return false;
        }
        /// <summary>
        /// Alphas are compared with exact float equality, so 0.5 and 0.50001 do not match; values
        /// need to come from the same source to line up.
        /// </summary>
        public bool HasTexturesByNameAndAlpha(string nameA, string nameB, float alphaA, float alphaB)
        {
            if (baseMap_A == nameA && baseMap_B == nameB && alpha_A == alphaA && alpha_B == alphaB)
                return true;
            return false;
        }
        /// <summary>
        /// Looks up the biome configuration on every call, so biomeA needs an entry in mapBiomes
        /// that has a baseMap texture.
        /// </summary>
        public string BiomeTextureName_A()
        {
            return Configurations._configs.mapBiomes.GetBiomeByType(biomeA).BiomeShaderInfos.baseMap.name;
        }
        public string BiomeTextureName_B()
        {
            return Configurations._configs.mapBiomes.GetBiomeByType(biomeB).BiomeShaderInfos.baseMap.name;
        }
        public float BiomeAlpha_A()
        {
            return Configurations._configs.mapBiomes.GetBiomeByType(biomeA).BiomeShaderInfos.vertextColorAlpha;
        }
        public float BiomeAlpha_B()
        {
            return Configurations._configs.mapBiomes.GetBiomeByType(biomeB).BiomeShaderInfos.vertextColorAlpha;
        }
        /// <summary>
        /// SetValues must have set material first; Equals on a Unity Object compares the object
        /// instances.
        /// </summary>
        public bool HasSameMaterial(Material sharedMaterial)
        {
            return material.Equals(sharedMaterial);
        }
        public override void Optimize()
        {
            // Does nothing for an empty cluster or one that has not been initialized, so calling
            // Optimize before Initialize has no effect.
            if (IsEmpty || !initialized)
                return;

            base.Optimize();

            // After the base step, the stored property block is pushed to the cluster's renderer;
            // this is skipped if either the cluster or its renderer is null.
            if (cluster != null && cluster.MeshRenderer != null)
            {
                cluster.MeshRenderer.SetPropertyBlock(materialPropertyBlock);
            }
        }
        /// <summary>
        /// Ignored until Initialize has been called.
        /// </summary>
        public override void StartReOptimization(HexCell hexCell)
        {
            if(initialized)
            base.StartReOptimization(hexCell);
        }
    }
}
