/*
 * Sets up and routes runtime rendering optimizations for the hex map. Start registers the
 * component as the static instance and raises the batcher's parallel batch count until game
 * initialization completes, when LateInitialize restores the saved value. When the local game
 * late-starts, Initialize builds one optimization group per configured data entry, but only if
 * optimize is on and the game has a hex grid. AddDynamicObject then hands batch entities to the
 * first active group of the requested type. The private toggle methods show or hide features,
 * rivers, water and buildings across the grid, and do nothing until the groups exist.
 */
using System.Collections.Generic;
using UnityEngine;
using TerraScape.Map;
using TerraScape.Gameplay;

namespace TerraScape.Optimizations
{
    public class GameOptimizer : MonoBehaviour
    {
        #region InspectorVariables
        [Header("Optimization Settings")]
        [SerializeField] private bool optimize = false;

        [Header("Optimization Groups")]
        [SerializeField] private OptimizationGroupData[] optimizationGroupDatas = null;
        #endregion

        #region BaseVariables
        private HexGrid hexGrid = null;
        private bool initialzed = false;

        [Header("Toggles")]
        private bool enableDecals = true;
        private bool enableBuildings = true;
        private bool enableWater = true;
        private bool enableRivers = true;
        private bool enableFeature = true;
        private bool lastFeatureState = true;
        private List<IOptimizationGroup> optimizationGroups = new List<IOptimizationGroup>();
        private static GameOptimizer instance = null;
        public Transform Parent { get; private set; }

        private int defaultBatchOperations = 0;

        #endregion


        private void Start()
        {
            // Until this runs, AddDynamicObject has no instance and returns null.
            instance = this;
            // Saved so that LateInitialize can put the batcher back to its normal setting after
            // the oversized value below.
            defaultBatchOperations = Batcher.Instance.ParallelBatches;
            Batcher.Instance.ParallelBatches = 1000; //Somewhat guarantees all entiteis are created before processing the batch
            // Both handlers are attached to Game.currentGame here, so it must already exist when
            // Start runs; Initialize comes first and LateInitialize at completion.
            Game.currentGame.onLateStartLocalGame += Initialize;
            Game.currentGame.onGameInitializationComplete += LateInitialize;
        }

        private void OnDestroy()
        {
            // With optimize cleared, a later Initialize call from the still-subscribed event
            // builds no groups.
            optimize = false;
            StopAllCoroutines();
        }

        public void Initialize()
        {
            if (Game.currentGame != null)
            {
                // If optimize is off or the grid is missing, initialzed stays false and every
                // toggle method returns immediately.
                if (optimize)
                {
                    hexGrid = Game.currentGame.hexGrid;
                    if (hexGrid != null)
                    {
                        InitializeGroups();
                    }
                }
            }
        }

        private void LateInitialize()
        {
            Batcher.Instance.ParallelBatches = defaultBatchOperations;
        }

        private void InitializeGroups()
        {
            // Groups are appended in inspector order, and AddDynamicObject takes the first match,
            // so earlier entries win when types overlap; a second call appends another full set.
            for (int i = 0; i < optimizationGroupDatas.Length; i++)
            {
                optimizationGroups.Add(optimizationGroupDatas[i].CreateOptimizationGroup(this, hexGrid));
            }
            initialzed = true;
        }

        /// <summary>
        /// Example: with groups [A: type X, inactive] and [B: type X, active], asking for X returns
        /// B's cluster; if no group matches, or there is no instance, the result is null.
        /// </summary>
        public static IOptimizationCluster AddDynamicObject(BatchEntityHelper batchEntityHelper, OptimizationGroupType type)
        {
            if (instance != null)
            {
                for (int i = 0; i < instance.optimizationGroups.Count; i++)
                {
                    if (instance.optimizationGroups[i].IsType(type) && instance.optimizationGroups[i].IsActive)
                    {
                        return instance.optimizationGroups[i].AddObject(batchEntityHelper);
                    }
                }
                return null;
            }
            return null;
        }

        private void ToggleFeature()
        {
            if (!initialzed)
            {
                return;
            }

            // The loop runs only when enableFeature differs from the state applied last time, so
            // repeated calls with no change cost nothing.
            if (hexGrid != null && hexGrid.cells != null && enableFeature != lastFeatureState)
            {
                for (int i = 0; i < hexGrid.cells.Length; i++)
                {
                    if (hexGrid.cells[i].featureObject != null)
                    {
                        hexGrid.cells[i].featureObject.SetActive(enableFeature);
                    }
                }
                lastFeatureState = enableFeature;
            }
        }

        private void ToggleRivers()
        {
            if (!initialzed)
            {
                return;
            }

            // The first river cell stands in for all of them: if it already matches enableRivers,
            // the loop is skipped.
            if (hexGrid != null && hexGrid.RiverCells != null && hexGrid.RiverCells[0].gameObject.activeSelf == enableRivers)
            {
                return;
            }

            for (int i = 0; i < hexGrid.RiverCells.Count; i++)
            {
                hexGrid.RiverCells[i].gameObject.SetActive(enableRivers);
            }
        }

        private void ToggleWater()
        {
            if (!initialzed)
            {
                return;
            }

            //Water
            if (hexGrid != null && hexGrid.GetHexGridChunks != null && hexGrid.GetHexGridChunks[0].water.GetComponent<MeshRenderer>().enabled == enableWater)
            {
                return;
            }

            // Only chunk 0's renderer was compared above; null chunks are skipped here.
            for (int i = 0; i < hexGrid.GetHexGridChunks.Length; i++)
            {
                if (hexGrid.GetHexGridChunks[i] != null)
                {
                    hexGrid.GetHexGridChunks[i].water.GetComponent<MeshRenderer>().enabled = enableWater;
                }
            }
        }

        private void ToggleBuildings()
        {
            if (!initialzed)
            {
                return;
            }

            // The first building's placed object decides whether the whole list already has the
            // requested state.
            List<BuiltBuilding> builtBuildings = Game.currentGame.localPlayer.GetBuiltBuildings();

            if (builtBuildings != null && builtBuildings.Count > 0 && hexGrid.GetCell(builtBuildings[0].coordinates).placedBuilding.gameObject.activeSelf == enableBuildings)
            {
                return;
            }

            for (int i = 0; i < builtBuildings.Count; i++)
            {
                hexGrid.GetCell(builtBuildings[i].coordinates).placedBuilding.gameObject.SetActive(enableBuildings);
            }
        }
    }
}
