/*
 * Collects mesh objects, either from a HexCell's props filtered by optimization group type or from
 * callers, and has CombineHelper merge them into one combined object using the selected method. It
 * then toggles visibility between the originals and the combined result. Re-optimization runs as a
 * coroutine batch: five fixed-update waits, a clean-up or regather step, then Optimize.
 * IsOptimizing blocks overlapping runs, and HasToGatherData marks that props changed so the list
 * must be rebuilt. A combine that yields null restarts or recreates the batch. Clusters built from
 * a HexCell can subscribe to its preview and prop-change events, and RemoveCallbacks detaches
 * them.
 */
using TerraScape.Map;
using UnityEngine;
using System.Collections.Generic;

namespace TerraScape.Optimizations
{
    [System.Serializable]
    public class OptimizedMeshCombineCluster : OptimizedObjectCluster
    {
        /// <summary>
        /// Source objects for the main combine; the nested list is combined separately, and only
        /// for static clusters with at least two nested entries.
        /// </summary>
        protected List<MeshCombineObject> meshCombineObjects = new List<MeshCombineObject>();
        protected List<MeshCombineObject> nestedMeshCombineObjects = new List<MeshCombineObject>();

        /// <summary>
        /// The combined result. It is null until a combine succeeds and again after Revert, and
        /// while set the visibility methods act on it instead of on the originals.
        /// </summary>
        protected MeshCombineObject cluster;
        private MeshCombineObject nestedCluster;
        BatchOperation batchOperation;

        protected string name = string.Empty;
        public string GetName => name;
        public bool ContainsMixedMeshes { get; set; }
        public bool IsStatic { get; set; }
        public bool IsOptimizing { get; protected set; }

        public bool HasToGatherData { get; protected set; }

        public CombineMethodType CombineMethod { get; set; }
        public Transform ClusterParent { get; set; }
        public OptimizedMeshCombineCluster() { }
        public OptimizedMeshCombineCluster(GameObject rootObject)
        {
            CombineMethod = CombineMethodType.FastSingleMaterial;
            this.rootObject = rootObject;
        }
        /// <summary>
        /// Passing true reads the root's HexCell immediately, so the root object must carry a
        /// HexCell component.
        /// </summary>
        public OptimizedMeshCombineCluster(GameOptimizer gameOptimizer, GameObject rootObject, OptimizationGroupType optimizationGroupType, bool initialize)
        {
            CombineMethod = CombineMethodType.FastSingleMaterial;
            this.gameOptimizer = gameOptimizer;
            this.rootObject = rootObject;
            this.OptimizationGroupType = optimizationGroupType;
            if (initialize)
            {
                GetData();
            }
        }
        private void GetData()
        {
            var hexCell = GetRootObject.GetComponent<HexCell>();
            this.name = this.OptimizationGroupType.ToString() + " Cluster: " + hexCell.name;
            GetMeshCombineObjects(hexCell);
            if (!IsStatic)
            {
                AddCallbacks(hexCell);
            }
        }
        /// <summary>
        /// Appends without clearing; BatchCleanUp clears the list before calling this again. With
        /// fewer than two objects the cluster is marked empty, and Optimize then returns without
        /// combining.
        /// </summary>
        void GetMeshCombineObjects(TerraScape.Map.HexCell hexCell)
        {
            IsEmpty = false;
            for (int j = 0; j < hexCell.props.Count; j++)
            {
                if (hexCell.props[j] == null)
                    continue;
                var batchEntityHelper = hexCell.props[j].GetComponent<BatchEntityHelper>();
                if (batchEntityHelper != null && batchEntityHelper.HasValidObjects() && batchEntityHelper.IsType(OptimizationGroupType))
                {
                    AddMeshCombineObjectRange(batchEntityHelper.MeshCombineObjects);
                }
            }
            if (meshCombineObjects.Count < 2)
                IsEmpty = true;
        }
        public List<MeshCombineObject> GetMeshCombineObjects()
        {
            return meshCombineObjects;
        }
        public List<MeshCombineObject> GetNestedMeshCombineObjects()
        {
            return nestedMeshCombineObjects;
        }

        public void AddMeshCombineObject(MeshCombineObject meshCombineObject)
        {
            meshCombineObjects.Add(meshCombineObject);
        }
        public void AddMeshCombineObjectRange(List<MeshCombineObject> meshCombineObjects)
        {
            this.meshCombineObjects.AddRange(meshCombineObjects);
        }
        public void AddNestedMeshCombineObjects(List<MeshCombineObject> range)
        {
            nestedMeshCombineObjects.AddRange(range);
        }
        /// <summary>
        /// Walks backward so RemoveAt does not skip entries. Each entry equal to any item in range
        /// is removed, duplicates included.
        /// </summary>
        public void RemoveMeshCombineObejcts(List<MeshCombineObject> range)
        {
            for (int i = meshCombineObjects.Count - 1; i >= 0; i--)
            {
                for (int j = 0; j < range.Count; j++)
                {
                    if (meshCombineObjects[i].Equals(range[j]))
                    {
                        meshCombineObjects.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// When a combined object exists, only its GameObject is toggled. Otherwise the originals'
        /// renderers are toggled, skipping null entries.
        /// </summary>
        public void SetMeshRenderer(bool state)
        {
            if (cluster != null)
            {
                if (cluster.GameObject.activeSelf != state)
                {
                    cluster.GameObject.SetActive(state);
                }
                return;
            }
            for (int i = 0; i < meshCombineObjects.Count; i++)
            {
                if (meshCombineObjects[i] != null && meshCombineObjects[i].MeshRenderer.enabled != state)
                {
                    meshCombineObjects[i].MeshRenderer.enabled = state;
                }
            }
        }
        /// <summary>
        /// Unlike SetMeshRenderer, this toggles the combined renderer rather than its GameObject,
        /// and it does not skip null entries in the list.
        /// </summary>
        public override void SetActiveState(bool state)
        {
            if (cluster != null)
            {
                cluster.MeshRenderer.enabled = state;
                return;
            }
            for (int i = 0; i < meshCombineObjects.Count; i++)
            {
                meshCombineObjects[i].MeshRenderer.enabled = state;
            }
        }
        /// <summary>
        /// Does nothing until optimized. Showing the combined object disables every original
        /// renderer, and hiding it enables them again.
        /// </summary>
        public override void ShowOptimized(bool showOptimized)
        {
            if (!IsOptimized)
                return;
            if (cluster != null && cluster.GameObject != null)
            {
                cluster.GameObject.SetActive(showOptimized);
            }
            for (int i = 0; i < meshCombineObjects.Count; i++)
            {
                if (meshCombineObjects[i].MeshRenderer != null)
                    meshCombineObjects[i].MeshRenderer.enabled = !showOptimized;
            }
        }
        public virtual void OnPreviewChange(HexCell hexCell, bool showOptimized)
        {
            ShowOptimized(showOptimized);
        }
        /// <summary>
        /// Ignored while a run is pending; the existing list is reused, with no regather.
        /// </summary>
        public virtual void StartReOptimization(HexCell hexCell)
        {
            if (IsOptimizing)
                return;
            CreateBatchOperation();
        }
        /// <summary>
        /// Ignored while a run is pending; otherwise the list is re-read from the hex cell before
        /// the next combine.
        /// </summary>
        public virtual void OnChangeProps(HexCell hexCell)
        {
            if (IsOptimizing)
                return;
            HasToGatherData = true;
            CreateBatchOperation();
        }
        private void AddCallbacks(HexCell hexCell)
        {
            hexCell.onPreview += OnPreviewChange;
            hexCell.onChangeProps += OnChangeProps;
        }
        public void RemoveCallbacks()
        {
            if (rootObject == null || IsStatic)
                return;
            var hexCell = GetRootObject.GetComponent<HexCell>();
            hexCell.onPreview -= OnPreviewChange;
            hexCell.onChangeProps -= OnChangeProps;
        }
        /// <summary>
        /// IsOptimizing is set before anything else so triggers arriving during the waits are
        /// dropped. Revert puts the originals back on screen while the queued steps run, each on
        /// its own fixed update.
        /// </summary>
        private void CreateBatchOperation()
        {
            IsOptimizing = true;

            Revert();
            batchOperation = new BatchOperation(new List<BatchTask> { new WaitForFixedUpdateBatchTask(),
                 new WaitForFixedUpdateBatchTask(),
                 new WaitForFixedUpdateBatchTask(),
                 new WaitForFixedUpdateBatchTask(),
                 new WaitForFixedUpdateBatchTask(),
                 new BatchBasicTask(BatchCleanUp, BatchOperation.BatchTaskType.WaitForFixedUpdate),
                new BatchBasicTask(BatchOptimize, BatchOperation.BatchTaskType.WaitForFixedUpdate) }, null, BatchOperation.BatchOperationExecutionType.Coroutine);
            Batcher.AddBatchOperation(batchOperation);
        }
        /// <summary>
        /// A regather rebuilds the list from the root HexCell, which also refreshes IsEmpty.
        /// Otherwise only null or invalid entries are pruned.
        /// </summary>
        private void BatchCleanUp()
        {
            if (HasToGatherData)
            {
                this.meshCombineObjects.Clear();
                GetMeshCombineObjects(rootObject.GetComponent<HexCell>());
            }
            else
                CleanUp();
        }
        private void BatchOptimize()
        {
            if (HasToGatherData)
            {
                TryRemove();
            }
            Optimize();
        }
        /// <summary>
        /// On an empty cluster IsOptimizing is cleared so a later trigger can start a new run.
        /// Flags are set only after RetryBatching confirms the combine produced something.
        /// </summary>
        public override void Optimize()
        {
            if (IsEmpty)
            {
                IsOptimizing = false;
                return;
            }

            CreateOptimizedCluster();

            if (RetryBatching())
                return;
            ParentCluster();

            IsOptimized = true;
            HasToGatherData = false;
            IsOptimizing = false;
        }
        /// <summary>
        /// Assigns cluster only for the three listed methods; any other value leaves the previous
        /// reference untouched.
        /// </summary>
        void CreateOptimizedCluster()
        {
            if (CombineMethod == CombineMethodType.SubMeshCombine)
                cluster = CombineHelper.CombineMixedMeshes(this);
            else if (CombineMethod == CombineMethodType.FastSingleMaterial)
            {
                cluster = CombineHelper.CombineMeshCluster(this);
            }
            else if (CombineMethod == CombineMethodType.TransformCorrectionCombine)
            {
                cluster = CombineHelper.CombineMatrix(ref meshCombineObjects, GetName);
            }
            if (IsStatic && nestedMeshCombineObjects.Count >= 2)
                nestedCluster = CombineHelper.CombineNestedMeshCluster(this);
        }
        /// <summary>
        /// A null cluster means the combine failed. IsOptimizing stays true so triggers keep being
        /// ignored while the retry is pending. If the current operation can restart, it reruns
        /// after a Revert; otherwise a fresh operation is queued. Returning true stops Optimize
        /// from marking success.
        /// </summary>
        bool RetryBatching()
        {
            if (cluster == null)
            {
                IsOptimized = false;
                HasToGatherData = false;
                IsOptimizing = true;
                if (batchOperation.Restart())
                {
                    Debug.LogWarning("Restarting Batch Operation after previous fail");
                    Revert();
                }
                else
                {
                    Debug.LogWarning("Creating new Batch Operation after previous fail");
                    CreateBatchOperation();
                }
                return true;
            }
            return false;
        }
        void ParentCluster()
        {
        }
        /// <summary>
        /// Backward loop so removals do not shift unvisited indexes.
        /// </summary>
        public override void CleanUp()
        {
            for (int i = meshCombineObjects.Count - 1; i >= 0; i--)
            {
                if (meshCombineObjects[i] == null || !meshCombineObjects[i].IsValid())
                    meshCombineObjects.RemoveAt(i);
            }
            TryRemove();
        }
        public void TryRemove()
        {
        }

        /// <summary>
        /// Acts only when optimized. It re-enables the original renderers before destroying the
        /// combined GameObject, so the cell keeps visible meshes throughout.
        /// </summary>
        public override void Revert()
        {
            if (IsOptimized)
            {
                ShowOptimized(false);
                if (cluster != null && cluster.GameObject != null)
                {
                    GameObject.Destroy(cluster.GameObject);
                    cluster = null;
                }
                IsOptimized = false;
            }
        }
    }
}
