/*
 * Groups batches of mesh-combine objects into OptimizationPropertyBlocksCluster instances. Each
 * cluster is keyed by the two biome base-map texture names on the first object's renderer property
 * block, together with its shared material. AddOrCreateCluster tries each existing cluster through
 * IsCluster; if none fits, it builds a new cluster from that renderer's property block, looking up
 * each biome in the biome configuration by texture name. The textureNameA and textureNameB fields
 * carry state between calls: GetTextureNames writes them inside IsCluster, and AddOrCreateCluster
 * reads them afterwards when it creates a cluster. RemoveFromCluster matches on the same names and
 * material but ignores whether a cluster is full.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Optimizations
{
    public class OptimizationPropertyBlockTextureSorter : IOptimizationSorter
    {
        private GameOptimizer gameOptimizer;
        private OptimizationGroupType groupType;
        private CombineMethodType combineMethod;

        private string baseMapAPropertyName = "_Biome_A_Base_Map";
        private string baseMapBPropertyName = "_Biome_B_Base_Map";

        /// <summary>
        /// Results of the last GetTextureNames call. AddOrCreateCluster relies on them still
        /// holding the first object's names when it creates a cluster.
        /// </summary>
        private string textureNameA = string.Empty;
        private string textureNameB = string.Empty;

        private string name = string.Empty;

        public OptimizationPropertyBlockTextureSorter(GameOptimizer gameOptimizer, OptimizationGroupType optimizationGroupType, CombineMethodType combineMethod, string name)
        {
            this.gameOptimizer = gameOptimizer;
            this.combineMethod = combineMethod;
            groupType = optimizationGroupType;
            this.name = name;
        }

        /// <summary>
        /// Returns false only when both names are empty, so a block carrying just one of the two
        /// textures still counts. The out values are assigned even when it returns false.
        /// </summary>
        protected bool GetTextureNames(Renderer renderer, out string nameA, out string nameB)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(block);

            // A missing texture becomes an empty string rather than null, and that empty string is
            // what the check below and later name comparisons see.
            nameA = block.GetTexture(baseMapAPropertyName) != null ? block.GetTexture(baseMapAPropertyName).name : string.Empty;
            nameB = block.GetTexture(baseMapBPropertyName) != null ? block.GetTexture(baseMapBPropertyName).name : string.Empty;

            if (string.IsNullOrEmpty(nameA) && string.IsNullOrEmpty(nameB)) return false; else return true;
        }

        /// <summary>
        /// Scans every configured biome, comparing base-map texture names, and returns the first
        /// match. An unknown or empty name yields a newly constructed HexCellBiome.
        /// </summary>
        protected HexCellBiome GetBiome(string baseMapName)
        {
            var configs = Configurations._configs.mapBiomes.GetAllBiomes();

            for (int i = 0; i < configs.Count; i++)
            {
                if (configs[i].BiomeTextures.baseMap.name == baseMapName)
                {
                    return configs[i].BiomeType;
                }
            }

            return new HexCellBiome();
        }

        public IOptimizationCluster CreateCluster(string biomeBaseMapNameA, string biomeBaseMapNameB, MaterialPropertyBlock materialPropertyBlock)
        {
            var cluster = new OptimizationPropertyBlocksCluster(gameOptimizer, groupType, combineMethod, gameOptimizer.Parent);
            cluster.SetValues(GetBiome(biomeBaseMapNameA), GetBiome(biomeBaseMapNameB), biomeBaseMapNameA, biomeBaseMapNameB, materialPropertyBlock);

            return cluster;
        }

        public bool IsCluster(IOptimizationCluster cluster, MeshCombineObject meshCombineObject)
        {
            // Runs first, so the name fields hold this object's textures even when the method
            // returns false. Objects whose block has neither texture never match a cluster here.
            if (!GetTextureNames(meshCombineObject.MeshRenderer, out textureNameA, out textureNameB)) return false;

            // Expects every cluster in the list to be an OptimizationPropertyBlocksCluster,
            // because the result of the cast is used without a check.
            var propertyBlockCluster = cluster as OptimizationPropertyBlocksCluster;

            if (!propertyBlockCluster.IsFull && propertyBlockCluster.HasTexturesByName(textureNameA, textureNameB) && propertyBlockCluster.HasSameMaterial(meshCombineObject.GetSharedMaterialHashCode))
                return true;

            return false;
        }

        public IOptimizationCluster AddOrCreateCluster(ref System.Collections.Generic.List<IOptimizationCluster> clusters, BatchEntityHelper batchEntityHelper)
        {
            var firstMeshCombineObjects = batchEntityHelper.MeshCombineObjects[0];

            for (int i = 0; i < clusters.Count; i++)
            {
                if (IsCluster(clusters[i], firstMeshCombineObjects))
                {
                    clusters[i].AddMeshCombineObjects(batchEntityHelper.MeshCombineObjects);

                    return clusters[i];
                }
            }

            var firstMeshRenderer = firstMeshCombineObjects.MeshRenderer;

            // When the list is empty the loop above never called IsCluster, so the name fields
            // could still hold another batch's values. Reading them here makes the new cluster's
            // key match its first object.
            if (clusters.Count == 0)
            {
                GetTextureNames(firstMeshRenderer, out textureNameA, out textureNameB);
            }

            // A fresh block filled from the first renderer is handed to the new cluster along with
            // the names.
            MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
            firstMeshRenderer.GetPropertyBlock(materialPropertyBlock);

            var newCluster = CreateCluster(textureNameA, textureNameB, materialPropertyBlock);
            newCluster.Initialize(name + " Cluster #" + (newCluster.Count + 1).ToString(), firstMeshRenderer.sharedMaterial, 0);
            newCluster.AddMeshCombineObjects(batchEntityHelper.MeshCombineObjects);
            clusters.Add(newCluster);

            return newCluster;
        }

        public void RemoveFromCluster(ref System.Collections.Generic.List<IOptimizationCluster> clusters, BatchEntityHelper batchEntityHelper)
        {
            var firstMeshCombineObjects = batchEntityHelper.MeshCombineObjects[0];
            // A batch whose first object has neither texture is left in place.
            if (!GetTextureNames(firstMeshCombineObjects.MeshRenderer, out textureNameA, out textureNameB)) return;

            // There is no break, so the batch is removed from every cluster whose names and
            // material match, whether full or not.
            for (int i = 0; i < clusters.Count; i++)
            {
                var propertyBlockCluster = clusters[i] as OptimizationPropertyBlocksCluster;
                if (propertyBlockCluster.HasTexturesByName(textureNameA, textureNameB) && propertyBlockCluster.HasSameMaterial(firstMeshCombineObjects.GetSharedMaterialHashCode))
                {
                    clusters[i].RemoveMeshCombineObejcts(batchEntityHelper.MeshCombineObjects);
                }
            }
        }
    }
}
