/*
 * A MonoBehaviour that holds an inspector-assigned list of MeshCombineObject entries and exposes
 * that same list, not a copy, through a read-only property.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Optimizations
{
    [System.Obsolete("Is not used by v2")]
    public class NestedBatchingEntityHelper : MonoBehaviour
    {
        [SerializeField] private List<MeshCombineObject> meshCombineObjects;

        public List<MeshCombineObject> GetMeshCombineObjects => meshCombineObjects;
    }
}
