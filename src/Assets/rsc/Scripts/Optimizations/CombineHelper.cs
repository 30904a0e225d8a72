/*
 * Builds merged Unity meshes from lists of MeshCombineObject entries and places each result on a
 * new GameObject with a MeshFilter and MeshRenderer, or on an LODGroup root with one child per LOD
 * level. The single-material paths bake each source mesh with its world matrix into one mesh and
 * copy the first entry's material, rendering layer mask and shadow mode. The multi-material paths
 * group sources by material, and in one path also by two biome base-map textures, merge each
 * group, then combine the groups as separate submeshes so each keeps its own material. Sources are
 * hidden as they are baked, through SetRenderState, by disabling the renderer, or by deactivating
 * the GameObject. Several paths catch any exception and return null, so callers must handle a null
 * result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Optimizations
{
    /// <summary>
    /// Stateless helper apart from the two shader property names at the bottom, which the grouping
    /// test in CombineMultipleMaterialsAndPropertyBlocks reads.
    /// </summary>
    public static class CombineHelper
    {
        #region OptimizedMeshCombine
        /// <summary>
        /// Bakes every object in the cluster into one single-material mesh named after the cluster.
        /// No LOD data is used, and the result is null if combining throws.
        /// </summary>
        public static MeshCombineObject CombineMeshCluster(OptimizedMeshCombineCluster optimizedMeshCombineCluster)
        {
            List<MeshCombineObject> meshCombineObjects = optimizedMeshCombineCluster.GetMeshCombineObjects();
            return CombineIntoMeshCluster(ref meshCombineObjects, optimizedMeshCombineCluster.GetName);
        }

        /// <summary>
        /// Same combine as CombineMeshCluster, but the new GameObject's name gets a " Nested"
        /// suffix.
        /// </summary>
        public static MeshCombineObject CombineNestedMeshCluster(OptimizedMeshCombineCluster optimizedMeshCombineCluster)
        {
            List<MeshCombineObject> meshCombineObjects = optimizedMeshCombineCluster.GetMeshCombineObjects();
            return CombineIntoMeshCluster(ref meshCombineObjects, optimizedMeshCombineCluster.GetName + " Nested");
        }
        #endregion

        #region General
        /// <summary>
        /// Chooses the LOD or plain path from the first entry's IsLod only, so all entries are
        /// expected to agree on it. The index 0 read sits outside any try, so an empty list throws
        /// here instead of returning null.
        /// </summary>
        public static MeshCombineObject CombineSingleMaterialObjects(ref List<MeshCombineObject> meshCombineObjects, string name, bool combinedState = true)
        {
            if (meshCombineObjects[0].IsLod)
            {
                return CombineIntoLodCluster(ref meshCombineObjects, name, combinedState);
            }
            return CombineIntoMeshCluster(ref meshCombineObjects, name, combinedState);
        }

        /// <summary>
        /// With combinedState true the sources are hidden and the result is shown; with false the
        /// sources stay visible and the result is built hidden. Sources are toggled inside the loop
        /// before the new object exists, so a later throw leaves those toggles in place while null
        /// is returned.
        /// </summary>
        public static MeshCombineObject CombineIntoMeshCluster(ref List<MeshCombineObject> meshCombineObjects, string name, bool combinedState = true)
        {
            // One CombineInstance per source. subMeshIndex keeps its default of 0, so only the
            // first submesh of each source mesh is taken.
            CombineInstance[] combine = new CombineInstance[meshCombineObjects.Count];

            try
            {
                for (int i = 0, n = meshCombineObjects.Count; i < n; i++)
                {
                    combine[i].mesh = meshCombineObjects[i].MeshFilter.sharedMesh;
                    // The world matrix is baked into the vertices. The new GameObject is created
                    // at the origin with an identity transform, so the merged vertices land where
                    // the sources were.
                    combine[i].transform = meshCombineObjects[i].GameObject.transform.localToWorldMatrix;
                    meshCombineObjects[i].SetRenderState(!combinedState);
                }
                MeshCombineObject meshCombineObject = new MeshCombineObject()
                {
                    GameObject = new GameObject(name)
                };
                meshCombineObject.MeshFilter = meshCombineObject.GameObject.AddComponent<MeshFilter>();
                meshCombineObject.MeshRenderer = meshCombineObject.GameObject.AddComponent<MeshRenderer>();
                meshCombineObject.MeshFilter.mesh = new Mesh();
                // Default CombineMeshes arguments merge everything into a single submesh with
                // matrices applied, which matches the single material assigned next.
                meshCombineObject.MeshFilter.mesh.CombineMeshes(combine);
                // Material, layer mask and shadow mode all come from the first source, so callers
                // must pass objects that share them.
                meshCombineObject.MeshRenderer.sharedMaterial = meshCombineObjects[0].MeshRenderer.sharedMaterial;
                meshCombineObject.MeshRenderer.renderingLayerMask = meshCombineObjects[0].MeshRenderer.renderingLayerMask;
                meshCombineObject.MeshRenderer.shadowCastingMode = meshCombineObjects[0].MeshRenderer.shadowCastingMode;
                meshCombineObject.SetRenderState(combinedState);
                return meshCombineObject;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds one merged mesh per LOD level and puts each on its own child under a root that
        /// carries an LODGroup. LodCount is read from the first entry, so every entry needs at
        /// least that many levels or the lookup below throws and null is returned.
        /// </summary>
        public static MeshCombineObject CombineIntoLodCluster(ref List<MeshCombineObject> meshCombineObjects, string name, bool combinedState = true)
        {
            int lodCount = meshCombineObjects[0].LodCount;
            int objectCount = meshCombineObjects.Count;
            // combinedLods[i][j] holds LOD level i of source j. For example, 3 sources with 2
            // levels give 2 arrays of 3 instances each.
            List<CombineInstance[]> combinedLods = new List<CombineInstance[]>(lodCount);
            for (int i = 0; i < lodCount; i++)
            {
                combinedLods.Add(new CombineInstance[objectCount]);
            }

            try
            {
                for (int j = 0; j < objectCount; j++)
                {
                    for (int i = 0; i < lodCount; i++)
                    {
                        // The matrix comes from the source's root transform, not the LOD
                        // renderer's own transform, so any local offset of a LOD child relative to
                        // its root is not baked in.
                        combinedLods[i][j].mesh = meshCombineObjects[j].GetMeshCombineLodByIndex(i).MeshFilter.sharedMesh;
                        combinedLods[i][j].transform = meshCombineObjects[j].GameObject.transform.localToWorldMatrix;
                    }
                    // A source is toggled only after all of its levels are filled, once per source
                    // rather than once per level.
                    meshCombineObjects[j].SetRenderState(!combinedState);
                }

                //Create Root LOD object
                MeshCombineObject meshCombineObject = new MeshCombineObject()
                {
                    GameObject = new GameObject(name)
                };
                // The LODGroup goes on the root; SetMeshCombineLods below receives the child
                // renderers built in the loop.
                meshCombineObject.LODGroup = meshCombineObject.GameObject.AddComponent<LODGroup>();
                meshCombineObject.IsLod = true;

                // One material, taken from the first source's root renderer, is used for every LOD
                // level.
                Material sharedMaterial = meshCombineObjects[0].MeshRenderer.sharedMaterial;
                MeshCombineLod[] meshCombineLods = new MeshCombineLod[lodCount];

                for (int i = 0; i < lodCount; i++)
                {
                    // Children are named name_LOD0, name_LOD1 and so on. They are parented under
                    // the origin-placed root, so their world-space vertices keep their positions.
                    GameObject gameObject = new GameObject(name + "_LOD" + i);
                    gameObject.transform.parent = meshCombineObject.GameObject.transform;
                    MeshCombineLod meshCombineLod = new MeshCombineLod();
                    meshCombineLod.MeshFilter = gameObject.AddComponent<MeshFilter>();
                    meshCombineLod.MeshRenderer = gameObject.AddComponent<MeshRenderer>();
                    meshCombineLod.MeshFilter.mesh = new Mesh();
                    meshCombineLod.MeshFilter.mesh.CombineMeshes(combinedLods[i]);
                    meshCombineLod.MeshRenderer.sharedMaterial = sharedMaterial;
                    // Layer mask and shadow mode are copied per level from the first source's
                    // matching LOD renderer, so levels can differ in shadow casting.
                    meshCombineLod.MeshRenderer.renderingLayerMask = meshCombineObjects[0].MeshCombineLods[i].MeshRenderer.renderingLayerMask;
                    meshCombineLod.MeshRenderer.shadowCastingMode = meshCombineObjects[0].MeshCombineLods[i].MeshRenderer.shadowCastingMode;
                    meshCombineLods[i] = meshCombineLod;
                }
                meshCombineObject.SetMeshCombineLods(ref meshCombineLods);
                meshCombineObject.SetRenderState(combinedState);
                return meshCombineObject;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps every material slot: each source contributes one CombineInstance per material slot
        /// with subMeshIndex set to that slot. Combining with mergeSubMeshes false then yields
        /// submeshes that line up one-to-one with fullMaterials. For example, sources with 2 and 3
        /// materials give 5 submeshes and 5 materials. There is no try, so exceptions reach the
        /// caller.
        /// </summary>
        public static MeshCombineObject CombineSubMeshes(List<MeshCombineObject> meshcombineObjects)
        {
            List<CombineInstance> combineInstances = new List<CombineInstance>();
            List<Material> fullMaterials = new List<Material>();
            List<MaterialPropertyBlock> fullProperties = new List<MaterialPropertyBlock>();

            for (int i = 0; i < meshcombineObjects.Count; i++)
            {
                MeshRenderer meshRenderer = meshcombineObjects[i].MeshRenderer;

                // The loop is bounded by material count, so each source mesh needs at least as
                // many submeshes as its renderer has materials.
                for (int j = 0; j < meshRenderer.sharedMaterials.Length; j++)
                {
                    CombineInstance combineInstance = new CombineInstance();
                    combineInstance.mesh = meshcombineObjects[i].MeshFilter.sharedMesh;
                    combineInstance.subMeshIndex = j;
                    combineInstance.transform = meshcombineObjects[i].MeshFilter.transform.localToWorldMatrix;
                    // Sources are hidden by deactivating their whole GameObject, not just the
                    // renderer.
                    meshcombineObjects[i].MeshFilter.gameObject.SetActive(false);
                    combineInstances.Add(combineInstance);

                    MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
                    meshcombineObjects[i].MeshRenderer.GetPropertyBlock(propertyBlock);
                    fullProperties.Add(propertyBlock);

                    fullMaterials.Add(meshRenderer.sharedMaterials[j]);
                }
            }

            //Setup COmbined OBject
            MeshCombineObject meshCombineObject = new MeshCombineObject()
            {
                GameObject = new GameObject("SubMeshes Instance"),
            };
            meshCombineObject.MeshFilter = meshCombineObject.GameObject.AddComponent<MeshFilter>();
            meshCombineObject.MeshRenderer = meshCombineObject.GameObject.AddComponent<MeshRenderer>();


            meshCombineObject.MeshFilter.mesh = new Mesh();
            // false keeps each instance as its own submesh; matrices are still applied because
            // useMatrices defaults to true.
            meshCombineObject.MeshFilter.mesh.CombineMeshes(combineInstances.ToArray(), false);
            meshCombineObject.GameObject.SetActive(true);
            meshCombineObject.MeshRenderer.materials = fullMaterials.ToArray();
            return meshCombineObject;
        }

        /// <summary>
        /// Groups sources into buckets keyed by material and biome textures, merges each bucket
        /// into one mesh, then stacks the buckets as submeshes on one renderer with per-slot
        /// property blocks. A null renderer anywhere returns null, but sources earlier in the list
        /// have already had their renderers disabled.
        /// </summary>
        public static MeshCombineObject CombineMultipleMaterialsAndPropertyBlocks(ref List<MeshCombineObject> meshcombineObjects, string name)
        {
            List<Material> materials = new List<Material>();
            List<MaterialPropertyBlock> materialPropertyBlocks = new List<MaterialPropertyBlock>();
            List<List<CombineInstance>> combineInstancesLists = new List<List<CombineInstance>>();
            Vector3 position = Vector3.zero;

            try
            {
                for (int i = 0; i < meshcombineObjects.Count; i++)
                {
                    if (meshcombineObjects[i].MeshRenderer == null)
                    {
                        return null;
                    }

                    CombineInstance combineInstance = new CombineInstance();

                    // The transform is adjusted before its matrix is read and restored right
                    // after, so the captured matrix reflects the adjusted pose while the scene
                    // object keeps its own pose.
                    Quaternion quaternionFrom = Quaternion.FromToRotation(Vector3.zero, meshcombineObjects[i].MeshFilter.transform.eulerAngles);
                    meshcombineObjects[i].MeshFilter.transform.position -= position;
                    meshcombineObjects[i].MeshFilter.transform.rotation = Quaternion.Euler(meshcombineObjects[i].MeshFilter.transform.eulerAngles) * Quaternion.Inverse(quaternionFrom);

                    combineInstance.mesh = meshcombineObjects[i].MeshFilter.sharedMesh;
                    combineInstance.subMeshIndex = 0;
                    combineInstance.transform = meshcombineObjects[i].MeshFilter.transform.localToWorldMatrix;
                    meshcombineObjects[i].MeshRenderer.enabled = false;

                    meshcombineObjects[i].MeshFilter.transform.position += position;
                    // Multiplying by quaternionFrom cancels the Quaternion.Inverse applied before
                    // capture: Euler(angles) * Inverse(q) * q equals Euler(angles).
                    meshcombineObjects[i].MeshFilter.transform.rotation *= quaternionFrom;

                    Material material = meshcombineObjects[i].MeshRenderer.sharedMaterial;
                    MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
                    meshcombineObjects[i].MeshRenderer.GetPropertyBlock(propertyBlock);

                    bool isListed = false;

                    //Checks Our List for matching properties
                    for (int j = 0; j < materials.Count; j++)
                    {
                        // The same material is required, plus either the same block reference or
                        // equal names for both base-map textures. Because && binds tighter than
                        // ||, the two texture-name checks form a single alternative. With the ?.
                        // operator, two absent textures compare as equal null names.
                        if (materials[j] == material && (materialPropertyBlocks[j] == propertyBlock || materialPropertyBlocks[j].GetTexture(baseMapAPropertyName)?.name == propertyBlock.GetTexture(baseMapAPropertyName)?.name && materialPropertyBlocks[j].GetTexture(baseMapBPropertyName)?.name == propertyBlock.GetTexture(baseMapBPropertyName)?.name))
                        {
                            isListed = true;
                            combineInstancesLists[j].Add(combineInstance);
                        }
                    }

                    //Add New Property Combination
                    if (!isListed)
                    {
                        materials.Add(material);
                        materialPropertyBlocks.Add(propertyBlock);
                        // A new bucket appends to materials, materialPropertyBlocks and
                        // combineInstancesLists together, so index j means the same bucket in all
                        // three parallel lists.
                        combineInstancesLists.Add(new List<CombineInstance>() { combineInstance });
                    }
                }

                //Create SubMeshes and Combine Them
                Mesh[] subMeshes = new Mesh[materials.Count];
                // These instances keep a default transform because the bucket meshes are already
                // in world space and the final combine passes useMatrices false.
                CombineInstance[] subMeshCombine = new CombineInstance[materials.Count];
                for (int i = 0; i < materials.Count; i++)
                {
                    subMeshes[i] = new Mesh();
                    // Each bucket collapses into one submesh with world matrices applied.
                    subMeshes[i].CombineMeshes(combineInstancesLists[i].ToArray(), true, true);
                    subMeshCombine[i] = new CombineInstance();
                    subMeshCombine[i].mesh = subMeshes[i];
                    subMeshCombine[i].subMeshIndex = 0;
                }

                //Setup COmbined OBject
                MeshCombineObject meshCombineObject = new MeshCombineObject();
                meshCombineObject.GameObject = new GameObject(name);
                meshCombineObject.MeshFilter = meshCombineObject.GameObject.AddComponent<MeshFilter>();
                meshCombineObject.MeshRenderer = meshCombineObject.GameObject.AddComponent<MeshRenderer>();
                meshCombineObject.MeshFilter.sharedMesh = new Mesh();
                // Each bucket becomes one submesh, in the same order as the materials and blocks.
                meshCombineObject.MeshFilter.sharedMesh.CombineMeshes(subMeshCombine, false, false); //we need to combine the submeshes into 1 mesh, but apply them as seperate submeshes so they can use unqiue shaders in the next step
                // Slot i of sharedMaterials matches submesh i built above.
                meshCombineObject.MeshRenderer.sharedMaterials = materials.ToArray();

                //Apply Per-Instance MaterialPropertyBlock
                for (int i = 0; i < materials.Count; i++)
                {
                    if (materialPropertyBlocks[i] != null)
                    {
                        // The index argument targets material slot i, so each bucket keeps its own
                        // texture overrides on the shared renderer.
                        meshCombineObject.MeshRenderer.SetPropertyBlock(materialPropertyBlocks[i], i);
                    }
                }
                return meshCombineObject;
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region MixedObjects
        /// <summary>
        /// Material-grouped combine over all objects in the cluster, named after the cluster.
        /// </summary>
        public static MeshCombineObject CombineMixedMeshes(OptimizedMeshCombineCluster optimizedMeshCombineCluster)
        {
            List<MeshCombineObject> meshCombineObjects = optimizedMeshCombineCluster.GetMeshCombineObjects();
            return CombineMixedMeshes(ref meshCombineObjects, optimizedMeshCombineCluster.GetName);
        }

        /// <summary>
        /// Groups every submesh of every source by material, using the reference match in
        /// ContainsMaterial. Each group is merged into one mesh, and the groups are combined as
        /// separate submeshes on one renderer. Renderers are disabled before any combining and
        /// there is no try, so exceptions reach the caller.
        /// </summary>
        public static MeshCombineObject CombineMixedMeshes(ref List<MeshCombineObject> meshcombineObjects, string combinedMeshName)
        {
            MeshCombineObject meshCombineObject = new MeshCombineObject();
            GameObject rootObject = new GameObject
            {
                name = combinedMeshName
            };
            meshCombineObject.GameObject = rootObject;
            meshCombineObject.MeshFilter = rootObject.AddComponent<MeshFilter>();
            meshCombineObject.MeshRenderer = rootObject.AddComponent<MeshRenderer>();

            ArrayList materials = new ArrayList();
            ArrayList combineInstanceArrays = new ArrayList();

            for (int i = 0; i < meshcombineObjects.Count; i++)
            {
                MeshRenderer meshRenderer = meshcombineObjects[i].MeshRenderer;
                // Disabled before its submeshes are read, so a throw later leaves this source
                // hidden.
                meshRenderer.enabled = false;
                //Setup Mesh Arrays
                for (int j = 0; j < meshcombineObjects[i].MeshFilter.sharedMesh.subMeshCount; j++)
                {
                    // A submesh is taken only when a material slot exists for it; submeshes beyond
                    // the renderer's material count are skipped.
                    if (j < meshRenderer.sharedMaterials.Length && j < meshcombineObjects[i].MeshFilter.sharedMesh.subMeshCount)
                    {
                        int arrayIndex = ContainsMaterial(materials, meshRenderer.sharedMaterials[j]);
                        if (arrayIndex == -1)
                        {
                            materials.Add(meshRenderer.sharedMaterials[j]);
                            arrayIndex = materials.Count - 1;
                        }
                        // One list is appended per accepted submesh. This keeps
                        // combineInstanceArrays at least as long as materials, so arrayIndex
                        // always addresses an existing list. Lists are read below only up to
                        // materials.Count.
                        combineInstanceArrays.Add(new ArrayList());

                        CombineInstance combineInstance = new CombineInstance();
                        combineInstance.transform = meshRenderer.transform.localToWorldMatrix;
                        combineInstance.mesh = meshcombineObjects[i].MeshFilter.sharedMesh;
                        combineInstance.subMeshIndex = j;

                        (combineInstanceArrays[arrayIndex] as ArrayList).Add(combineInstance);
                    }
                }
            }

            Mesh[] meshes = new Mesh[materials.Count];
            CombineInstance[] combineInstances = new CombineInstance[materials.Count];
            for (int i = 0; i < materials.Count; i++)
            {
                // Converts the untyped ArrayList into the typed array that CombineMeshes needs.
                CombineInstance[] combines = (combineInstanceArrays[i] as ArrayList).ToArray(typeof(CombineInstance)) as CombineInstance[];
                meshes[i] = new Mesh();
                // Each material group collapses into a single submesh with world matrices applied.
                meshes[i].CombineMeshes(combines, true, true);
                combineInstances[i] = new CombineInstance();
                combineInstances[i].mesh = meshes[i];
                combineInstances[i].subMeshIndex = 0;
            }

            Mesh combinedMesh = meshCombineObject.MeshFilter.sharedMesh = new Mesh();
            combinedMesh.Clear();
            // Matrices were already applied per group, and mergeSubMeshes false gives one submesh
            // per material, in material order.
            combinedMesh.CombineMeshes(combineInstances, false, false);
            meshCombineObject.MeshFilter.sharedMesh = combinedMesh;

            foreach (Mesh mesh in meshes)
            {
                // The intermediate meshes are cleared because combinedMesh now holds its own copy
                // of their data.
                mesh.Clear();
            }

            MeshRenderer mr = meshCombineObject.MeshRenderer;
            if (mr == null)
            {
                mr = rootObject.AddComponent<MeshRenderer>();
            }

            Material[] materialsArray = materials.ToArray(typeof(Material)) as Material[];
            // Materials are assigned in first-seen order, matching the submesh order built above.
            mr.materials = materialsArray;
            // Bounds are recomputed so culling matches the merged world-space vertices.
            meshCombineObject.MeshFilter.sharedMesh.RecalculateBounds();
            return meshCombineObject;
        }
        #endregion

        #region Matrix Helper
        /// <summary>
        /// Single-material combine that disables source renderers directly and leaves the result's
        /// render state as created. The transform is adjusted and restored around each matrix read
        /// in the same way as CombineMultipleMaterialsAndPropertyBlocks. Any exception yields null,
        /// which the existing comment treats as a signal to try again later.
        /// </summary>
        public static MeshCombineObject CombineMatrix(ref List<MeshCombineObject> meshCombineObjects, string name)
        {
            try
            {
                Vector3 position = Vector3.zero;
                CombineInstance[] combineInstances = new CombineInstance[meshCombineObjects.Count];
                for (int i = 0, n = meshCombineObjects.Count; i < n; i++)
                {
                    //Prepare For Matrix Cancellation Offset
                    Transform meshTransform = meshCombineObjects[i].MeshFilter.transform;
                    var quaternionFrom = Quaternion.FromToRotation(Vector3.zero, meshTransform.eulerAngles);
                    meshTransform.position -= position;
                    meshTransform.rotation = Quaternion.Euler(meshTransform.eulerAngles) * Quaternion.Inverse(quaternionFrom);

                    //Gen Combine Instance
                    combineInstances[i].mesh = meshCombineObjects[i].MeshFilter.sharedMesh;
                    combineInstances[i].transform = meshTransform.localToWorldMatrix;
                    meshCombineObjects[i].MeshRenderer.enabled = false;

                    //Revert Preperation For Matrix Cancellation Offset
                    meshTransform.position += position;
                    meshTransform.rotation *= quaternionFrom;
                }
                MeshCombineObject meshCombineObject = CreateMeshCombineObject(name);
                MeshFilter meshFilter = meshCombineObject.MeshFilter;
                meshFilter.mesh = new Mesh();
                meshFilter.mesh.CombineMeshes(combineInstances);
                // Material, layer mask and shadow mode come from the first source, as in
                // CombineIntoMeshCluster.
                meshCombineObject.MeshRenderer.sharedMaterial = meshCombineObjects[0].MeshRenderer.sharedMaterial;
                meshCombineObject.MeshRenderer.renderingLayerMask = meshCombineObjects[0].MeshRenderer.renderingLayerMask;
                meshCombineObject.MeshRenderer.shadowCastingMode = meshCombineObjects[0].MeshRenderer.shadowCastingMode;
                return meshCombineObject;
            }
            catch
            {
                return null; //Postpone Combine
            }
        }

        /// <summary>
        /// Bakes sources with matrices relative to the first object's transform rather than world
        /// matrices, so vertices are expressed around that root while the result object sits at the
        /// origin. Sources are deactivated, there is no try, and the result is always named by the
        /// fixed string.
        /// </summary>
        public static MeshCombineObject MeshCombineCustomMatrix(List<MeshCombineObject> meshCombineObjects)
        {
            CombineInstance[] combine = new CombineInstance[meshCombineObjects.Count];
            Transform rootTransform = meshCombineObjects[0].GameObject.transform;

            MeshCombineObject instanceObject = CreateMeshCombineObject("TEST CUSTOM MATRIX COMBINING");

            for (int i = 0; i < meshCombineObjects.Count; i++)
            {
                Transform objectTransPos = meshCombineObjects[i].MeshRenderer.transform;

                // For example, a root at (10,0,0) with localScale 2 and a source at (14,0,0) gives
                // (4,0,0), which becomes (2,0,0) after the division below. A zero scale component
                // on the root gives an infinite offset.
                Vector3 offsetPos = objectTransPos.position - rootTransform.position;
                offsetPos.x *= 1 / rootTransform.localScale.x;
                offsetPos.y *= 1 / rootTransform.localScale.y;
                offsetPos.z *= 1 / rootTransform.localScale.z;

                // Rotation is the source's rotation relative to the root, and scale is the
                // per-axis ratio of lossy scales, both taken from the helpers below.
                Matrix4x4 customMatrix = Matrix4x4.TRS(offsetPos, FromTo(rootTransform.rotation, objectTransPos.rotation), RatioBetween(rootTransform.lossyScale, objectTransPos.lossyScale));
                // This reads MeshFilter.mesh, not sharedMesh as the other paths do.
                combine[i].mesh = meshCombineObjects[i].MeshFilter.mesh;
                combine[i].transform = customMatrix;
                objectTransPos.gameObject.SetActive(false);
            }

            instanceObject.MeshFilter.mesh = new Mesh();
            instanceObject.MeshFilter.mesh.CombineMeshes(combine, true, true);
            instanceObject.MeshRenderer.sharedMaterial = meshCombineObjects[0].MeshRenderer.sharedMaterial;
            instanceObject.GameObject.SetActive(true);
            return instanceObject;
        }

        /// <summary>
        /// Returns the rotation r with from * r == to, since from * Inverse(from) * to reduces to
        /// to.
        /// </summary>
        public static Quaternion FromTo(Quaternion from, Quaternion to)
        {
            return Quaternion.Inverse(from) * to;
        }

        /// <summary>
        /// Applies difference after start in start's local frame, so Subtract(Add(s, d), d) returns
        /// s.
        /// </summary>
        public static Quaternion Add(Quaternion start, Quaternion difference)
        {
            return start * difference;
        }

        /// <summary>
        /// Removes a rotation previously applied with Add.
        /// </summary>
        public static Quaternion Subtract(Quaternion start, Quaternion difference)
        {
            return start * Quaternion.Inverse(difference);
        }

        /// <summary>
        /// Per-axis scale ratio. For example, (2,2,2) to (4,1,2) gives (2,0.5,1). A zero component
        /// in fromScale yields infinity or NaN on that axis.
        /// </summary>
        public static Vector3 RatioBetween(Vector3 fromScale, Vector3 toScale)
        {
            return new Vector3(toScale.x / fromScale.x, toScale.y / fromScale.y, toScale.z / fromScale.z);
        }
        #endregion

        #region MiscHelper
        /// <summary>
        /// Linear search using Unity's Material equality. It returns the first matching index or
        /// -1, which CombineMixedMeshes treats as a new group.
        /// </summary>
        private static int ContainsMaterial(ArrayList materialList, Material material)
        {
            for (int i = 0; i < materialList.Count; i++)
            {
                if ((materialList[i] as Material) == material)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion

        #region MeshCombineObject
        /// <summary>
        /// Creates a named GameObject at the origin with an empty MeshFilter and MeshRenderer,
        /// leaving the mesh and material for the caller to set.
        /// </summary>
        public static MeshCombineObject CreateMeshCombineObject(string name)
        {
            MeshCombineObject meshCombineObject = new MeshCombineObject() { GameObject = new GameObject(name) };
            meshCombineObject.MeshFilter = meshCombineObject.GameObject.AddComponent<MeshFilter>();
            meshCombineObject.MeshRenderer = meshCombineObject.GameObject.AddComponent<MeshRenderer>();
            return meshCombineObject;
        }
        #endregion

        #region TerrainMesh
        /// <summary>
        /// Texture property names whose texture names must match for two property blocks to share a
        /// bucket.
        /// </summary>
        static string baseMapAPropertyName = "_Biome_A_Base_Map";
        static string baseMapBPropertyName = "_Biome_B_Base_Map";
        #endregion
    }
}
