/*
 * An object that combines a list of MeshCombineObject instances into one combined object, switches
 * the display between the originals and the optimized result, and can revert. BatchOptimize
 * reports the resulting object through its onComplete callback, and IsBatching, IsOptimized and
 * CombinedCreationState expose the progress flags.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Rendering;

namespace TerraScape.Optimizations
{
    public interface IOptimizationCombiner
    {
        bool IsBatching { get; set; }
        bool IsOptimized { get; set; }
        bool CombinedCreationState { get; set; }

        MeshCombineObject CombinedObject { get; }

        /// <summary>
        /// The list is passed by ref, so an implementation may replace the caller's list instance,
        /// not only its contents.
        /// </summary>
        void BatchOptimize(
            ref List<MeshCombineObject> combineObjects,
            System.Action<MeshCombineObject> onComplete
        );

        void Show(ref List<MeshCombineObject> meshCombineObjects, bool show);
        void ShowOptimized(ref List<MeshCombineObject> meshCombineObjects, bool showOptimized);
        void Revert(ref List<MeshCombineObject> meshCombineObjects);
    }
} // namespace TerraScape.Optimizations
