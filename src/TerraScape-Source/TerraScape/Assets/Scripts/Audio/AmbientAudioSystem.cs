/*
 * Drives the map's ambient audio on ticks from the Tick System rather than every frame. Once the
 * game finishes initializing, it caches the camera and builds a flag table over every grid cell.
 * It then initializes the child AmbientFeature components, starts the looping sound of the layer
 * that matches the camera height, and only then subscribes OnUpdate. On each tick it swaps layers
 * when the camera stick height crosses a layer range and raycasts from the viewport centre to find
 * the centre hex cell. When that cell changes it rebuilds the sampled area, which features read
 * through CurrentCells, PreviousCells and IsOnSampledArea.
 */
using MyBox;
using System.Collections.Generic;
using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.TickSystem;
using UnityEngine;

namespace TerraScape.Audio
{
    public class AmbientAudioSystem : MonoBehaviour
    {
        [Header("General")]
        [SerializeField] private bool isActive = true;
        /// <summary>
        /// Resolved to a CustomTick in InitialzeUpdate. Its ticks per second also set
        /// GetUpdateTime, which features use as their time step per tick.
        /// </summary>
        [SerializeField, Tooltip("Set the update routine that will be used, needs to be set up on the Tick System itself.")] private TickType tickType = TickType.Type1;

        [Header("Layers")]
        [SerializeField, Tooltip("Used for biomes. Not the medium and far layer!")] private bool use3DAmbient = true;
        [SerializeField] private AudioChannel audioChannel = AudioChannel.Ambient;
        /// <summary>
        /// Selects layer 10 only, so both centre raycasts hit only colliders on that layer.
        /// </summary>
        [SerializeField] private LayerMask layerMask = 1 << 10;
        [SerializeField] private float layerFadeTime = 1.0f;
        /// <summary>
        /// Element 0 is also the fallback when no layer's range contains the camera height, so the
        /// array must not be empty.
        /// </summary>
        [Tooltip("Should be ordered by close -> far, because first match the camera is below will be used as the active layer. The close layer is currently reserved for all the ambient features"), SerializeField] private AmbientLayer[] ambientLayers;
        [SerializeField] private float volumeMultiplier = 1.0f;

        [Header("Experimental")]
        [SerializeField] private bool useAdaptiveAudioListener = false;
        [SerializeField] private TickType adaptiveAudiolistenerTickType;

        [Header("Debug")]
        [SerializeField, Tooltip("Activates and shows an area of all sampled cells, when the camera is on the close layer.")] private bool debug = false;
        [SerializeField, ConditionalField(nameof(debug))] private GameObject raycastHelperObjectPrefab = null;
        [SerializeField, ConditionalField(nameof(debug))] private float debug_Y_Offset = 0.0f;

        /// <summary>
        /// Set in Awake, and the last writer wins. The static SetFeatureState and IsOnSampledArea
        /// both read through it.
        /// </summary>
        private static AmbientAudioSystem instance;
        private List<GameObject> debugCellHighlights = new List<GameObject>();

        /// <summary>
        /// Maps each grid cell to whether it lies in the current sampled area. Every cell is
        /// preloaded as false, so lookups of cells outside the area return false without growing
        /// the table.
        /// </summary>
        private Dictionary<HexCell, bool> currentCellsTable = new Dictionary<HexCell, bool>();
        private List<HexCell> currentCells = new List<HexCell>();
        /// <summary>
        /// After a rebuild this holds the area from before the move. It is the former currentCells
        /// list object itself, not a copy.
        /// </summary>
        private List<HexCell> previousCells = new List<HexCell>();

        private AudioSource ambientSource;
        private AmbientLayer currentAmbientLayer;
        private HexCell currentCenterHexCell;
        private Camera mainCamera;
        private CustomTick tickInstance;
        private Transform hexMapCameraStick;
        private Transform adapativeAudioListener;

        private List<AmbientFeature> ambientFeatures = new List<AmbientFeature>();

        public static AmbientAudioSystem Instance => instance;
        public float VolumeMul => volumeMultiplier;
        public HexCell GetCurrentCenterCell => currentCenterHexCell;
        public List<HexCell> CurrentCells => currentCells;
        public List<HexCell> PreviousCells => previousCells;
        public AudioSource AmbientSource { get => ambientSource; set => ambientSource = value; }
        public AmbientLayer CurrentAmbientLayer => currentAmbientLayer;
        /// <summary>
        /// Seconds per tick: for example, 10 ticks per second gives 0.1. Only valid after
        /// InitialzeUpdate has assigned tickInstance.
        /// </summary>
        public float GetUpdateTime => 1.0f / tickInstance.GetTicksPerSec;
        public bool DebugMode => debug;
        public System.Action onInitializationComplete;
        /// <summary>
        /// True when the centre ray hit nothing on layerMask. It stays false when something was hit
        /// but no grid cell lies there.
        /// </summary>
        public bool NothingHit { get; private set; }

        public bool IsOnSampledArea(HexCell hexCell)
        {
            // Reads the singleton's table rather than this object's. Cells missing from the table
            // count as outside the area.
            if (Instance.currentCellsTable.TryGetValue(hexCell, out bool value))
            {
                return value;
            }
            return false;
        }

        public static void SetFeatureState(AmbientFeature.FeatureType featureType, bool state)
        {
            // Changes only the first feature of the given type, and a type with no feature is
            // ignored.
            AmbientFeature feature = instance.ambientFeatures.Find((AmbientFeature x) => x.GetFeatureType == featureType);
            if (feature != null)
            {
                feature.Enabled = state;
            }
        }
        public bool IsActive { get => isActive; set => isActive = value; }
        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            // tickInstance is set only at the end of LateInitialize, so the layer and feature
            // sounds are torn down only for a system that reached ticking.
            if (tickInstance != null)
            {
                tickInstance.onTick -= OnUpdate;
                StopLayerSound(0.0f);
                ambientFeatures.ForEach(x => x.StopAllSounds());
            }

            if (TimeTickSystem.Instance != null)
            {
                TimeTickSystem.Instance.Remove(adaptiveAudiolistenerTickType, OnUpdateAudiolistener);
            }
        }

        public void Initialize()
        {
            // Setup is deferred to this event because LateInitialize reads the grid, the camera
            // and the tick system.
            Game.currentGame.onGameInitializationComplete += LateInitialize;
        }

        private void LateInitialize()
        {
            // Order matters. The camera stick must be cached before the layer is chosen by its
            // height, features must be initialized before ticks reach them, and the tick
            // subscription comes last so OnUpdate never sees half-built state.
            InitializeCamera();
            InitializeHexcellTable();
            InitializeFeatures();
            InitializeAmbientLayer();
            InitializeAudioListener();
            InitialzeUpdate();

            onInitializationComplete?.Invoke();
        }

        private void InitializeAmbientLayer()
        {
            currentAmbientLayer = GetCurrentAmbientLayer();
            StartLayerSound();
        }

        private void InitialzeUpdate()
        {
            tickInstance = TimeTickSystem.Instance.GetCustomTickByType(tickType);
            tickInstance.onTick += OnUpdate;
        }

        private void InitializeCamera()
        {
            hexMapCameraStick = HexMapCamera._hexMapCamera.GetStick;
            mainCamera = Camera.main;
        }

        private void InitializeFeatures()
        {
            ambientFeatures = GetComponentsInChildren<AmbientFeature>().ToList();
            ambientFeatures.ForEach(x => x.Initialize(this));
        }

        private void InitializeHexcellTable()
        {
            Game.currentGame.onGameInitializationComplete -= InitializeHexcellTable;

            var cells = Game.currentGame.hexGrid.cells;
            for (int i = 0; i < cells.Length; i++)
            {
                // Dictionary.Add throws on a key that is already present, so this table is built
                // once per system.
                currentCellsTable.Add(cells[i], false);
            }
        }

        private void OnUpdate()
        {
            if (!isActive)
            {
                // Fades the layer loop out once. StopLayerSound clears ambientSource, so later
                // inactive ticks do nothing here, and feature sounds are left as they are.
                if (ambientSource != null)
                {
                    StopLayerSound(layerFadeTime);
                }
                return;
            }

            UpdateAmbientLayer();
            UpdateAmbientFeatures();

            if (debug)
            {
                ShowDebugArea();
            }
        }

        private float GetCameraHeight()
        {
            // The height comes from the camera stick, not the camera. It is 0 until
            // InitializeCamera has cached the stick.
            if (hexMapCameraStick != null)
            {
                return hexMapCameraStick.position.y;
            }
            return 0.0f;
        }

        public AmbientFeature GetAmbientFeatureByType(AmbientFeature.FeatureType featureType)
        {
            for (int i = 0; i < ambientFeatures.Count; i++)
            {
                if (ambientFeatures[i].GetFeatureType == featureType)
                {
                    return ambientFeatures[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Casts a ray through the viewport centre (0.5, 0.5) and maps the hit point to a hex cell.
        /// The area is rebuilt only when that cell differs from the last one, so a still camera
        /// costs one raycast per tick. Returns true only when a cell was found.
        /// </summary>
        private bool ProcessCells()
        {
            if (Physics.Raycast(mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.0f)), out RaycastHit raycastHit, Mathf.Infinity, layerMask))
            {
                var cell = Game.currentGame.hexGrid.GetCell(raycastHit.point);
                if (cell != null)
                {
                    if (cell != currentCenterHexCell)
                    {
                        currentCenterHexCell = cell;
                        GetCellArea(GetCellAreaCoordinates());
                    }
                    NothingHit = false;
                    return true;
                }
                else
                {
                    // A hit outside the grid still clears NothingHit, but the method returns
                    // false, so features skip this tick.
                    NothingHit = false;
                }
            }
            NothingHit = true;
            return false;
        }

        private void UpdateAmbientLayer()
        {
            var ambientLayer = GetCurrentAmbientLayer();
            if (currentAmbientLayer != ambientLayer)
            {
                // Only a change of layer type silences the running layer and feature sounds.
                // Clearing currentCenterHexCell forces the next ProcessCells call to rebuild the
                // area with the new layer's sample range. When both layers share a type, the
                // running source is kept, and StartLayerSound returns early because ambientSource
                // is still set.
                if (currentAmbientLayer.GetAmbientLayerType != CurrentLayerType())
                {
                    StopLayerSound(layerFadeTime);
                    ambientFeatures.ForEach(x => x.StopAllSounds());
                    currentCenterHexCell = null;
                }
                currentAmbientLayer = ambientLayer;
                StartLayerSound();
            }
            else if (!currentAmbientLayer.IsPlayingAmbient)
            {
                // Restarts a layer whose sound was stopped, for example after isActive was
                // switched off and back on.
                StartLayerSound();
            }
        }

        private void UpdateAmbientFeatures()
        {
            // Features update only on ticks where the centre ray landed on a grid cell. On other
            // ticks they keep whatever sounds they had.
            if (!ProcessCells())
            {
                return;
            }

            for (int i = 0; i < ambientFeatures.Count; i++)
            {
                ambientFeatures[i].OnUpdate();
            }
        }

        private void StartLayerSound()
        {
            // ambientSource is shared with CreateNewAmbientSource, so an existing source from
            // either path blocks a new layer loop. A layer without a clip stays silent and is not
            // marked as playing.
            if(ambientSource != null || currentAmbientLayer.GetAudioClip == null)
            {
                return;
            }
            currentAmbientLayer.IsPlayingAmbient = true;
            CreateNewAmbient2DSource(currentAmbientLayer.GetAudioClip, currentAmbientLayer.GetVolume, layerFadeTime);
        }

        public void CreateNewAmbientSource(Vector3 position, AudioClip audioClip, float volume, float fadeInTime)
        {
            // Both branches write the new source into ambientSource, the same field the layer loop
            // uses.
            if (use3DAmbient)
            {
                ambientSource = CreateNewAmbient3DSource(position, audioClip, volume, fadeInTime);
            }
            else
            {
                CreateNewAmbient2DSource(audioClip, volume, fadeInTime);
            }
        }

        private void CreateNewAmbient2DSource(AudioClip audioClip, float volume, float fadeInTime)
        {
            ambientSource = AudioSystem.Spawn2DSource(null, 1.0f, audioChannel);
            ambientSource.clip = audioClip;
            ambientSource.volume = volume;
            ambientSource.loop = true;
            // Starts at a random point in the loop: for a 60 s clip and a random value of 0.25,
            // playback begins at 15 s.
            ambientSource.time = UnityEngine.Random.value * audioClip.length;
            ambientSource.Play();
            AudioSystem.FadeIn(ambientSource, fadeInTime);
        }
        /// <summary>
        /// Returns the source instead of storing it, so the caller is responsible for stopping it.
        /// </summary>
        public AudioSource CreateNewAmbient3DSource(Vector3 position, AudioClip audioClip, float volume, float fadeInTime)
        {
            var source = AudioSystem.Spawn3DSource(position, null, 1.0f, audioChannel);
            source.clip = audioClip;
            source.volume = volume;
            source.loop = true;
            source.rolloffMode = AudioRolloffMode.Linear;
            source.time = UnityEngine.Random.value * audioClip.length;
            source.Play();
            AudioSystem.FadeIn(source, fadeInTime);
            return source;
        }

        public void StopLayerSound(float fadeOutTime)
        {
            if (ambientSource == null)
            {
                return;
            }
            currentAmbientLayer.IsPlayingAmbient = false;
            // Clearing the field right after the fade starts lets StartLayerSound create a new
            // source while the old one is still fading.
            AudioSystem.FadeOut(ambientSource, fadeOutTime, true);
            ambientSource = null;
        }

        private AmbientLayerType CurrentLayerType()
        {
            // Uses the same search as GetCurrentAmbientLayer, but falls back to the Close type
            // rather than element 0's type. UpdateAmbientLayer compares the stored layer's type
            // against this result.
            for (int i = 0; i < ambientLayers.Length; i++)
            {
                if (ambientLayers[i].InRange(GetCameraHeight()))
                {
                    return ambientLayers[i].GetAmbientLayerType;
                }
            }
            return AmbientLayerType.Close;
        }

        private AmbientLayer GetCurrentAmbientLayer()
        {
            for (int i = 0; i < ambientLayers.Length; i++)
            {
                if (ambientLayers[i].InRange(GetCameraHeight()))
                {
                    return ambientLayers[i];
                }
            }
            return ambientLayers[0];
        }

        private List<HexCoordinates> GetCellAreaCoordinates()
        {
            // The sample range comes from whichever layer is active, so the area size changes with
            // camera height.
            return currentCenterHexCell.GetCellCoordsInRange(CurrentAmbientLayer.GetSampleRange);
        }

        private void GetCellArea(List<HexCoordinates> hexCoordinates)
        {
            // Example: moving the centre from cell A to B makes A's area previousCells and clears
            // its table flags, then sets the flags for B's area. Cells in both areas end up true.
            previousCells = currentCells;
            currentCells = new List<HexCell>();
            ClearCurrentHexcellTable();

            for (int i = 0; i < hexCoordinates.Count; i++)
            {
                // GetCell can give null for coordinates off the grid. The null is still added to
                // the list, and GetMajorBiome and ShowDebugArea skip such entries.
                var cell = Game.currentGame.hexGrid.GetCell(hexCoordinates[i]);
                currentCells.Add(cell);
                UpdateCurrentHexcellTable(cell);
            }
        }

        private void UpdateCurrentHexcellTable(HexCell hexCell)
        {
            if (hexCell == null)
            {
                return;
            }

            // Cells that were not preloaded are added, so the table always covers the whole area.
            if (currentCellsTable.ContainsKey(hexCell))
            {
                currentCellsTable[hexCell] = true;
            }
            else
            {
                currentCellsTable.Add(hexCell, true);
            }
        }

        private void ClearCurrentHexcellTable()
        {
            // Only the flags of the previous area are reset, so the cost scales with the area
            // size, not the grid size.
            for (int i = 0; i < PreviousCells.Count; i++)
            {
                if (PreviousCells[i] != null && currentCellsTable.ContainsKey(PreviousCells[i]))
                {
                    currentCellsTable[PreviousCells[i]] = false;
                }
            }
        }

        private void InitializeAudioListener()
        {
            if (!useAdaptiveAudioListener)
            {
                return;
            }

            // The camera's listener is removed so that only this new listener remains. The new
            // listener is repositioned on each adaptive tick.
            Destroy(mainCamera.GetComponent<AudioListener>());
            adapativeAudioListener = new GameObject("Adpative Audiolistener").AddComponent<AudioListener>().transform;
            TimeTickSystem.Instance.Add(adaptiveAudiolistenerTickType, OnUpdateAudiolistener);
        }

        private void OnUpdateAudiolistener()
        {
            if (!useAdaptiveAudioListener)
            {
                return;
            }

            if (Physics.Raycast(mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.0f)), out RaycastHit raycastHit, Mathf.Infinity, layerMask))
            {
                var point = raycastHit.point;
                // Places the listener above the point the camera looks at, at the camera's height,
                // facing the same way as HexMapCamera. When the ray misses, it keeps its last
                // pose.
                adapativeAudioListener.position = new Vector3(point.x, mainCamera.transform.position.y, point.z);
                adapativeAudioListener.rotation = HexMapCamera._hexMapCamera.transform.rotation;
            }
        }

        private void ShowDebugArea()
        {
            DebugCreateHighlights();

            // Highlights appear only on the Close layer; on any other layer every pooled highlight
            // is hidden.
            if (currentAmbientLayer.GetAmbientLayerType != AmbientLayerType.Close)
            {
                for (int i = 0; i < debugCellHighlights.Count; i++)
                {
                    debugCellHighlights[i].SetActive(false);
                }
                return;
            }

            for (int i = 0; i < debugCellHighlights.Count; i++)
            {
                // Pooled highlights at or past this bound are hidden. Those matching a null cell
                // keep their previous state.
                if (i < currentCells.Count - 1)
                {
                    if (currentCells[i] != null)
                    {
                        var pos = currentCells[i].WorldPosition;
                        debugCellHighlights[i].transform.position = new Vector3(pos.x, pos.y + debug_Y_Offset, pos.z);
                        debugCellHighlights[i].SetActive(true);
                    }
                }
                else
                {
                    debugCellHighlights[i].SetActive(false);
                }
            }
        }

        private void DebugCreateHighlights()
        {
            // The pool only grows. It is topped up to the area size and never shrinks, so surplus
            // highlights are reused or hidden.
            if (debugCellHighlights.Count > currentCells.Count)
            {
                return;
            }

            for (int i = 0; i < currentCells.Count; i++)
            {
                if (debugCellHighlights.Count == currentCells.Count)
                {
                    break;
                }
                debugCellHighlights.Add(Instantiate(raycastHelperObjectPrefab));
            }
        }
    }
}
