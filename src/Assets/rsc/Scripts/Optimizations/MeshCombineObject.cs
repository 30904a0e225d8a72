/*
 * Serializable record tying a game object to its renderer, filter and optional LODGroup with
 * per-level MeshCombineLod entries. SetRenderState toggles visibility. For LOD objects it enables
 * or disables the LODGroup and every level; otherwise it switches the single renderer.
 * SetMeshCombineLods adopts level 0's renderer and filter as the object's own, stores the array
 * and rebuilds the group's thresholds through UpdateLods, so lodGroup must be assigned first.
 */
using UnityEngine;

namespace TerraScape.Optimizations
{
    [System.Serializable]
    public class MeshCombineObject
    {
        [Header("Base Data")]
        [SerializeField] GameObject rootObject = null;
        [SerializeField] GameObject gameObject = null;
        [SerializeField] MeshFilter meshFilter = null;
        [SerializeField] MeshRenderer meshRenderer = null;

        [Header("Lods")]
        [SerializeField] LODGroup lodGroup = null;
        [SerializeField] bool isLod = false;
        [SerializeField] MeshCombineLod[] meshCombineLods = null;

        /// <summary>
        /// For LOD objects, this reads level 0's renderer once SetMeshCombineLods has run.
        /// </summary>
        public bool IsActive => meshRenderer.enabled;

        #region Properties API
        public GameObject RootObject { get => rootObject; set => rootObject = value; }
        public GameObject GameObject { get => gameObject; set => gameObject = value; }
        public MeshFilter MeshFilter { get => meshFilter; set => meshFilter = value; }
        public MeshRenderer MeshRenderer { get => meshRenderer; set => meshRenderer = value; }
        public LODGroup LODGroup { get => lodGroup; set => lodGroup = value; }
        public bool IsLod { get => isLod; set => isLod = value; }
        /// <summary>
        /// Reports 0 for non-LOD objects even if the array is filled.
        /// </summary>
        public int LodCount => isLod ? meshCombineLods.Length : 0;
        public MeshCombineLod[] MeshCombineLods { get => meshCombineLods; set => meshCombineLods = value; }
        /// <summary>
        /// Reads the renderer's shared material, so meshRenderer must be set before this is used.
        /// </summary>
        public int GetSharedMaterialHashCode => meshRenderer.sharedMaterial.GetHashCode();

        #endregion

        public MeshCombineObject()
        {
        }

        /// <summary>
        /// Marks the object as LOD but leaves the renderer null, so IsValid is false until
        /// SetMeshCombineLods supplies level 0's renderer.
        /// </summary>
        public MeshCombineObject(GameObject gameObject, LODGroup lodGroup)
        {
            GameObject = gameObject;
            this.lodGroup = lodGroup;
            isLod = true;
        }

        public MeshCombineObject(GameObject gameObject, MeshRenderer meshRenderer, MeshFilter meshFilter)
        {
            GameObject = gameObject;
            MeshRenderer = meshRenderer;
            MeshFilter = meshFilter;
        }

        public MeshCombineObject(GameObject gameObject, MeshRenderer meshRenderer, MeshFilter meshFilter, LODGroup lodGroup)
        {
            GameObject = gameObject;
            MeshRenderer = meshRenderer;
            MeshFilter = meshFilter;
            this.lodGroup = lodGroup;
            isLod = true;
        }

        /// <summary>
        /// Only the renderer is checked; the filter and LOD data may still be null.
        /// </summary>
        public bool IsValid()
        {
            if (MeshRenderer == null)
            {
                return false;
            }
            return true;
        }

        public MeshCombineLod GetMeshCombineLodByIndex(int index)
        {
            // An out-of-range index yields null instead of throwing.
            if (index >= 0 && index < meshCombineLods.Length)
            {
                return meshCombineLods[index];
            }
            return null;
        }

        public void SetMeshCombineLodAtIndex(int index, MeshCombineLod meshCombineLod)
        {
            // No range check here, so a bad index throws IndexOutOfRangeException.
            meshCombineLods[index] = meshCombineLod;
        }

        public void SetMeshCombineLods(ref MeshCombineLod[] meshCombineLods)
        {
            // The array needs at least one entry; level 0 becomes the object's main renderer and
            // filter.
            meshRenderer = meshCombineLods[0].MeshRenderer;
            meshFilter = meshCombineLods[0].MeshFilter;
            this.meshCombineLods = meshCombineLods;
            UpdateLods();
        }

        public void SetLodState(bool state)
        {
            // Without a LODGroup, the per-level states are left untouched as well.
            if (lodGroup == null)
            {
                return;
            }

            lodGroup.enabled = state;
            for (int i = 0; i < meshCombineLods.Length; i++)
            {
                meshCombineLods[i].SetState(state);
            }
        }

        public void SetRenderState(bool state)
        {
            // LOD objects are shown or hidden only through their group and levels; meshRenderer is
            // not touched directly.
            if (isLod)
            {
                SetLodState(state);
                return;
            }

            if (meshRenderer != null)
            {
                meshRenderer.enabled = state;
            }
        }

        public void UpdateLods()
        {
            int count = meshCombineLods.Length;
            LOD[] lods = new LOD[count];
            // Thresholds are screen-relative heights falling as start/(i+1). The last level is
            // clamped to maxLod only when the previous value is above it. With 3 levels the result
            // is 0.275, 0.1375, 0.04. With 1 level the value is 0.275. With 8 levels, i=6 gives
            // 0.0393, so the last level is 0.275/8 = 0.0344.
            float maxLod = 0.04f;
            float start = 0.275f;
            float test = 0.0f; //Not sure if lod value can be the same as previous
            for (int i = 0; i < count; i++)
            {
                if (i == count - 1 && test > maxLod) //Max Allowed Value
                {
                    test = maxLod;
                }
                else
                {
                    test = start / (i + 1);
                }
                // Each level renders exactly one renderer, its own MeshRenderer.
                lods[i] = new LOD(test, new Renderer[] { meshCombineLods[i].MeshRenderer } );
            }
            lodGroup.SetLODs(lods);
            // Bounds are recalculated after SetLODs so the group's bounds match the new renderers.
            lodGroup.RecalculateBounds();
        }

    }
}
