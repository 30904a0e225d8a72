/*
 * Ways of combining meshes, ranging from single-material merging to sub-mesh and
 * transform-corrected variants.
 */
namespace TerraScape.Optimizations
{
    public enum CombineMethodType
    {
        FastSingleMaterial,
        SubMeshCombine,
        TransformCorrectionCombine,
        MultiMaterialPropertyCombineExperimental,
    }
} // namespace TerraScape.Optimizations
