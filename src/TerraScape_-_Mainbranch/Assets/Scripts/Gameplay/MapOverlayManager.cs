/*
 * Keeps the MapOverlay components on this GameObject informed of hex cell changes, and places
 * registered screen-space elements over their world points. Setup waits for the game's
 * initialization event. It then caches the cameras, collects the overlays, optionally allocates
 * native arrays, subscribes to every cell's change events, creates the overlays and restores their
 * saved on/off states. Each cell event is routed only to overlays that report the matching
 * UpdateType. Elements live in a dense array indexed by their job index. While the camera moves,
 * they are projected either on the main thread or by a Burst parallel job that is scheduled in
 * Update and completed in LateUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using TerraScape.Settings;
using TerraScape.Map;
using UnityEngine;
using Unity.Collections;
using Unity.Burst;
using Unity.Jobs;

namespace TerraScape.Gameplay
{
    public class MapOverlayManager : MonoBehaviour
    {
        /// <summary>
        /// Identifies an overlay for lookup, and is the key saved next to each overlay's active
        /// state, so restoring matches saved entries by this value rather than by array order.
        /// </summary>
        public enum OverlayType
        {
            None,
            Grid,
            Resources,
            BuildingSpots,
            BuildingMode,
            Preview,
            Buildings,
            Cliffs
        }

        /// <summary>
        /// Each cell event maps to one value here; an overlay receives OnOverlayUpdate only for the
        /// values its HasUpdateType accepts, and OnAnyChange comes from the cells' late change
        /// event.
        /// </summary>
        public enum UpdateType
        {
            None,
            OnElevationUpdate,
            OnBuildingPlacementUpdate,
            OnFeatureUpdate,
            OnBlockerUpdate,
            OnChangeBiome,
            OnAnyChange
        }

        [SerializeField]
        RectTransform overlayButtonContainer;

        [SerializeField]
        RectTransform content;

        /// <summary>
        /// The margin is multiplied by Screen.height / 1080, so the default 20 becomes 40 pixels at
        /// a height of 2160 and about 13.3 at 720.
        /// </summary>
        [SerializeField, Tooltip("The offset applied when checking visibility and culling for screen space elements. This value is the base-line for 1080p and will be up or downscaled depending on the screen resolution.")]
        float screenCullingOffset = 20f;

        /// <summary>
        /// Read once, in InitialzeMultithreading during Initialize; changing it afterwards does not
        /// allocate or release the job arrays.
        /// </summary>
        [SerializeField, Tooltip("Enable/Disable screen space multithreading.")]
        bool useMultithreading;

        // overlays
        MapOverlay[] mapOverlays;

        // cached objects
        Camera mainCamera;
        HexMapCamera hexMapCamera;

        // multithreading
        bool multithreadingInitialized;

        // screen space
        static MapOverlayManager instance;
        /// <summary>
        /// Only the first count slots are live, and slot i holds the element whose job index is i;
        /// the same index addresses worldPositions and results, and capacity is fixed at
        /// maxElements.
        /// </summary>
        IOverlayElement[] screenSpaceElements = new IOverlayElement[maxElements];

        // Singleton
        public static MapOverlayManager Instance
        {
            get
            {
                // Falls back to a scene search when Awake has not run yet or the instance was
                // cleared in OnDestroy.
                if (instance == null)
                {
                    instance = FindObjectOfType<MapOverlayManager>();
                }

                return instance;
            }
        }

        #region Initialization

        private void Awake()
        {
            // The static Add/Remove/Update entry points read this field directly rather than
            // Instance, so they do nothing before Awake or after OnDestroy.
            instance = this;
        }

        private void Start()
        {
            // Setup needs the hex grid cells and the hex map camera, so it runs on the game's
            // completion event; Game.currentGame must already exist when Start runs.
            Game.currentGame.onGameInitializationComplete += Initialize;
        }

        private void OnDestroy()
        {
            // States are saved while the overlays still exist; the persistent native arrays are
            // then disposed, since they are not released automatically.
            SaveOverlayStates();
            TryDisposeJobArray();

            instance = null;

            GraphicSettings.onResolutionDependentCanvasScaleFactorChanged -= OnScaleFactorUpdate;
        }

        private void Initialize()
        {
            // Unsubscribing makes the setup one-shot, so a repeated completion event does not
            // subscribe every cell a second time.
            Game.currentGame.onGameInitializationComplete -= Initialize;

            hexMapCamera = HexMapCamera._hexMapCamera;
            mainCamera = Camera.main;

            mapOverlays = GetComponents<MapOverlay>();
            // The arrays are allocated before the overlays are created, so any element registered
            // during creation can write into worldPositions and results.
            InitialzeMultithreading();
            SetHexcellCallbacks();
            CreateOverlays();

            // Saved states are applied after CreateOverlays, so enable and disable act on overlays
            // that already exist.
            LoadOverlayStates();
            UpdateScaleFactor();

            GraphicSettings.onResolutionDependentCanvasScaleFactorChanged += OnScaleFactorUpdate;
        }

        private void CreateOverlays()
        {
            for (int i = 0; i < mapOverlays.Length; i++)
            {
                mapOverlays[i].CreateOverlay(transform.parent, overlayButtonContainer);
            }
        }
        #endregion

        #region Callbacks
        // setup callbacks
        private void SetHexcellCallbacks()
        {
            var cells = Game.currentGame.hexGrid.cells;

            for (int i = 0; i < cells.Length; i++)
            {
                cells[i].onElevationUpdate += OnElevationUpdate;
                cells[i].onBuildingPlacement += OnBuildingPlacementUpdate;
                // Merged building placements are treated as the same update type as normal
                // placements.
                cells[i].onMergedBuildingPlacement += OnBuildingPlacementUpdate;
                cells[i].onChangeFeature += OnFeatureUpdate;
                cells[i].onChangeBlocker += OnBlockerUpdate;
                cells[i].onChangeBiome += OnChangeBiome;
                cells[i].onAnyLateChange += OnAnyLateChange;
            }
        }

        private void OnAnyLateChange(HexCell hexCell)
        {
            // Each handler only tags the cell with its UpdateType; the filtering happens in
            // OnHexcellUpdate.
            OnHexcellUpdate(hexCell, UpdateType.OnAnyChange);
        }

        private void OnChangeBiome(HexCell hexCell)
        {
            OnHexcellUpdate(hexCell, UpdateType.OnChangeBiome);
        }

        private void OnElevationUpdate(HexCell hexCell)
        {
            OnHexcellUpdate(hexCell, UpdateType.OnElevationUpdate);
        }

        private void OnBuildingPlacementUpdate(HexCell hexCell)
        {
            OnHexcellUpdate(hexCell, UpdateType.OnBuildingPlacementUpdate);
        }

        private void OnFeatureUpdate(HexCell hexCell)
        {
            OnHexcellUpdate(hexCell, UpdateType.OnFeatureUpdate);
        }

        private void OnBlockerUpdate(HexCell hexCell)
        {
            OnHexcellUpdate(hexCell, UpdateType.OnBlockerUpdate);
        }

        private void OnHexcellUpdate(HexCell hexCell, UpdateType updateType)
        {
            // Every overlay is checked, and the loop stops at none, so several overlays can react
            // to one event.
            for (int i = 0; i < mapOverlays.Length; i++)
            {
                if (mapOverlays[i].HasUpdateType(updateType))
                {
                    mapOverlays[i].OnOverlayUpdate(hexCell);
                }
            }
        }
        #endregion

        #region Input
        public static void HideUI(bool state)
        {
            if (Instance == null)
            {
                return;
            }

            // Deactivating the GameObject also stops Update and LateUpdate, so no projection or
            // job completion happens while the UI is hidden.
            Instance.gameObject.SetActive(!state);
            Instance.HideOverlays(state);
        }

        public static void HideContent(bool state, bool hideOverlays)
        {
            if (Instance == null)
            {
                return;
            }

            Instance.content.gameObject.SetActive(!state);
            // The flag is passed inverted: hideOverlays true calls Hide(false) on each overlay,
            // and false calls Hide(true).
            Instance.HideOverlays(!hideOverlays);
        }

        public static void ToggleOverlay(OverlayType type)
        {
            if (Instance == null)
            {
                return;
            }

            Instance.ToggleOverlayByType(type);
        }
        #endregion

        #region Overlay Management
        public void ToggleOverlay(string name)
        {
            // Names that match no overlay are ignored without error.
            MapOverlay mapOverlay = GetMapOverlayByName(name);

            if (mapOverlay != null)
            {
                mapOverlay.ToggleOverlay();
            }
        }

        public void ToggleOverlayByType(OverlayType type)
        {
            MapOverlay mapOverlay = GetMapOverlayByType(type);

            if (mapOverlay != null)
            {
                mapOverlay.ToggleOverlay();
            }
        }

        public void SetOverlay(string name, bool state)
        {
            MapOverlay mapOverlay = GetMapOverlayByName(name);

            if (mapOverlay != null)
            {
                SetOverlayState(mapOverlay, state);
            }
        }

        public void SetOverlay(OverlayType type, bool state)
        {
            MapOverlay mapOverlay = GetMapOverlayByType(type);

            if (mapOverlay != null)
            {
                SetOverlayState(mapOverlay, state);
            }
        }

        /// <summary>
        /// Sets an explicit state instead of toggling, so passing the current state again calls the
        /// same enable or disable method again.
        /// </summary>
        public void SetOverlayState(MapOverlay mapOverlay, bool state)
        {
            if (state)
            {
                mapOverlay.OnOverlayEnable();
                return;
            }

            mapOverlay.OnOverlayDisable();
        }

        public MapOverlay GetMapOverlayByName(string name)
        {
            // Before Initialize fills mapOverlays, every lookup returns null; otherwise the first
            // overlay with a matching name wins.
            if (mapOverlays == null)
            {
                return null;
            }

            for (int i = 0; i < mapOverlays.Length; i++)
            {
                if (mapOverlays[i].GetOverlayName == name)
                {
                    return mapOverlays[i];
                }
            }

            return null;
        }

        public MapOverlay GetMapOverlayByType(OverlayType type)
        {
            if (mapOverlays == null)
            {
                return null;
            }

            for (int i = 0; i < mapOverlays.Length; i++)
            {
                if (mapOverlays[i].GetOverlayType == type)
                {
                    return mapOverlays[i];
                }
            }

            return null;
        }

        // Content manager is responsible +-(when UI is closed)
        private void HideOverlays(bool state)
        {
            if (mapOverlays == null)
            {
                return;
            }

            for (int i = 0; i < mapOverlays.Length; i++)
            {
                mapOverlays[i].Hide(state);
            }

            // When overlays are shown again, positions are recomputed at once, even if the camera
            // is still.
            if (!state)
            {
                OnUpdate(count > 0 && mainCamera != null);
            }
        }
        #endregion

        #region Overlay Safe/Restore
        private void SaveOverlayStates()
        {
            // One entry is added per overlay, in mapOverlays order, into two parallel lists that
            // share an index.
            MapOverlayData data = new MapOverlayData();

            for (int i = 0; i < mapOverlays.Length; i++)
            {
                data.AddMapOverlay(mapOverlays[i]);
            }

            CurrentSettings.SetCurrentOverlayStates(JsonUtility.ToJson(data));
        }

        private void LoadOverlayStates()
        {
            string json = CurrentSettings.ReadCurrentOverlayStates();

            // With nothing saved, the overlays keep whatever state CreateOverlays gave them.
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            MapOverlayData data = JsonUtility.FromJson<MapOverlayData>(json);

            for (int i = 0; i < mapOverlays.Length; i++)
            {
                // Overlays whose type has no saved entry are left untouched.
                data.SetMapOverlayState(mapOverlays[i]);
            }
        }

        /// <summary>
        /// JsonUtility writes the private [SerializeField] lists and stores enums as integers; for
        /// example, Grid active and Resources inactive produce overlayTypes [1, 2] and
        /// overlayStates [1, 0].
        /// </summary>
        [System.Serializable]
        private class MapOverlayData
        {
            [SerializeField]
            List<OverlayType> overlayTypes = new List<OverlayType>();

            [SerializeField]
            List<int> overlayStates = new List<int>();

            public List<OverlayType> GetOverlayTypes => overlayTypes;
            public List<int> GetOverlayStates => overlayStates;

            public void AddMapOverlay(MapOverlay mapOverlay)
            {
                overlayTypes.Add(mapOverlay.GetOverlayType);
                overlayStates.Add(mapOverlay.IsActive ? 1 : 0);
            }

            public void SetMapOverlayState(MapOverlay mapOverlay)
            {
                // If a type appears twice, its first entry is used.
                var index = GetIndexByType(mapOverlay.GetOverlayType);

                if (index == -1)
                {
                    return;
                }

                // Only the value 1 enables the overlay; any other stored value disables it.
                var state = overlayStates[index] == 1 ? true : false;
                if (state)
                {
                    mapOverlay.OnOverlayEnable();
                    return;
                }

                mapOverlay.OnOverlayDisable();
            }

            private int GetIndexByType(OverlayType type)
            {
                for (int i = 0; i < overlayTypes.Count; i++)
                {
                    if (overlayTypes[i] == type)
                    {
                        return i;
                    }
                }

                return -1;
            }
        }
        #endregion

        // ===== Screen Space =====
        public static void AddScreenSpaceElement(IOverlayElement overlayElement)
        {
            if (instance == null)
            {
                return;
            }

            instance.InternalAddScreenSpaceElement(overlayElement);
        }

        public static void RemoveScreenSpaceElement(IOverlayElement overlayElement)
        {
            if (instance == null)
            {
                return;
            }

            instance.InternalRemoveScreenSpaceElement(overlayElement);
        }

        public static void UpdateScreenSpaceElement(IOverlayElement overlayElement)
        {
            if (instance == null)
            {
                return;
            }

            instance.InternalUpdateScreenSpaceElement(overlayElement);
        }

        private void InternalUpdateScreenSpaceElement(IOverlayElement overlayElement)
        {
            // A scheduled job may still be reading worldPositions, and Unity's safety checks
            // reject main-thread writes to a NativeArray that a job is using, so the job is
            // finished first.
            if (multithreadingInitialized)
            {
                jobHandle.Complete();
                worldPositions[overlayElement.GetJobIndex()] = overlayElement.GetWorldPosition();
            }

            // While the camera moves, the per-frame pass in Update positions the element instead.
            if (!hexMapCamera.IsMoving)
            {
                SetScreenSpacePosition(overlayElement);
            }
        }

        // store the screen space elements in an array that will be passed to the job
        private void InternalAddScreenSpaceElement(IOverlayElement overlayElement)
        {
            // A non-negative job index means the element is already registered, so a second Add is
            // ignored; new elements must start with a negative index.
            if (overlayElement.GetJobIndex() >= 0)
            {
                return;
            }

            // The element takes the next free slot: with 3 registered, it goes to slot 3 and count
            // becomes 4.
            screenSpaceElements[count] = overlayElement;
            overlayElement.SetJobIndex(count);
            InternalUpdateScreenSpaceElement(overlayElement);

            if (multithreadingInitialized)
            {
                // Seeding results with a main-thread projection gives
                // UpdateScreenSpacePositionWithResult a valid value for this slot before any job
                // has processed it.
                worldPositions[count] = overlayElement.GetWorldPosition();
                results[count] = mainCamera.WorldToScreenPoint(worldPositions[count]);
            }

            count += 1;
        }

        private void InternalRemoveScreenSpaceElement(IOverlayElement overlayElement)
        {
            int index = overlayElement.GetJobIndex();
            if (index < 0)
            {
                return;
            }

            // Swap-remove keeps the live range dense: with count 5, removing index 1 makes count 4
            // and moves the element at slot 4 into slot 1 with job index 1, while removing index 4
            // only shrinks the count.
            count--;

            overlayElement.SetJobIndex(-1);
            if (index < count)
            {
                screenSpaceElements[index] = screenSpaceElements[count];
                screenSpaceElements[index].SetJobIndex(index);

                if (multithreadingInitialized)
                {
                    // The job is finished before its arrays are rearranged, so the moved slot
                    // copies final values.
                    jobHandle.Complete();
                    worldPositions[index] = worldPositions[count];
                    results[index] = results[count];
                }
            }
        }
        // ========================


        private void Update()
        {
            // Per-frame projection runs only while the camera moves; when it is still, positions
            // change through TryUpdateScreenSpacePositions, the per-element update path, unhiding
            // or a scale factor change.
            OnUpdate(count > 0 && hexMapCamera.IsMoving && mainCamera != null);
        }

        private void LateUpdate()
        {
            // Completing here lets the job from this frame's Update run on worker threads until
            // LateUpdate, and the results are applied in the same frame.
            if (scheduledJob)
            {
                jobHandle.Complete();
                UpdateScreenSpacePositionWithResult();

                scheduledJob = false;
            }
        }

        /// <summary>
        /// On the threaded path, positions are applied in the LateUpdate after the job is
        /// scheduled; otherwise the elements are projected synchronously here.
        /// </summary>
        protected virtual void OnUpdate(bool state = true)
        {
            if (!state)
            {
                return;
            }

            if (multithreadingInitialized)
            {
                CreateAndScheduleJob();
                return;
            }

            UpdateScreenSpacePositions();
        }

        private void OnScaleFactorUpdate(float scaleFactor)
        {
            StartCoroutine(OnScaleFactorUpdateCoroutine());
        }

        /// <summary>
        /// recalculation for screenspace values
        /// the resolution can change upon application startup, which is why we need to recalculate
        /// it at the next frame
        /// </summary>
        private void UpdateScaleFactor()
        {
            StartCoroutine(OnScaleFactorUpdateCoroutine());
        }

        private IEnumerator OnScaleFactorUpdateCoroutine()
        {
            // When the job path is active, the job scheduled after this yield is completed and
            // applied in the next frame's LateUpdate.
            yield return new WaitForEndOfFrame();

            OnUpdate(count > 0 && mainCamera != null);
        }

        public void TryUpdateScreenSpacePositions()
        {
            // It is skipped while the camera moves, because Update already projects every frame
            // then.
            if (count > 0 &&
                !hexMapCamera.IsMoving &&
                mainCamera != null)
            {
                UpdateScreenSpacePositions();
            }
        }

        // screen space
        private void UpdateScreenSpacePositions()
        {
            Vector4 screenValues = GetScreenValues();

            for (int i = 0; i < count; i++)
            {
                // Elements whose canvas is inactive are neither shown nor hidden, so they keep
                // their previous visibility and position.
                if (!screenSpaceElements[i].IsCanvasActive)
                {
                    continue;
                }

                Vector3 screenSpacePosition = GetScreenSpacePosition(screenSpaceElements[i].GetWorldPosition());
                if (IsElementVisible(screenSpacePosition, screenValues.x, screenValues.y, screenValues.z, screenValues.w))
                {
                    screenSpaceElements[i].Show(true);
                    screenSpaceElements[i].SetPosition(screenSpacePosition);
                }
                else
                {
                    screenSpaceElements[i].Show(false);
                }
            }
        }

        private void UpdateScreenSpacePositionWithResult()
        {
            Vector4 screenValues = GetScreenValues();

            for (int i = 0; i < count; i++)
            {
                if (!screenSpaceElements[i].IsCanvasActive)
                {
                    continue;
                }

                // Relies on results[i] matching slot i, which the swap-remove and the completed
                // job keep true.
                if (IsElementVisible(results[i], screenValues.x, screenValues.y, screenValues.z, screenValues.w))
                {
                    screenSpaceElements[i].Show(true);
                    screenSpaceElements[i].SetPosition(results[i]);
                }
                else
                {
                    screenSpaceElements[i].Show(false);
                }
            }
        }

        /// <summary>
        /// Bounds are strict, so a point lying exactly on the margin counts as hidden; the
        /// parameters follow the x, y, z, w order of GetScreenValues.
        /// </summary>
        bool IsElementVisible(Vector3 screenSpacePosition, float minWidth, float minHeight, float maxWidth, float maxHeight)
        {
            var screenSpaceX = screenSpacePosition.x;
            var screenSpaceY = screenSpacePosition.y;

            if (screenSpaceX > minWidth &&
                screenSpaceX < maxWidth &&
                screenSpaceY > minHeight &&
                screenSpaceY < maxHeight)
            {
                return true;
            }

            return false;
        }

        Vector4 GetScreenValues()
        {
            // At 1920x1080 with an offset of 20, the bounds are (-20, -20, 1940, 1100), so
            // elements just past the edge stay shown.
            var baseScreenHeight = Screen.height / 1080f;
            var cullingOffset = screenCullingOffset * baseScreenHeight;

            var minScreenWidth = -cullingOffset;
            var minScreenHeight = -cullingOffset;
            var maxScreenWidth = Screen.width + cullingOffset;
            var maxScreenHeight = Screen.height + cullingOffset;

            return new Vector4(minScreenWidth, minScreenHeight, maxScreenWidth, maxScreenHeight);
        }

        protected virtual void SetScreenSpacePosition(IOverlayElement overlayElement)
        {
            overlayElement.SetPosition(GetScreenSpacePosition(overlayElement.GetWorldPosition()));
        }

        // get the screen space position from the camera
        protected Vector3 GetScreenSpacePosition(Vector3 worldPosition)
        {
            // WorldToScreenPoint returns camera depth in z, while the job path stores the world z;
            // only x and y are used for culling.
            return mainCamera.WorldToScreenPoint(worldPosition);
        }


        #region Multithreading
        /// <summary>
        /// Fixed capacity shared by screenSpaceElements and both native arrays; count is the number
        /// of live elements in each.
        /// </summary>
        const int maxElements = 3600;
        int count;

        NativeArray<Vector3> worldPositions;
        NativeArray<Vector3> results;
        JobHandle jobHandle;
        bool scheduledJob;

        private void InitialzeMultithreading()
        {
            if(!useMultithreading)
            {
                return;
            }

            // Persistent allocation keeps the arrays alive across frames until TryDisposeJobArray.
            worldPositions = new NativeArray<Vector3>(maxElements, Allocator.Persistent);
            results = new NativeArray<Vector3>(maxElements, Allocator.Persistent);
            multithreadingInitialized = true;
        }

        /// <summary>
        /// create a job to be executed on a job thread
        /// job will be completed on next late update
        /// </summary>
        protected virtual void CreateAndScheduleJob()
        {
            // Completing the previous handle first means that when Update and the scale coroutine
            // both schedule in one frame, the earlier job finishes before the arrays are reused.
            jobHandle.Complete();
            // The combined matrix maps world points to clip space; the pixel size comes from the
            // camera rather than Screen.
            ScreenSpaceJob job = new ScreenSpaceJob()
            {
                mat = mainCamera.projectionMatrix * mainCamera.worldToCameraMatrix,
                width = mainCamera.pixelWidth,
                height = mainCamera.pixelHeight,
                worldPositions = worldPositions,
                results = results
            };

            // Only the first count indices are processed, in batches of 64 per worker: a count of
            // 200 gives four batches, the last holding 8.
            jobHandle = job.Schedule(count, 64, default);
            scheduledJob = true;
        }

        // burst job
        [BurstCompile]
        public struct ScreenSpaceJob : IJobParallelFor
        {
            public Matrix4x4 mat;
            public float width;
            public float height;

            public NativeArray<Vector3> worldPositions;
            public NativeArray<Vector3> results;

            // account for perspective dividing
            public void Execute(int index)
            {
                // The point is extended to w = 1 so the translation in the view and projection
                // matrices applies.
                Vector4 pos = mat * new Vector4(worldPositions[index].x, worldPositions[index].y, worldPositions[index].z, 1f);

                // A zero w would divide by zero, so the result is the zero vector.
                if (pos.w == 0f)
                {
                    results[index] = Vector3.zero;
                    return;
                }

                // convert to screen space
                // x / w + 1 :: divide by w to ensure that closer objects are bigger and further objects are smaller
                pos.x = (pos.x / pos.w + 1f) * 0.5f * width;
                // Clip coordinates divided by w range from -1 to 1 and map onto 0 to size: with a
                // width of 1920, x/w = 0.5 gives 1.5 * 0.5 * 1920 = 1440, and with a height of
                // 1080, y/w = -0.5 gives 270.
                pos.y = (pos.y / pos.w + 1f) * 0.5f * height;
                // The z component carries the world z unchanged, not a depth.
                results[index] = new Vector3(pos.x, pos.y, worldPositions[index].z);
            }
        }

        private void TryDisposeJobArray()
        {
            // Disposes only what InitialzeMultithreading allocated, and the IsCreated checks skip
            // arrays that were never created or are already released.
            if(!multithreadingInitialized)
            {
                return;
            }

            if (results.IsCreated)
            {
                results.Dispose();
            }

            if (worldPositions.IsCreated)
            {
                worldPositions.Dispose();
            }
        }
        #endregion

        // ===================== reference =====================
        private Vector3 ManualWorldToScreenPoint(Vector3 wordlPosition)
        {
            // Main-thread form of the same projection ScreenSpaceJob performs, using the same
            // matrix, pixel size, w guard and world z.
            Vector4 pos = mainCamera.projectionMatrix * mainCamera.worldToCameraMatrix * new Vector4(wordlPosition.x, wordlPosition.y, wordlPosition.z, 1f);

            if (pos.w == 0f)
            {
                return Vector3.zero;
            }

            pos.x = (pos.x / pos.w + 1f) * 0.5f * mainCamera.pixelWidth;
            pos.y = (pos.y / pos.w + 1f) * 0.5f * mainCamera.pixelHeight;
            return new Vector3(pos.x, pos.y, wordlPosition.z);
        }
        // ===================================================
    }
}
