/*
 * Sorts renderers into clusters keyed by the two base-map texture names and two alpha values read
 * from each renderer's material property block, plus its shared material. A batch entity's mesh
 * objects go into the first matching cluster that is not full, or into a new cluster built with
 * this group's combine method, cap and static flag. InitializeAndOptimizeCluster initializes every
 * existing cluster, optionally optimizes them, and sets IsInitialized. Clusters created after that
 * point are initialized as soon as they are made. Static groups also hand nested mesh objects from
 * a NestedBatchingEntityHelper to the same cluster.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Optimizations
{
    public class OptimizationGroupPropertyBlocks : OptimizationGroup
    {
        /// <summary>
        /// Capacity given to each new cluster; GetCluster passes over any cluster reporting IsFull,
        /// so one texture/alpha key can end up spread over several clusters.
        /// </summary>
        [SerializeField] private int maxAmountPerCluster = 50;

        /// <summary>
        /// Shader property names looked up in each renderer's property block; the texture names and
        /// floats stored under them form the cluster key.
        /// </summary>
        string baseMapAPropertyName = "_Biome_A_Base_Map";
        string baseMapBPropertyName = "_Biome_B_Base_Map";
        string alphaAPropertyName = "_Biome_A_Alpha";
        string alphaBPropertyName = "_Biome_B_Alpha";

        /// <summary>
        /// Copied onto every cluster this group creates, together with the cluster parent chosen by
        /// parentClusters.
        /// </summary>
        [SerializeField] CombineMethodType combineMethod;
        [SerializeField] private bool parentClusters = false;

        /// <summary>
        /// Reads the renderer's current block into a fresh MaterialPropertyBlock. Returns false
        /// only when both texture names are null or empty, so a renderer with just texture A or
        /// just texture B still gets clustered.
        /// </summary>
        protected bool GetTextureNamesAndAlphas(Renderer renderer, out string nameA, out string nameB, out float alphaA, out float alphaB)
        {
            MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(materialPropertyBlock);
            nameA = materialPropertyBlock.GetTexture(baseMapAPropertyName)?.name;
            nameB = materialPropertyBlock.GetTexture(baseMapBPropertyName)?.name;
            alphaA = materialPropertyBlock.GetFloat(alphaAPropertyName);
            alphaB = materialPropertyBlock.GetFloat(alphaBPropertyName);
            if (string.IsNullOrEmpty(nameA) && string.IsNullOrEmpty(nameB))
                return false;
            return true;
        }
        /// <summary>
        /// Linear scan in list order; the first cluster that matches the key, still has room and
        /// shares the material wins, and null tells the caller to create one.
        /// </summary>
        protected OptimizedPropertyBlockCluster GetCluster(string nameA, string nameB, float alphaA, float alphaB, Material sharedMaterial)
        {
            for (int i = 0; i < optimizedObjects.Count; i++)
            {
                var clusterEntity = ((OptimizedPropertyBlockCluster)optimizedObjects[i]);
                if (clusterEntity.HasTexturesByNameAndAlpha(nameA, nameB, alphaA, alphaB) && !clusterEntity.IsFull && clusterEntity.HasSameMaterial(sharedMaterial))
                {
                    return clusterEntity;
                }
            }
            return null;
        }
        /// <summary>
        /// Maps a texture name and alpha back to a biome type. The alpha must equal the biome's
        /// transition alpha exactly, the first match in list order wins, and None is returned when
        /// nothing matches.
        /// </summary>
        protected HexCellBiome GetBiome(string baseMapName, float alpha)
        {
            List<MapBiome> allBiomes = Configurations._configs.mapBiomes.GetAllBiomes();
            for (int i = 0; i < allBiomes.Count; i++)
            {
                if (allBiomes[i].BiomeShaderInfos.baseMap.name == baseMapName && allBiomes[i].BiomeShaderInfos.transitionAlpha == alpha)
                    return allBiomes[i].BiomeType;
            }
            return HexCellBiome.None;
        }
        /// <summary>
        /// The display name combines the group type with the group's object count at call time. The
        /// new cluster is not yet in optimizedObjects at that moment.
        /// </summary>
        protected OptimizedPropertyBlockCluster CreateCluster(string biomeBaseMapNameA, string biomeBaseMapNameB, float alphaA, float alphaB, MaterialPropertyBlock materialPropertyBlock, Material sharedMaterial)
        {
            // Root object is null, so this cluster never reads a HexCell and is filled only
            // through the Add methods.
            OptimizedPropertyBlockCluster cluster = new OptimizedPropertyBlockCluster(
                gameOptimizer, null,
                this.optimizationGroupType, maxAmountPerCluster)
            {
                CombineMethod = this.combineMethod,
                ClusterParent = parentClusters ? gameOptimizer.transform : null
            };

            cluster.SetValues(GetBiome(biomeBaseMapNameA, alphaA), GetBiome(biomeBaseMapNameB, alphaB),
                                biomeBaseMapNameA, biomeBaseMapNameB, alphaA, alphaB, materialPropertyBlock,
                                sharedMaterial, GetOptimizationGroupType.ToString() + " Cluster #" + GetOptimizedObjectsCount.ToString());
            return cluster;
        }
        public override void Optimize()
        {
            for (int i = 0; i < optimizedObjects.Count; i++)
            {
                optimizedObjects[i].Optimize();
            }
        }
        /// <summary>
        /// Queues a batched re-optimization for each cluster, with no hex cell passed.
        /// </summary>
        public void StartBatchOptimizationAll()
        {
            for (int i = 0; i < optimizedObjects.Count; i++)
            {
                ((OptimizedMeshCombineCluster)optimizedObjects[i]).StartReOptimization(null);
            }
        }
        /// <summary>
        /// Sets IsInitialized last. From then on, TryGetOrCreateCluster initializes new clusters
        /// itself.
        /// </summary>
        protected void InitializeAndOptimizeCluster()
        {
            optimizedObjects.ForEach(delegate (OptimizedObjectCluster x) { ((OptimizedPropertyBlockCluster)x).Initialize(); });
            if (optimizeOnStart)
                Optimize();
            IsInitialized = true;
        }
        /// <summary>
        /// Only the first mesh object's renderer decides the key and material, and the entity's
        /// whole list goes into that one cluster. If that renderer has neither base map, null is
        /// returned and nothing is added.
        /// </summary>
        public OptimizedPropertyBlockCluster AddMeshCombineObjectsToCluster(BatchEntityHelper batchEntityHelper)
        {
            MeshCombineObject combineObject = batchEntityHelper.MeshCombineObjects[0];
            if (!GetTextureNamesAndAlphas(combineObject.MeshRenderer, out string nameA, out string nameB, out float alphaA, out float alphaB))
                return null;

            OptimizedPropertyBlockCluster cluster = TryGetOrCreateCluster(combineObject, nameA, nameB, alphaA, alphaB);

            AddMeshCombineObjectsToCluster(cluster, batchEntityHelper);
            TryAddNestedObjectsToCluster(cluster, batchEntityHelper);

            return cluster;
        }
        private OptimizedPropertyBlockCluster TryGetOrCreateCluster(MeshCombineObject meshCombineObject, string nameA, string nameB, float alphaA, float alphaB)
        {
            OptimizedPropertyBlockCluster cluster = GetCluster(nameA, nameB, alphaA, alphaB, meshCombineObject.MeshRenderer.sharedMaterial);
            
            if (cluster == null)
            {
                // The new cluster keeps a copy of this renderer's property block along with its
                // material.
                MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
                meshCombineObject.MeshRenderer.GetPropertyBlock(materialPropertyBlock);
                cluster = CreateCluster(nameA, nameB, alphaA, alphaB, materialPropertyBlock, meshCombineObject.MeshRenderer.sharedMaterial);
                // Clusters inherit the group's static flag, which decides whether nested objects
                // are collected and combined.
                cluster.IsStatic = isStatic;
                if (IsInitialized)
                {
                    cluster.Initialize();
                }
                optimizedObjects.Add(cluster);
            }
            return cluster;
        }
        private void AddMeshCombineObjectsToCluster(OptimizedPropertyBlockCluster cluster,BatchEntityHelper batchEntityHelper)
        {
            cluster.AddMeshCombineObjectRange(batchEntityHelper.MeshCombineObjects);
        }
        /// <summary>
        /// Nested objects are gathered only for static groups. This matches the cluster side, which
        /// combines nested objects only when IsStatic.
        /// </summary>
        private void TryAddNestedObjectsToCluster(OptimizedPropertyBlockCluster cluster, BatchEntityHelper batchEntityHelper)
        {
            if (isStatic)
            {
                NestedBatchingEntityHelper nestedEntityHelper = batchEntityHelper.GetComponent<NestedBatchingEntityHelper>();
                if (nestedEntityHelper != null)
                {
                    cluster.AddNestedMeshCombineObjects(nestedEntityHelper.GetMeshCombineObjects);
                }
            }
        }
    }
}
