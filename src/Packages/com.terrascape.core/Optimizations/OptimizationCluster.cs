/*
 * Groups mesh objects that share a material into clusters and merges each cluster into one
 * combined object through a deferred batch operation. A cluster owns a list of MeshCombineObject
 * entries and, after Initialize, a combiner chosen by its combine method. Adding or removing
 * entries calls Optimize, which hands that same list by ref to the combiner. The combiner reverts
 * any earlier result and queues a three-step batch: wait for a fixed update, drop invalid entries,
 * then build the combined mesh. On success it calls back into the cluster to record the Combined
 * state and reparent the result. Display requests switch renderers between the originals and the
 * combined object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Optimizations
{
    public abstract class OptimizationCluster : IOptimizationCluster
    {
        public OptimizationGroupType OptimizationGroupType { get; private set; }

        protected bool initialized;
        /// <summary>
        /// Read only by IsFull and as the list's starting capacity in Initialize;
        /// AddMeshCombineObjects does not check it, so the limit holds only if callers consult
        /// IsFull first.
        /// </summary>
        protected int maxElements = 256;
        protected int lodCount;
        protected string name = string.Empty;
        protected List<MeshCombineObject> meshCombineObjects = new List<MeshCombineObject>();
        protected GameOptimizer gameOptimizer;
        protected CombineMethodType combineMethod;
        /// <summary>
        /// What the cluster is currently showing; SetDisplayState compares against it to skip
        /// repeated requests, and the completion callback moves it to Combined.
        /// </summary>
        protected GroupDisplayState displayState = GroupDisplayState.Original;

        protected Transform parent;

        protected IOptimizationCombiner combiner;
        protected Material sharedMaterial;
        /// <summary>
        /// Cached at Initialize so HasSameMaterial(int) can match a material by hash without
        /// holding the material itself.
        /// </summary>
        int sharedMaterialHashCode = 0;

        /// <summary>
        /// With the default limit this turns true at the 256th entry and stays true while the count
        /// is at or above the limit.
        /// </summary>
        public bool IsFull { get { return meshCombineObjects.Count >= maxElements; } }
        public bool IsEmpty { get { return meshCombineObjects.Count == 0; } }
        public int Count { get { return meshCombineObjects.Count; ; } }
        public int LodCount { get { return lodCount; } }

        public OptimizationCluster(GameOptimizer gameOptimizer, OptimizationGroupType optimizationGroupType, CombineMethodType combineMethod, Transform parent)
        {
            OptimizationGroupType = optimizationGroupType;
            this.gameOptimizer = gameOptimizer;
            this.combineMethod = combineMethod;
            this.parent = parent;
        }

        public OptimizationCluster(GameOptimizer gameOptimizer, OptimizationGroupType optimizationGroupType, CombineMethodType combineMethod, Transform parent,int maxElements)
        {
            this.maxElements = maxElements;
            OptimizationGroupType = optimizationGroupType;
            this.gameOptimizer = gameOptimizer;
            this.combineMethod = combineMethod;
            this.parent = parent;
        }

        /// <summary>
        /// Must run before Optimize, which returns while uninitialized, and before SetDisplayState,
        /// which uses the combiner with no guard. It replaces the entry list with a new empty one,
        /// so entries added earlier are dropped. sharedMaterial must not be null, because its hash
        /// is taken here.
        /// </summary>
        public virtual void Initialize(string name, Material sharedMaterial, int lodCount = 0)
        {
            this.name = name;
            this.sharedMaterial = sharedMaterial;
            sharedMaterialHashCode = sharedMaterial.GetHashCode();
            this.lodCount = lodCount;

            meshCombineObjects = new List<MeshCombineObject>(maxElements);

            // The name is assigned first because every combiner is constructed with it.
            CreateCombiner();

            initialized = true;
        }

        /// <summary>
        /// Picks the combiner class from the combine method; a method with no case leaves combiner
        /// as it was.
        /// </summary>
        protected void CreateCombiner()
        {
            switch (combineMethod)
            {
                case CombineMethodType.FastSingleMaterial:
                    combiner = new SingleMaterialCombiner(name);
                    break;
                case CombineMethodType.SubMeshCombine:
                    combiner = new MultiMaterialCombiner(name);
                    break;
                case CombineMethodType.TransformCorrectionCombine:
                    combiner = new TransformCorrectionCombiner(name);
                    break;
                case CombineMethodType.MultiMaterialPropertyCombineExperimental:
                    combiner = new MultiMaterialPropertyCombiner(name);
                    break;

                default:
                    break;
            }
        }

        public virtual void Optimize()
        {
            // Each guard returns quietly: uninitialized, a build already queued, or fewer than two
            // entries, since a single object gives nothing to merge. The IsEmpty test is already
            // covered by Count < 2.
            if (!initialized) return;
            if (combiner.IsBatching) return;
            if (IsEmpty) return;
            if (Count < 2) return;

            // The combiner reverts the previous result and shows the originals, so the state is
            // reset here until the completion callback reports Combined.
            displayState = GroupDisplayState.Original;
            // The combiner keeps a reference to this very list, so later adds and removes, and its
            // own CleanUp, act on the list the cluster holds.
            combiner.BatchOptimize(ref meshCombineObjects, OnOptimizationComplete);
        }

        /// <summary>
        /// Records Combined only when the combined object reports itself active, then moves it
        /// under the parent transform when one was supplied.
        /// </summary>
        protected virtual void OnOptimizationComplete(MeshCombineObject cluster)
        {
            if (cluster.IsActive)
            {
                displayState = GroupDisplayState.Combined;
            }

            if (parent != null)
            {
                cluster.GameObject.transform.parent = parent;
            }
        }

        public bool HasSameMaterial(Material sharedMaterial)
        {
            return this.sharedMaterial.Equals(sharedMaterial);
        }

        /// <summary>
        /// Matches on the cached hash alone, so two materials with equal hash codes count as the
        /// same.
        /// </summary>
        public bool HasSameMaterial(int hashCode)
        {
            return sharedMaterialHashCode == hashCode;
        }

        /// <summary>
        /// Appends without checking IsFull or duplicates, then starts a rebuild.
        /// </summary>
        public void AddMeshCombineObjects(List<MeshCombineObject> meshCombineObjects)
        {
            this.meshCombineObjects.AddRange(meshCombineObjects);
            Optimize();
        }

        /// <summary>
        /// Walks backwards so RemoveAt(i) never shifts an entry that is still to be visited. Each
        /// held entry equal to any argument entry is removed once, at a cost of held count times
        /// argument count. If fewer than two entries remain, Optimize returns early and any
        /// existing combined object stays in place.
        /// </summary>
        public void RemoveMeshCombineObejcts(List<MeshCombineObject> meshCombineObjects)
        {
            for (int i = this.meshCombineObjects.Count - 1; i >= 0; i--)
            {
                for (int x = 0; x < meshCombineObjects.Count; x++)
                {
                    if (this.meshCombineObjects[i].Equals(meshCombineObjects[x]))
                    {
                        this.meshCombineObjects.RemoveAt(i);
                        break;
                    }
                }
            }

            this.Optimize();
        }

        public void SetDisplayState(GroupDisplayState displayState)
        {
            // While a build is queued, a request for Original clears CombinedCreationState, which
            // SingleMaterialCombiner passes into its build. This runs before the equality check
            // because Optimize has already set the state to Original, so the check would otherwise
            // return first.
            if (combiner.IsBatching)
                if (displayState == GroupDisplayState.Original) combiner.CombinedCreationState = false;

            if (this.displayState == displayState) return;
            switch (displayState)
            {
                // Off hides the combined object if one exists, or otherwise every original.
                case GroupDisplayState.Off:
                    combiner.Show(ref meshCombineObjects, false);
                    break;
                // Original hides the combined object, if optimized, and shows every original;
                // Combined does the reverse.
                case GroupDisplayState.Original:
                    combiner.ShowOptimized(ref meshCombineObjects, false);
                    break;
                case GroupDisplayState.Combined:
                    combiner.ShowOptimized(ref meshCombineObjects, true);
                    break;
                default:
                    break;
            }

            this.displayState = displayState;
        }

    }

    /// <summary>
    /// Cluster that also remembers a biome pair, two texture names and a property block, so sorters
    /// can match new objects against it; it applies the block to the combined renderer.
    /// </summary>
    public class OptimizationPropertyBlocksCluster : OptimizationCluster
    {
        TerraScape.Configs.HexCellBiome biomeA;
        TerraScape.Configs.HexCellBiome biomeB;
        string baseMap_A = string.Empty;
        string baseMap_B = string.Empty;
        UnityEngine.MaterialPropertyBlock materialPropertyBlock;

        public OptimizationPropertyBlocksCluster(GameOptimizer gameOptimizer, OptimizationGroupType optimizationGroupType, CombineMethodType combineMethod, Transform parent) : base(gameOptimizer, optimizationGroupType, combineMethod, parent)
        {
        }

        public OptimizationPropertyBlocksCluster(GameOptimizer gameOptimizer, OptimizationGroupType optimizationGroupType, CombineMethodType combineMethod, Transform parent, int maxElements) : base(gameOptimizer, optimizationGroupType, combineMethod, parent, maxElements)
        {
        }

        public void SetValues(TerraScape.Configs.HexCellBiome biomeA, TerraScape.Configs.HexCellBiome biomeB, string baseMap_A, string baseMap_B, MaterialPropertyBlock materialPropertyBlock)
        {
            this.biomeA = biomeA;
            this.biomeB = biomeB;
            this.baseMap_A = baseMap_A;
            this.baseMap_B = baseMap_B;
            this.materialPropertyBlock = materialPropertyBlock;
        }

        /// <summary>
        /// Leaves the stored texture names unchanged.
        /// </summary>
        public void SetValues(TerraScape.Configs.HexCellBiome biomeA, TerraScape.Configs.HexCellBiome biomeB, MaterialPropertyBlock materialPropertyBlock)
        {
            this.biomeA = biomeA;
            this.biomeB = biomeB;
            this.materialPropertyBlock = materialPropertyBlock;
        }

        /// <summary>
        /// Order matters: a cluster holding (A, B) does not match a request for (B, A).
        /// </summary>
        public bool HasTexturesByType(TerraScape.Configs.HexCellBiome biomeA, TerraScape.Configs.HexCellBiome biomeB)
        {
            if (this.biomeA == biomeA && this.biomeB == biomeB)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares references, so only the same block instance matches, not one with equal values.
        /// </summary>
        public bool HasSamePropertyBlock(MaterialPropertyBlock materialPropertyBlock)
        {
            return this.materialPropertyBlock == materialPropertyBlock;
        }

        public bool HasTexturesByName(string nameA, string nameB)
        {
            if (baseMap_A == nameA && baseMap_B == nameB)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resolves the name through the global configuration on every call rather than using the
        /// stored baseMap_A.
        /// </summary>
        public string BiomeTextureName_A()
        {
            return TerraScape.Configs.Configurations._configs.mapBiomes.GetBiomeByType(biomeA).BiomeTextures.baseMap.name;
        }

        public string BiomeTextureName_B()
        {
            return TerraScape.Configs.Configurations._configs.mapBiomes.GetBiomeByType(biomeB).BiomeTextures.baseMap.name;
        }

        /// <summary>
        /// Runs the base step first for state and parenting, then gives the combined renderer the
        /// cluster's property block.
        /// </summary>
        protected override void OnOptimizationComplete(MeshCombineObject cluster)
        {
            base.OnOptimizationComplete(cluster);
            if (cluster != null && cluster.MeshRenderer != null)
            {
                cluster.MeshRenderer.SetPropertyBlock(materialPropertyBlock);
            }
        }
    }

    /// <summary>
    /// Shared batch flow for every combine method; subclasses supply only CreateOptimizedCluster.
    /// </summary>
    public abstract class Combiner : IOptimizationCombiner
    {
        public bool IsBatching { get; set; }
        public bool IsOptimized { get; set; }
        public bool CombinedCreationState { get; set; }
        public MeshCombineObject CombinedObject { get { return combinedObject; } }
        protected string name = string.Empty;
        /// <summary>
        /// Entry count recorded by the last CleanUp; Optimize compares against it to detect changes
        /// made between the cleanup step and the build step.
        /// </summary>
        int lastCount = 0;
        protected BatchOperation batchOperation;
        protected List<MeshCombineObject> meshCombineObjects;
        protected MeshCombineObject combinedObject;
        protected System.Action<MeshCombineObject> onCombineComplete;

        public Combiner(string name)
        {
            this.name = name;
            // Steps run in this order as a coroutine: wait, clean up, build. Cleanup must come
            // first so invalid entries are gone and lastCount is set before the build compares
            // counts.
            this.batchOperation = new BatchOperation(
                new List<BatchTask>()
                {
                    new WaitForFixedUpdateBatchTask(),
                    new BatchBasicTask(BatchCleanUp, BatchOperation.BatchTaskType.WaitForFixedUpdate),
                    new BatchBasicTask(BatchOptimize, BatchOperation.BatchTaskType.WaitForFixedUpdate),
                }, null, BatchOperation.BatchOperationExecutionType.Coroutine);
        }

        /// <summary>
        /// Stores the callback and the list reference, sets CombinedCreationState true
        /// (SetDisplayState may clear it while queued), reverts the current result so the originals
        /// show, then restarts and queues the operation.
        /// </summary>
        public void BatchOptimize(ref List<MeshCombineObject> meshCombineObjects, System.Action<MeshCombineObject> onComplete)
        {
            this.onCombineComplete = onComplete;
            this.meshCombineObjects = meshCombineObjects;
            CombinedCreationState = true;
            Revert(ref meshCombineObjects);
            batchOperation.Restart();
            Batcher.AddBatchOperation(batchOperation);
            IsBatching = true;
        }

        void BatchCleanUp()
        {
            CleanUp(ref meshCombineObjects);
        }

        void BatchOptimize()
        {
            Optimize(ref meshCombineObjects);
        }

        /// <summary>
        /// Called from the batch with the stored list, so the parameter and the field are the same
        /// list. With one entry or none, batching ends without a callback. If the count moved since
        /// CleanUp (for example 5 after cleanup, 6 after an add), it retries instead of building. A
        /// null build result also retries; otherwise the combiner is marked optimized and the
        /// callback receives the result.
        /// </summary>
        public void Optimize(ref List<MeshCombineObject> meshCombineObjects)
        {
            if (this.meshCombineObjects.Count <= 1)
            {
                IsBatching = false;
                return;
            }

            if (lastCount != meshCombineObjects.Count)
            {
                RetryBatching();
                return;
            }

            combinedObject = CreateOptimizedCluster();

            // RetryBatching returns false when a combined object exists, so only a null build
            // leads back into the batch.
            if (RetryBatching()) return;

            IsOptimized = true;
            IsBatching = false;

            onCombineComplete?.Invoke(combinedObject);
        }

        protected abstract MeshCombineObject CreateOptimizedCluster();

        /// <summary>
        /// Keeps only entries whose IsValid is true and rewrites the shared list in place. Because
        /// it copies backwards, the kept entries come out reversed: valid [a, b, c] becomes [c, b,
        /// a].
        /// </summary>
        public void CleanUp(ref List<MeshCombineObject> meshCombineObjects)
        {
            List<MeshCombineObject> temp = new List<MeshCombineObject>(meshCombineObjects.Capacity);

            for (int i = meshCombineObjects.Count - 1; i >= 0; i--)
            {
                if (meshCombineObjects[i].IsValid())
                {
                    temp.Add(meshCombineObjects[i]);
                }
            }

            meshCombineObjects.Clear();
            meshCombineObjects.AddRange(temp);
            this.lastCount = meshCombineObjects.Count;
        }

        /// <summary>
        /// Shows the originals, destroys the old combined GameObject and clears IsOptimized, so
        /// ShowOptimized will not touch the combined object until a new build succeeds.
        /// </summary>
        public void Revert(ref List<MeshCombineObject> meshCombineObjects)
        {
            ShowOptimized(ref meshCombineObjects, false);

            if (this.combinedObject != null)
            {
                GameObject.Destroy(this.combinedObject.GameObject);
                this.combinedObject = null;
            }

            IsOptimized = false;
        }

        /// <summary>
        /// The combined object is toggled only when IsOptimized is set; the originals are always
        /// given the opposite state.
        /// </summary>
        public void ShowOptimized(ref List<MeshCombineObject> meshCombineObjects, bool showOptimized)
        {
            if (IsOptimized)
            {
                this.combinedObject.SetRenderState(showOptimized);
            }

            for (int i = 0; i < meshCombineObjects.Count; i++)
            {
                meshCombineObjects[i].SetRenderState(!showOptimized);
            }
        }

        /// <summary>
        /// Does nothing while a combined object exists. Otherwise, if batchOperation.Restart()
        /// returns true it only reverts; if false it queues the whole BatchOptimize again with the
        /// same list and callback. Returns true whenever it took the retry path.
        /// </summary>
        bool RetryBatching()
        {
            if (combinedObject != null) return false;

            if (batchOperation.Restart())
            {
                Revert(ref meshCombineObjects);
            }
            else
            {
                BatchOptimize(ref meshCombineObjects, onCombineComplete);
            }

            return true;
        }

        /// <summary>
        /// Affects the originals only when no combined object exists; while one exists, the
        /// originals keep their current render state.
        /// </summary>
        public void Show(ref List<MeshCombineObject> meshCombineObjects, bool show)
        {
            if (combinedObject != null)
            {
                this.combinedObject.SetRenderState(show);
            }
            else
            {
                for (int i = 0; i < meshCombineObjects.Count; i++)
                {
                    meshCombineObjects[i].SetRenderState(show);
                }
            }
        }
    }

    /// <summary>
    /// Builds the combined object with CombineHelper.CombineMixedMeshes.
    /// </summary>
    public class MultiMaterialCombiner : Combiner
    {
        public MultiMaterialCombiner(string name) : base(name)
        {
        }

        protected override MeshCombineObject CreateOptimizedCluster()
        {
            return CombineHelper.CombineMixedMeshes(ref meshCombineObjects, name);
        }
    }

    public class MultiMaterialPropertyCombiner : Combiner
    {
        public MultiMaterialPropertyCombiner(string name) : base(name)
        {
        }

        protected override MeshCombineObject CreateOptimizedCluster()
        {
            return CombineHelper.CombineMultipleMaterialsAndPropertyBlocks(ref meshCombineObjects, name);
        }
    }

    /// <summary>
    /// The only combiner that passes CombinedCreationState into its build.
    /// </summary>
    public class SingleMaterialCombiner : Combiner
    {
        public SingleMaterialCombiner(string name) : base(name)
        {
        }

        protected override MeshCombineObject CreateOptimizedCluster()
        {
            return CombineHelper.CombineSingleMaterialObjects(ref meshCombineObjects, name, CombinedCreationState);
        }
    }

    public class TransformCorrectionCombiner : Combiner
    {
        public TransformCorrectionCombiner(string name) : base(name)
        {
        }

        protected override MeshCombineObject CreateOptimizedCluster()
        {
            return CombineHelper.CombineMatrix(ref meshCombineObjects, name);
        }
    }

}
