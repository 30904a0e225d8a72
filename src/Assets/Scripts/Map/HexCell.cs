/*
 * Represents one hexagonal map cell as a Unity component that wraps a serializable HexCellData
 * record and turns writes to it into scene updates. Property setters such as Elevation,
 * IsGhostCell, WaterLevel and VertexColor skip unchanged values, store the new one, then move the
 * transform, reposition the highlight, revalidate rivers or refresh the owning and neighboring
 * chunks. The Set methods either write data silently or raise a per-change event and call
 * SetHasChanges. SetHasChanges queues the cell with a lazily created HexCellChangesManager, whose
 * coroutine calls CompleteChanges at the end of the frame to raise onAnyLateChange. Neighbors are
 * six slots indexed by HexDirection and linked both ways, and a river is stored as matching
 * outgoing/incoming flags on two adjacent cells, kept in step with the River blocker.
 */
using MyBox;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TerraScape.WFC;
using TerraScape.UI;
using TerraScape.Buildings;
using TerraScape.Configs;
using TerraScape.Utilities;

namespace TerraScape.Map
{
    /// <summary>
    /// Scene component for a single cell; most state lives in cellData so it can be serialized or
    /// swapped, while the GameObject references and event delegates below exist only at runtime.
    /// </summary>
    public class HexCell : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Backing record for every data property below; all getters read it directly, so it must
        /// be assigned (by an Intitialize overload, SetCellData or OverrideCellData) before any
        /// property is used.
        /// </summary>
        [SerializeField]
        HexCellData cellData;
        public HexCellData CellData { get { return cellData; } }

        /// <summary>
        /// Stores the passed reference as is, without raising events or refreshing, so later writes
        /// through this cell also change the caller's object.
        /// </summary>
        public void OverrideCellData(HexCellData cellData)
        {
            this.cellData = cellData;
        }

        /// <summary>
        /// Owning chunk; Refresh does nothing while it is unassigned, which is why setters can run
        /// safely before SetData links the cell.
        /// </summary>
        public HexGridChunk chunk;

        /// <summary>
        /// Outer limit for the rings built by InitPropSpawnPositions; only odd ring radii below
        /// this value are used, so a value of 0 or 1 yields no spawn positions.
        /// </summary>
        [SerializeField]
        [Range(0f, 20f)]
        int cellPropSpawnRadius = 10;

        /// <summary>
        /// Enabled only for ghost cells, as set by UpdateCollider.
        /// </summary>
        [SerializeField]
        GameObject collider;
        [SerializeField]
        HexCellHighlight highlightPrefab;
        public HexCellHighlight highlight;
        public PointsLabel pointsLabel;
        /// <summary>
        /// Six slots indexed by casting a HexDirection to int; a null slot means no cell exists in
        /// that direction, which IsMapEdge counts as an edge.
        /// </summary>
        [SerializeField]
        public HexCell[] neighbors = new HexCell[6];

        /// <summary>
        /// Per-direction transition objects, filled by SetTransition alongside
        /// cellData.transitionTypes at the same index.
        /// </summary>
        public GameObject[] transitions = new GameObject[6];
        [SerializeField]
        public GameObject riverDecal;

        /// <summary>
        /// Local XZ offsets from the cell center with y left at 0, rebuilt by
        /// InitPropSpawnPositions.
        /// </summary>
        public List<Vector3> propSpawnPositions = new List<Vector3>();

        public PlacedBuilding placedBuilding;
        public GameObject featureObject;
        public GameObject builtObject;
        public string builtObjectId = "";
        public GameObject placedMarker;

        public List<GameObject> props = new List<GameObject>();
        public List<GameObject> borderCliffs = new List<GameObject>();
        public GameObject mountainRidgeObject;

        public HashSet<HexCell> waterCluster = new HashSet<HexCell>();

        /// <summary>
        /// Events raised by the setters; onElevationUpdate fires from the Elevation property, the
        /// building, feature, blocker and biome events from their Set methods, and onAnyLateChange
        /// once per queued batch from CompleteChanges.
        /// </summary>
        public Action<HexCell, bool> onPreview;
        public Action<HexCell> onElevationUpdate;
        public Action<HexCell> onBuildingPlacement;
        public Action<HexCell> onMergedBuildingPlacement;
        public Action<HexCell> onSetTransition;
        public Action<HexCell> onChangeProps;
        public Action<HexCell> onChangeFeature;
        public Action<HexCell> onChangeBlocker;
        public Action<HexCell> onChangeBiome;
        public Action<HexCell> onAnyLateChange;

        /// <summary>
        /// True while the cell sits in the changes manager's queue; it keeps SetHasChanges from
        /// adding the same cell twice before the end-of-frame pass.
        /// </summary>
        bool hasChanges = false;

        [Header("Editor")]
        public bool showVisuals;

        #endregion

        #region Properties

        /// <summary>
        /// Position relative to the parent, whose y is driven by elevation in OnElevationUpdate;
        /// WorldPosition below is the scene-space equivalent.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return transform.localPosition;
            }
        }

        public Vector3 WorldPosition
        {
            get
            {
                return transform.position;
            }
        }

        public HexCoordinates Coordinates
        {
            get
            {
                return cellData.coordinates;
            }
        }

        public int CellNumber
        {
            get
            {
                return cellData.cellNumber;
            }
        }

        /// <summary>
        /// Setting a new value moves the cell, revalidates rivers, refreshes chunks, then raises
        /// onElevationUpdate and queues a late change; setting the current value does none of this.
        /// </summary>
        public int Elevation
        {
            get
            {
                return cellData.elevation;
            }
            set
            {
                if (cellData.elevation == value)
                    return;

                cellData.elevation = value;
                OnElevationUpdate();

                onElevationUpdate?.Invoke(this);
                SetHasChanges();
            }
        }

        /// <summary>
        /// Derives the height as elevation times 2, so elevation 3 puts the cell at local y 6.
        /// Highlight and river checks run after the move because both read the new height.
        /// </summary>
        public void OnElevationUpdate()
        {
            Vector3 position = transform.localPosition;
            position.y = cellData.elevation * 2f;
            transform.localPosition = position;

            UpdateHighlight();

            ValidateRivers();
            Refresh();
        }

        /// <summary>
        /// Returns False if any building or feature has been placed on this HexCell.
        /// </summary>
        public bool IsClear
        {
            get
            {
                return IsUnbuilt && this.CurrentFeatureType == HexCellFeature.None;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return !this.HasBuilding && this.CurrentFeatureType == HexCellFeature.None;
            }
        }

        /// <summary>
        /// Returns False if any building has been placed on this HexCell.
        /// </summary>
        public bool IsUnbuilt
        {
            get
            {
                return this.BuildingType == BuildingType.None && this.MergedBuildingType == MergedBuildingType.None && ExtraType == ExtraCardType.None;
            }
        }

        /// <summary>
        /// Returns True if any building has been placed on this HexCell.
        /// </summary>
        public bool HasBuilding
        {
            get
            {
                return BuildingType != BuildingType.None || MergedBuildingType != MergedBuildingType.None;
            }
        }

        /// <summary>
        /// True for a real cell, or a half or third cell, that has fewer than six non-ghost
        /// neighbors, so a real cell next to a ghost cell counts as a border.
        /// </summary>
        public bool IsBorder
        {
            get
            {
                return (!IsGhostCell || IsHalfOrThirdCell) && GetNeighborCount(false) < 6;
            }
        }

        /// <summary>
        /// Same neighbor test as IsBorder but for ghost cells, including half or third ones.
        /// </summary>
        public bool IsBorderGhostCell
        {
            get
            {
                return IsGhostCell && GetNeighborCount(false) < 6;
            }
        }

        public bool IsHalfOrThirdCell
        {
            get
            {
                return cellData.isHalfOrThirdCell;
            }
            // Turning the flag on restores the original biome, and an ocean or beach cell above
            // elevation 0 is flattened to 0 through the Elevation setter, which does its own
            // refresh. Turning it off clears the current biome only on ghost cells; the collider
            // is left unchanged.
            set
            {
                if (IsHalfOrThirdCell != value)
                {
                    cellData.isHalfOrThirdCell = value;

                    if (value)
                    {
                        this.CurrentBiome = OriginalBiome;

                        if ((this.CurrentBiome == HexCellBiome.Ocean || this.CurrentBiome == HexCellBiome.Beach) && Elevation > 0)
                        {
                            Elevation = 0;
                            return;
                        }
                    }
                    else
                    {
                        if (IsGhostCell)
                            this.CurrentBiome = HexCellBiome.None;
                    }
                }
            }
        }

        public bool IsGhostCell
        {
            get
            {
                return cellData.isGhostCell;
            }
            set
            {
                if (cellData.isGhostCell == value)
                    return;

                cellData.isGhostCell = value;
                OnGhostCellUpdate();
            }
        }

        /// <summary>
        /// Real, half and third cells get their original biome back, with ocean and beach flattened
        /// to elevation 0; a pure ghost cell is lifted to elevation 1 and its current biome
        /// cleared. Elevation goes through the property, so a change also moves the transform and
        /// raises its event before the refresh and collider update here.
        /// </summary>
        public void OnGhostCellUpdate()
        {
            int elevation = Elevation;

            if (!IsGhostCell || IsHalfOrThirdCell)
            {
                this.CurrentBiome = OriginalBiome;

                if (this.CurrentBiome == HexCellBiome.Ocean || this.CurrentBiome == HexCellBiome.Beach)
                    elevation = 0;
            }
            else
            {
                elevation = 1;
                this.CurrentBiome = HexCellBiome.None;
            }

            if (elevation != Elevation)
                Elevation = elevation;

            Refresh();
            UpdateHighlight();
            UpdateCollider();
        }

        public void UpdateCollider()
        {
            collider.SetActive(IsGhostCell);
        }

        /// <summary>
        /// Counts ghost neighbors as present, so only a null neighbor slot makes a cell a map edge.
        /// </summary>
        public bool IsMapEdge
        {
            get
            {
                return GetNeighborCount(true) < 6;
            }
        }

        public HexCellBiome OriginalBiome
        {
            get
            {
                return cellData.biome;
            }
        }

        /// <summary>
        /// Falls back to the original biome while no current biome is stored. The setter recolors
        /// the cell but raises no event and queues no change, unlike SetCurrentBiome.
        /// </summary>
        public HexCellBiome CurrentBiome
        {
            get
            {
                if (cellData.currentBiome == HexCellBiome.None)
                    return cellData.biome;
                else
                    return cellData.currentBiome;
            }
            set
            {
                if (cellData.currentBiome != value)
                {
                    cellData.currentBiome = value;
                    UpdateBiomeVertexColor();
                }
            }
        }

        /// <summary>
        /// The color comes from the configured biome table, keyed by the original and current biome
        /// pair.
        /// </summary>
        void UpdateBiomeVertexColor()
        {
            if (CurrentBiome != HexCellBiome.None)
                VertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(OriginalBiome, CurrentBiome);
            else
                VertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(OriginalBiome, HexCellBiome.None);
        }

        public HexCellBiome PreviewBiome
        {
            get
            {
                return cellData.previewBiome;
            }
            // A non-None preview colors the cell as the preview biome over the original one;
            // resetting to None restores the color for the current biome.
            set
            {
                if (cellData.previewBiome != value)
                {
                    cellData.previewBiome = value;
                    OnPreviewBiomeUpdate();
                }
            }
        }

        void OnPreviewBiomeUpdate()
        {
            if (cellData.previewBiome != HexCellBiome.None)
                VertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(cellData.biome, cellData.previewBiome);
            else
                VertexColor = Configurations._configs.mapBiomes.GetBiomeVertexColor(OriginalBiome, this.CurrentBiome);
        }

        public int WaterLevel
        {
            get
            {
                return cellData.waterLevel;
            }
            // A changed level revalidates rivers and refreshes chunks but raises no event.
            set
            {
                if (cellData.waterLevel == value)
                    return;

                cellData.waterLevel = value;
                OnWaterLevelUpdate();
            }
        }

        public void OnWaterLevelUpdate()
        {
            ValidateRivers();
            Refresh();
        }

        /// <summary>
        /// Transparent black, used by the first Intitialize overload.
        /// </summary>
        Color defaultColor = new Color(0f, 0f, 0f, 0f);
        public Color VertexColor
        {
            get
            {
                return cellData.vertexColor;
            }
            // Every changed color triggers a chunk refresh, so bulk recoloring refreshes the
            // chunks once per cell.
            set
            {
                if (cellData.vertexColor == value)
                    return;

                cellData.vertexColor = value;
                Refresh();
            }
        }

        public BuildingType BuildingType
        {
            get 
            {
                return cellData.buildingType;
            }
        }

        public MergedBuildingType MergedBuildingType
        {
            get
            {
                return cellData.mergedBuildingType;
            }
        }

        public ExtraCardType ExtraType
        {
            get
            {
                return cellData.extraType;
            }
        }

        public HexCellFeature FeatureType
        {
            get
            {
                return cellData.featureType;
            }
        }

        public HexCellFeature CurrentFeatureType
        {
            get
            {
                return cellData.currentFeatureType;
            }
        }

        public HexCellFeature BlockerType
        {
            get
            {
                return cellData.blockerType;
            }
        }

        #region Rivers

        public bool HasIncomingRiver
        {
            get
            {
                return cellData.hasIncomingRiver;
            }
        }

        public bool HasOutgoingRiver
        {
            get
            {
                return cellData.hasOutgoingRiver;
            }
        }

        public HexDirection IncomingRiver
        {
            get
            {
                return cellData.incomingRiver;
            }
        }

        public HexDirection OutgoingRiver
        {
            get
            {
                return cellData.outgoingRiver;
            }
        }

        public bool HasRiver
        {
            get
            {
                return cellData.hasIncomingRiver || cellData.hasOutgoingRiver;
            }
        }

        /// <summary>
        /// Heights below are in the same units as Position.y (level times 2): at elevation 3 the
        /// stream bed is at (3 - 1) * 2 = 4 and the river surface at (3 - 0.2) * 2 = 5.6; a water
        /// level of 1 gives a water surface of (1 - 0.1) * 2 = 1.8.
        /// </summary>
        public float StreamBedY
        {
            get
            {
                return (cellData.elevation + -1f) * 2f;
            }
        }

        public float RiverSurfaceY
        {
            get
            {
                return (cellData.elevation + -0.2f) * 2f;
            }
        }

        public float WaterSurfaceY
        {
            get
            {
                return (cellData.waterLevel + -0.1f) * 2f;
            }
        }

        public bool IsUnderwater
        {
            get
            {
                return cellData.IsUnderwater;
            }
        }

        /// <returns>True if there is a river going through the given edge.</returns>
        public bool HasRiverThroughEdge(HexDirection direction)
        {
            return
                HasIncomingRiver && IncomingRiver == direction ||
                HasOutgoingRiver && OutgoingRiver == direction;
        }

        public HexDirection? mountainRidgeDirection
        {
            get
            {
                return cellData.mountainRidgeDirection;
            }
        }

        public bool HasMountainRidge
        {
            get
            {
                // A null direction means the cell has no ridge.
                return cellData.mountainRidgeDirection != null;
            }
        }

        #endregion

        #region Transitions

        public HexCellTransition[] TransitionTypes
        {
            get
            {
                return cellData.transitionTypes;
            }
        }

        public MapMarkerType MapMarkerType
        {
            get
            {
                return cellData.mapMarkerType;
            }
        }

        #endregion

        #endregion
        #region Methods
        #region Data

        /// <summary>
        /// Helper class to manage my changes
        /// </summary>
        public class HexCellChangesManager : MonoBehaviour
        {
            /// <summary>
            /// Cells waiting for CompleteChanges; SetHasChanges keeps each cell in it at most once
            /// between passes.
            /// </summary>
            List<HexCell> cells = new List<HexCell>();

            WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

            static HexCellChangesManager instance;
            /// <summary>
            /// Creates a new GameObject carrying the manager on first access, so the first
            /// SetHasChanges call starts the end-of-frame loop through Awake.
            /// </summary>
            static HexCellChangesManager Instance
            {
                get
                {
                    if (instance == null)
                        instance = new GameObject("HexCellChangesManager").AddComponent<HexCellChangesManager>();
                    return instance;
                }
            }

            void Awake()
            {
                StartCoroutine(LateChangesUpdate());
            }

            void OnDestroy()
            {
                StopAllCoroutines();
            }

            public static void Add(HexCell hexCell)
            {
                Instance.cells.Add(hexCell);
            }

            /// <summary>
            /// Runs for the lifetime of the manager. The loop re-reads Count, so a cell re-queued
            /// by an onAnyLateChange handler during this pass is completed in the same pass before
            /// Clear empties the list.
            /// </summary>
            IEnumerator LateChangesUpdate()
            {
                while (true)
                {
                    yield return endOfFrame;

                    if (cells.Count > 0)
                    {
                        for (int i = 0; i < cells.Count; i++)
                        {
                            cells[i].CompleteChanges();
                        }
                        cells.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Builds fresh data for a new cell. Refresh calls triggered by these setters do nothing
        /// while chunk is unassigned, and the highlight is created before Elevation is assigned
        /// last so that a changed elevation positions it.
        /// </summary>
        public void Intitialize(Vector3 position, HexCoordinates coordinates, int elevation, HexCellBiome biome, bool isGhostCell)
        {
            cellData = new HexCellData();
            cellData.coordinates = coordinates;

            // CurrentBiome writes the current biome, not the original one; cellData.biome is only
            // set below for low cells.
            VertexColor = defaultColor;
            CurrentBiome = biome;
            IsGhostCell = isGhostCell;
            transform.localPosition = position;

            name = string.Format("HexCell {0}", cellData.coordinates.ToString2D());

            // Only real, half or third cells below elevation 1 become water: water level 1, no
            // blocker and a Beach original biome.
            if (!isGhostCell || IsHalfOrThirdCell)
                if (elevation < 1)
                {
                    WaterLevel = 1;
                    cellData.blockerType = HexCellFeature.None;

                    if (elevation < 2)
                        cellData.biome = HexCellBiome.Beach;
                }

            HexCellHighlight instantiatedHighlight = Instantiate(highlightPrefab, transform);
            instantiatedHighlight.SetPosition(new Vector3(position.x, position.z));
            highlight = instantiatedHighlight;

            Elevation = elevation;
        }

        /// <summary>
        /// Adopts the given data reference as stored state; unlike the other overload it runs no
        /// setters, raises no events and does not derive the height from elevation, so position
        /// must already carry it.
        /// </summary>
        public void Intitialize(HexCellData cellData, Vector3 position)
        {
            this.cellData = cellData;
            transform.localPosition = position;

            name = string.Format("HexCell {0}", this.cellData.coordinates.ToString2D());

            HexCellHighlight instantiatedHighlight = Instantiate(highlightPrefab, transform);
            instantiatedHighlight.SetPosition(new Vector3(position.x, position.z));
            highlight = instantiatedHighlight;
        }

        /// <summary>
        /// Links the cell to its chunk; until this runs, Refresh skips chunk updates.
        /// </summary>
        public void SetData(int number, int chunkNumber, HexGridChunk chunk)
        {
            cellData.cellNumber = number;
            cellData.chunkNumber = chunkNumber;
            this.chunk = chunk;
        }

        /// <summary>
        /// Wraps a new HexCellData built from the given one, unlike OverrideCellData which keeps
        /// the passed reference; no refresh or event follows.
        /// </summary>
        public void SetCellData(HexCellData cellData)
        {
            this.cellData = new HexCellData(cellData);
        }

        /// <summary>
        /// Initialized the list of possible spawn positions for cell props in a circular pattern, with density dropping along the radius.
        /// </summary>
        public void InitPropSpawnPositions()
        {
            propSpawnPositions.Clear();

            Vector3 position = new Vector3();
            for (int i = 1; i < cellPropSpawnRadius; i += 2)
                for (float g = 0; g < 1f; g += (0.333f / i))
                {
                    // g is a fraction of a full turn, converted here to radians.
                    float cutoff = (g * 2f) * Mathf.PI;
                    position.x = (Mathf.Sin(cutoff)) * i;
                    position.z = (Mathf.Cos(cutoff)) * i;

                    propSpawnPositions.Add(position);
                }
        }

        /// <summary>
        /// Places the highlight on the negative z axis by cell height plus 2, never above -1.9:
        /// local y 0 gives -2, y 4 gives -6, and a negative y such as -2 is held at -1.9.
        /// Underwater cells are pushed a further 0.1 out.
        /// </summary>
        public void UpdateHighlight()
        {
            if (highlight != null)
            {
                Vector3 highlightPosition = highlight.GetComponent<RectTransform>().localPosition;
                highlightPosition.z = -(transform.localPosition.y + 2f);
                highlightPosition.z = Mathf.Min(highlightPosition.z, -1.9f);
                if (IsUnderwater)
                {
                    highlightPosition.z += -0.1f;
                }
                highlight.SetLocalPosition(highlightPosition);
            }
        }

        /// <summary>
        /// Raw write of the stored value: no transform move, river check, refresh or event, unlike
        /// the Elevation property.
        /// </summary>
        public void SetElevation(int elevation)
        {
            if (cellData.elevation != elevation)
                cellData.elevation = elevation;
        }

        /// <summary>
        /// Sets the base feature silently; SetCurrentFeature below is the variant that raises
        /// onChangeFeature and queues a late change.
        /// </summary>
        public void SetFeature(HexCellFeature featureType)
        {
            if (cellData.featureType != featureType)
                cellData.featureType = featureType;
        }

        public void SetCurrentFeature(HexCellFeature featureType)
        {
            if (cellData.currentFeatureType != featureType)
            {
                cellData.currentFeatureType = featureType;
                onChangeFeature?.Invoke(this);
                
                SetHasChanges();
            }
        }

        public void SetBlocker(HexCellFeature blockerType)
        {
            if (cellData.blockerType != blockerType)
            {
                cellData.blockerType = blockerType;
                onChangeBlocker?.Invoke(this);
                
                SetHasChanges();
            }
        }

        public void SetBiome(HexCellBiome biome)
        {
            if (cellData.biome != biome)
                cellData.biome = biome;
        }

        /// <summary>
        /// Writes the stored current biome directly and raises onChangeBiome, but unlike the
        /// CurrentBiome setter it does not recolor the cell.
        /// </summary>
        public void SetCurrentBiome(HexCellBiome biome)
        {
            if (cellData.currentBiome != biome)
            {
                cellData.currentBiome = biome;
                onChangeBiome?.Invoke(this);
                
                SetHasChanges();
            }
        }

        public void SetBuilding(BuildingType buildingType)
        {
            if (cellData.buildingType != buildingType)
            {
                cellData.buildingType = buildingType;
                onBuildingPlacement?.Invoke(this);
                
                SetHasChanges();
            }
        }

        public void SetMergedBuilding(MergedBuildingType mergedBuilding)
        {
            if (cellData.mergedBuildingType != mergedBuilding)
            {
                cellData.mergedBuildingType = mergedBuilding;
                onMergedBuildingPlacement?.Invoke(this);
                
                SetHasChanges();
            }
        }

        /// <summary>
        /// This setter and the two below write silently, with no event or late change.
        /// </summary>
        public void SetExtra(ExtraCardType extraType)
        {
            if (cellData.extraType != extraType)
                cellData.extraType = extraType;
        }

        public void SetMountainRidgeDirection(HexDirection? direction)
        {
            if (cellData.mountainRidgeDirection != direction)
                cellData.mountainRidgeDirection = direction;
        }

        public void SetMapMarker(MapMarkerType mapMarkerType)
        {
            if (cellData.mapMarkerType != mapMarkerType)
                cellData.mapMarkerType = mapMarkerType;
        }

        /// <summary>
        /// A river may only flow into an existing, non-ghost neighbor that is not higher than this
        /// cell, so equal heights are allowed.
        /// </summary>
        public bool IsValidRiverDestination(HexCell neighbor)
        {
            return neighbor != null && !neighbor.IsGhostCell && neighbor.Elevation <= Elevation;
        }

        /// <summary>
        /// Expects a neighbor in the outgoing direction. Ocean and Beach cells keep whatever
        /// blocker they had; other cells get River if a river still touches them, else None.
        /// </summary>
        public void RemoveOutgoingRiver()
        {
            if (HasOutgoingRiver)
            {
                HexCell neighbor = GetNeighbor(OutgoingRiver);
                neighbor.cellData.hasIncomingRiver = false;

                //if not ocean or little island, set blocker
                if (neighbor.CurrentBiome != HexCellBiome.Ocean && neighbor.CurrentBiome != HexCellBiome.Beach)
                    neighbor.SetBlocker(neighbor.HasRiver ? HexCellFeature.River : HexCellFeature.None);
            }

            cellData.hasOutgoingRiver = false;
            //if not ocean or little island, set blocker
            if (CurrentBiome != HexCellBiome.Ocean && CurrentBiome != HexCellBiome.Beach)
                SetBlocker(HasRiver ? HexCellFeature.River : HexCellFeature.None);
        }

        public void RemoveIncomingRiver()
        {
            if (HasIncomingRiver)
            {
                HexCell neighbor = GetNeighbor(IncomingRiver);
                neighbor.cellData.hasOutgoingRiver = false;

                //if not ocean or little island, set blocker
                if (neighbor.CurrentBiome != HexCellBiome.Ocean && neighbor.CurrentBiome != HexCellBiome.Beach)
                    neighbor.SetBlocker(neighbor.HasRiver ? HexCellFeature.River : HexCellFeature.None);
            }

            cellData.hasIncomingRiver = false;
            //if not ocean or little island, set blocker
            if (CurrentBiome != HexCellBiome.Ocean && CurrentBiome != HexCellBiome.Beach)
                SetBlocker(HasRiver ? HexCellFeature.River : HexCellFeature.None);
        }

        /// <summary>
        /// Remembers the River blocker first because the removal methods skip blocker updates on
        /// Ocean and Beach cells; the final step clears it on such cells too.
        /// </summary>
        public void RemoveRiver()
        {
            bool hadRiver = cellData.blockerType == HexCellFeature.River;
            RemoveOutgoingRiver();
            RemoveIncomingRiver();

            if (hadRiver)
                SetBlocker(HexCellFeature.None);
        }

        /// <summary>
        /// True when exactly one of the two river ends exists, meaning the river starts or ends in
        /// this cell.
        /// </summary>
        public bool HasRiverBeginOrEnd
        {
            get
            {
                return HasIncomingRiver != HasOutgoingRiver;
            }
        }

        /// <summary>
        /// Returns false and changes nothing for an invalid destination. A different existing
        /// outgoing river is removed, and an incoming river on the same edge is removed so water
        /// never flows both ways across one edge.
        /// </summary>
        public bool SetOutgoingRiver(HexDirection direction)
        {
            HexCell neighbor = GetNeighbor(direction);
            if (!IsValidRiverDestination(neighbor))
            {
                return false;
            }

            if (HasOutgoingRiver && OutgoingRiver != direction)
            {
                RemoveOutgoingRiver();
            }
            if (HasIncomingRiver && IncomingRiver == direction)
            {
                RemoveIncomingRiver();
            }

            cellData.outgoingRiver = direction;
            cellData.hasOutgoingRiver = true;

            // The neighbor records the same edge from its side, so flowing northeast from here
            // arrives from the southwest there.
            neighbor.cellData.incomingRiver = direction.Opposite();
            neighbor.cellData.hasIncomingRiver = true;

            //if not ocean or little island, set blocker
            if (CurrentBiome != HexCellBiome.Ocean && CurrentBiome != HexCellBiome.Beach)
                SetBlocker(HasRiver ? HexCellFeature.River : HexCellFeature.None);

            if (neighbor.CurrentBiome != HexCellBiome.Ocean && neighbor.CurrentBiome != HexCellBiome.Beach)
                neighbor.SetBlocker(neighbor.HasRiver ? HexCellFeature.River : HexCellFeature.None);

            return true;
        }

        #endregion

        /// <summary>
        /// Besides the highlight, this shows or hides the placed feature object; since
        /// setFeatureActive defaults to true, a call without it re-shows a hidden feature.
        /// </summary>
        public void Highlight(bool showHighlight, Color color, bool setFeatureActive = true)
        {
            if (highlight != null)
                highlight.Highlight(showHighlight, color);
            if (featureObject != null && featureObject.activeSelf != setFeatureActive)
                featureObject.SetActive(setFeatureActive);
        }

        public List<HexCell> GetAllNotNullNeighbors()
        {
            List<HexCell> result = new List<HexCell>();
            for (int i = 0; i < neighbors.Length; i++)
            {
                if (neighbors[i] != null)
                    result.Add(neighbors[i]);
            }
            return result;
        }

        public HexCell GetNeighbor(HexDirection direction)
        {
            return neighbors[(int)direction];
        }

        /// <summary>
        /// Counts non-null neighbors, skipping ghost cells unless alsoGhosts is true; the
        /// non-short-circuit | still evaluates both operands.
        /// </summary>
        public int GetNeighborCount(bool alsoGhosts = false)
        {
            int count = 0;
            for (int i = 0; i < neighbors.Length; i++)
            {
                if ((neighbors[i] != null && (!neighbors[i].IsGhostCell | alsoGhosts)))
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Links both cells in one call, writing this cell into the opposite slot of cell, so cell
        /// must not be null.
        /// </summary>
        public void SetNeighbor(HexDirection direction, HexCell cell)
        {
            neighbors[(int)direction] = cell;
            cell.neighbors[(int)direction.Opposite()] = this;
        }

        /// <summary>
        /// Sets the used transition to the given one.
        /// </summary>
        /// <param name="transition">The transition to set.</param>
        public void SetTransition(HexDirection direction, HexCellTransition transitionType, GameObject transition)
        {
            if (cellData.transitionTypes[(int)direction] != transitionType)
            {
                cellData.transitionTypes[(int)direction] = transitionType;
                transitions[(int)direction] = transition;
                onSetTransition?.Invoke(this);

                SetHasChanges();
            }
        }

        /// <summary>
        /// A missing neighbor yields None; otherwise the edge type comes from HexMetrics comparing
        /// the two elevations.
        /// </summary>
        public HexEdgeType GetEdgeType(HexDirection direction)
        {
            if (neighbors[(int)direction] == null)
                return HexEdgeType.None;

            return HexMetrics.GetEdgeType(
                Elevation, neighbors[(int)direction].Elevation
            );
        }

        public HexEdgeType GetEdgeType(HexCell otherCell)
        {
            if (otherCell == null)
                return HexEdgeType.None;

            return HexMetrics.GetEdgeType(Elevation, otherCell.Elevation);
        }

        public HexCellTransition GetTransitionType(HexDirection direction)
        {
            return cellData.transitionTypes[(int)direction];
        }

        /// <summary>
        /// Returns the slot index of the given cell, or null if it is not a neighbor; passing null
        /// returns the direction of the first empty slot.
        /// </summary>
        public HexDirection? GetDirection(HexCell neighbor)
        {
            for (int i = 0; i < neighbors.Length; i++)
            {
                if (neighbors[i] == neighbor)
                    return (HexDirection)i;
            }
            return null;
        }

        /// <summary>
        /// Returns a List of all the HexCoordinates in range of this cell. 
        /// If a range of 1 is given will return the coordinates of all the six neighbours. 
        /// If a range of 3 is given will return the coordinates of all the cells in range of 1, 2 and 3. 
        /// A range of 0 or less returns only the coordinates of this cell.
        /// </summary>
        /// <param name="range">The range away form the cell</param>
        /// <returns></returns>
        public List<HexCoordinates> GetCellCoordsInRange(int range)
        {
            // The result includes this cell and is not checked against the grid, so coordinates
            // beyond the map appear. Range 1 gives 7 entries and range 2 gives 19.
            List<HexCoordinates> cellsInRange = new List<HexCoordinates>();

            var x = cellData.coordinates.X;
            var z = cellData.coordinates.Z;

            if (range > 0)
            {
                // Rows from z - range up to z widen by one cell to the left each step; for range 1
                // that is x..x+1 on row z-1, then x-1..x+1 on row z.
                int topStartOffset = 0;
                int lowerZ = z - range;
                int lowerRow;
                while (lowerZ <= z)
                {
                    lowerRow = x - topStartOffset;
                    for (int lowerX = lowerRow; lowerX <= x + range; lowerX++)
                    {
                        cellsInRange.Add(new HexCoordinates(lowerX, lowerZ));
                    }
                    lowerZ++;
                    topStartOffset++;
                }

                // Rows from z + range down to z + 1 widen by one cell to the right each step; for
                // range 1 this adds x-1..x on row z+1.
                int lowerStartOffset = 0;
                int upperZ = z + range;
                int upperRow;
                while (upperZ > z)
                {
                    upperRow = x - range;
                    for (int upperX = upperRow; upperX <= x + lowerStartOffset; upperX++)
                    {
                        cellsInRange.Add(new HexCoordinates(upperX, upperZ));
                    }
                    upperZ--;
                    lowerStartOffset++;
                }
            }
            else
            {
                cellsInRange.Add(cellData.coordinates);
            }

            return cellsInRange;
        }

        /// <summary>
        /// Returns the coords of a HexGridCells ring around the cell of size range.
        /// </summary>
        /// <param name="range">The radius of the ring</param>
        /// <returns>A List of HexCoordinates containing all cells 'wihtin' the range ring.</returns>
        public List<HexCoordinates> GetCellCoordsOfRange(int range)
        {
            List<HexCoordinates> result = GetCellCoordsInRange(range);

            if (range > 0)
            {
                List<HexCoordinates> cellsInRange = GetCellCoordsInRange(range - 1);

                // Except relies on HexCoordinates equality to match entries.
                return result.Except(cellsInRange).ToList();
            }

            return result;
        }

        /// <summary>
        /// Passing false returns the neighbors that are not underwater.
        /// </summary>
        public List<HexCell> GetNeighborsThatAreUnderwater(bool underwater = true)
        {
            List<HexCell> result = new List<HexCell>();

            for (int i = 0; i < neighbors.Length; i++)
            {
                if (neighbors[i] != null && neighbors[i].IsUnderwater == underwater)
                    result.Add(neighbors[i]);
            }

            return result;
        }

        public List<HexCell> GetNeighborsWithBlockers()
        {
            List<HexCell> result = new List<HexCell>();

            for (int i = 0; i < neighbors.Length; i++)
            {
                if (neighbors[i] != null && neighbors[i].BlockerType != HexCellFeature.None)
                    result.Add(neighbors[i]);
            }

            return result;
        }

        public List<HexCell> GetNeighborsWithBlocker(HexCellFeature blocker)
        {
            List<HexCell> result = new List<HexCell>();

            for (int i = 0; i < neighbors.Length; i++)
            {
                if (neighbors[i] != null && neighbors[i].BlockerType == blocker)
                    result.Add(neighbors[i]);
            }

            return result;
        }

        /// <summary>
        /// Compares the base FeatureType, not CurrentFeatureType.
        /// </summary>
        public List<HexCell> GetNeighborsWithFeature(HexCellFeature feature)
        {
            List<HexCell> result = new List<HexCell>();

            for (int i = 0; i < neighbors.Length; i++)
            {
                if (neighbors[i] != null && neighbors[i].FeatureType == feature)
                    result.Add(neighbors[i]);
            }

            return result;
        }

        /// <summary>
        /// Compares CurrentBiome, so a neighbor with no current biome matches by its original one.
        /// </summary>
        public List<HexCell> GetNeighborsWithBiome(HexCellBiome biome)
        {
            List<HexCell> neighborsWithBiome = new List<HexCell>();

            for (int i = 0; i < neighbors.Length; i++)
            {
                if (neighbors[i] != null && neighbors[i].CurrentBiome == biome)
                    neighborsWithBiome.Add(neighbors[i]);
            }

            return neighborsWithBiome;
        }

        public List<HexCell> GetNeighborsWithBiomes(HexCellBiome[] biomes)
        {
            List<HexCell> neighborsWithBiome = new List<HexCell>();

            for (int i = 0; i < neighbors.Length; i++)
            {
                if (neighbors[i] != null)
                {
                    for (int j = 0; j < biomes.Length; j++)
                    {
                        // The break adds a neighbor only once even if biomes lists its biome
                        // twice.
                        if (neighbors[i].CurrentBiome == biomes[j])
                        {
                            neighborsWithBiome.Add(neighbors[i]);
                            break;
                        }
                    }
                }
            }

            return neighborsWithBiome;
        }

        /// <summary>
        /// Immediately refreshes both the chunk of this cell and neighboring chunks.
        /// </summary>
        public void Refresh()
        {
            if (chunk)
            {
                chunk.Refresh();
                for (int i = 0; i < neighbors.Length; i++)
                {
                    HexCell neighbor = neighbors[i];
                    if (neighbor != null && neighbor.chunk != chunk)
                    {
                        neighbor.chunk.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Immediately refreshes this cells chunk.
        /// </summary>
        public void RefreshSelfOnly()
        {
            chunk.Refresh();
        }

        /// <summary>
        /// Removes all the rivers of this cell that have invalid destination cells.
        /// </summary>
        public void ValidateRivers()
        {
            if (
                HasOutgoingRiver &&
                !IsValidRiverDestination(GetNeighbor(OutgoingRiver))
            )
            {
                RemoveOutgoingRiver();
            }
            if (
                HasIncomingRiver &&
                !GetNeighbor(IncomingRiver).IsValidRiverDestination(this)
            )
            {
                RemoveIncomingRiver();
            }
        }

        /// <summary>
        /// Adding marks a late change, while RemovePropAtIndex does not.
        /// </summary>
        public void AddProp(GameObject prop)
        {
            props.Add(prop);
            SetHasChanges();
        }

        public void RemovePropAtIndex(int index)
        {
            props.RemoveAt(index);
        }
        #region IO

        /// <summary>
        /// Sets the flag that something on this cell changed
        /// </summary>
        public void SetHasChanges()
        {
            if (hasChanges)
                return;

            hasChanges = true;

            HexCellChangesManager.Add(this);
        }

        /// <summary>
        /// callback from the HexCellChangesManager after the frame
        /// </summary>
        public void CompleteChanges()
        {
            hasChanges = false;
            onAnyLateChange?.Invoke(this);
        }

        #endregion

        #endregion
    }

    public static class ExtensionMethods
    {
        /// <summary>
        /// Prefixes the indentation, coordinates and "free" when no building is set, passes that
        /// part through ExtendWidth(50, ' '), then appends feature, blocker, Sea or Land by the
        /// underwater flag, and the current biome.
        /// </summary>
        public static string ToConsoleString(this HexCell cell, int indentation = 0)
        {
            string message =
                string.Format("{0}HexCell at {1}: {2}",
                Helper.GetIndentationStr(indentation),
                cell.Coordinates.ToString2D(),
                cell.BuildingType != BuildingType.None ? " + cell.building.buildingType" : "free");

            return message.ExtendWidth(50, ' ') + "Feature: " + cell.FeatureType.ToString() + " / Blocker: " + cell.BlockerType.ToString() + " / Land Type: " + (cell.IsUnderwater ? GroundType.Sea : GroundType.Land).ToString() + " / Biome:" + (cell.CurrentBiome).ToString() + "";
        }
    }

}
