/*
 * Serializable inspector settings for one optimization group, which build the runtime group for
 * their type. Props produce a per-cell group; Transitions and BorderCliff produce a chunk-based
 * group that uses chunkSize; any other type returns null. The built group is kept so OnValidate
 * can push the debug display state to it.
 */
using MyBox;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Optimizations
{
    [System.Serializable]
    public class OptimizationGroupData
    {
        [SerializeField] bool isActive;
        public bool IsActive { get { return isActive; } }
        public CombineMethodType CombineMethod { get { return combineMethod; } }

        [SerializeField] [HideInInspector] string name = string.Empty;
        [SerializeField] OptimizationGroupType groupType;
        [SerializeField] CombineMethodType combineMethod;

        /// <summary>
        /// Shown in the inspector only for Transitions and BorderCliff, the two types whose groups
        /// read it as the count of grid chunks combined together.
        /// </summary>
        [SerializeField] [ConditionalField(nameof(groupType), false, OptimizationGroupType.Transitions, OptimizationGroupType.BorderCliff)] int chunkSize = 1;

        [SerializeField] GroupDisplayState debugDisplayState;

        IOptimizationGroup optimizationGroup;

        public IOptimizationGroup CreateOptimizationGroup(GameOptimizer gameOptimizer, HexGrid hexGrid)
        {

            switch (groupType)
            {
                case OptimizationGroupType.Props:
                    optimizationGroup = new OptimizationGroupHexCell(gameOptimizer, hexGrid, combineMethod, groupType);
                    optimizationGroup.IsActive = isActive;
                    return optimizationGroup;


                case OptimizationGroupType.Transitions:
                case OptimizationGroupType.BorderCliff:
                    optimizationGroup = new OptimizationGroupChunks(gameOptimizer, hexGrid, combineMethod, groupType, chunkSize);
                    optimizationGroup.IsActive = isActive;
                    return optimizationGroup;

                default:
                    return null;
            }
        }

        public void OnValidate()
        {
            // Rebuilds the hidden label from the group type and the active flag.
            name = $"{groupType.ToString()} Active:{IsActive}";

            // Off means no debug override; any other value is forwarded to the group stored by
            // CreateOptimizationGroup.
            if (debugDisplayState != GroupDisplayState.Off)
            {
                optimizationGroup.SetDisplayState(debugDisplayState);
            }
        }
    }
}
