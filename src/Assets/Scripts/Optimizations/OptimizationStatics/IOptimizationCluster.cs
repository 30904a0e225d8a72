/*
 * A group of mesh combine objects set up with one shared material and an optional LOD count, which
 * can be filled, emptied, optimized and switched between display states. IsFull and the
 * HasSameMaterial overloads, by material or by int hash code, let callers choose a cluster to add
 * to.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Optimizations
{
    public interface IOptimizationCluster
    {
        bool IsEmpty { get; }
        bool IsFull { get; }
        int Count { get; }
        int LodCount { get; }

        void Initialize(string name, Material sharedMaterial, int lodCount = 0);
        void AddMeshCombineObjects(List<MeshCombineObject> meshCombineObjects);
        void RemoveMeshCombineObejcts(List<MeshCombineObject> meshCombineObjects);
        bool HasSameMaterial(Material material);
        bool HasSameMaterial(int hashCode);
        void Optimize();
        void SetDisplayState(GroupDisplayState displayState);
    }
} // namespace TerraScape.Optimizations
