/*
 * Tints hex cells to preview how a building about to be placed would be scored. Built buildings,
 * merged buildings and empty cells whose feature, blocker or biome change its influence points are
 * shown in positive, negative or highlighted colours. When elements are created, a
 * BuildingHighlightData is built for every configured building and each of its legendary variants,
 * and the game's preview events are subscribed. Each preview event stores the selected building
 * and legendary type, then, while the overlay is active, looks up the matching data and paints the
 * whole grid; per-cell updates repaint only that cell. Deselecting clears the stored building and
 * hides every active element.
 */
using System;
using System.Collections.Generic;
using MyBox;
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class BuildModeOverlay : UiMultiMapOverlay3D
    {
        /// <summary>
        /// Each of these three flags gates one source in HighlightBiomeAndFeature: the cell's
        /// feature, its blocker, or its biome.
        /// </summary>
        [SerializeField] private bool showFeatures = true;
        [SerializeField] private bool showBiomes = true;
        [SerializeField] private bool showBlockers = true;
        [SerializeField, ConditionalField("showBlockers")] private bool ignoreWater = true;
        /// <summary>
        /// Inspector table from highlight kind to the child element index used when showing a cell;
        /// a kind with no entry falls back to element 0 in GetCellTypeIndex.
        /// </summary>
        [SerializeField] private HighlightMapping[] highlightMappings;
        /// <summary>
        /// Kind of an influence: Negative for points below zero, Positive above zero, and
        /// HighlightPositive where the building reports extra highlight points for that building
        /// type or feature. The influence setup never produces None, and None renders like
        /// Positive.
        /// </summary>
        private enum HighlightType
        {
            None = -1,
            Positive = 0,
            Negative = 1,
            HighlightPositive = 2
        }

        /// <summary>
        /// Precomputed highlight data keyed by legendaryBuildingHashMultiplier * legendary type +
        /// building type; the plain variant uses legendary value 0, so building type 5 is key 5 and
        /// its legendary variant 2 is key 2005.
        /// </summary>
        private Dictionary<int, BuildingHighlightData> buildingHighlightDatas = new();
        /// <summary>
        /// Building and legendary type of the current preview, kept even while the overlay is
        /// inactive so enabling it can repaint; building is null when nothing is selected.
        /// </summary>
        private Building building;
        private LegendaryBuildingType legendaryBuildingType;


        #region Initialization
        /// <summary>
        /// The table is filled before the preview events are subscribed, so the first event already
        /// finds its data cached.
        /// </summary>
        protected override void CreateElements()
        {
            base.CreateElements();
            CreateHighlightedInfluenceTable();
            SetCallbacks();
        }

        /// <summary>
        /// After the base enable, replays the remembered preview so a selection made while hidden
        /// shows at once.
        /// </summary>
        public override void OnOverlayEnable()
        {
            base.OnOverlayEnable();
            if(building != null)
            {
                OnCreatePreview(building, legendaryBuildingType);
            }
        }

        /// <summary>
        /// Hides every shown element before the base disable runs.
        /// </summary>
        public override void OnOverlayDisable()
        {
            ResetActiveElements();
            base.OnOverlayDisable();
        }

        public override void OnOverlayUpdate(HexCell hexCell)
        {
            base.OnOverlayUpdate(hexCell);

            OnFeatureUpdate(hexCell);
        }

        /// <summary>
        /// Repaints one cell from its feature, blocker and biome for the current preview; with no
        /// preview selected it leaves the cell as the base update left it. Unlike the full-grid
        /// pass, it does not skip cells that hold a building.
        /// </summary>
        private void OnFeatureUpdate(HexCell hexCell)
        {
           
            if (building != null)
            {
                var data = GetBuildingData(building, legendaryBuildingType);
                HighlightBiomeAndFeature(data, hexCell);
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each building and legendary pair must be
        /// unique. Keys stay distinct only while building type values are below 1000.
        /// </summary>
        private void CreateHighlightedInfluenceTable()
        {
            var buildings = Configurations._configs.buildings.GetAllBuildings();
            for (int i = 0; i < buildings.Length; i++)
            {
                buildingHighlightDatas.Add((int)buildings[i].BuildingType, new BuildingHighlightData(buildings[i], 0, highlightMappings));
                for(int x = 0; x < buildings[i].LegendaryBuildings.Count; x++)
                {
                    buildingHighlightDatas.Add(legendaryBuildingHashMultiplier * (int)buildings[i].LegendaryBuildings[x].LegendaryBuildingType + (int)buildings[i].BuildingType, 
                                               new BuildingHighlightData(buildings[i], buildings[i].LegendaryBuildings[x].LegendaryBuildingType, highlightMappings));
                }
            }
        }
        /// <summary>
        /// Spacing between legendary variants in the building data key; GetBuildingData uses the
        /// same formula, so both must agree.
        /// </summary>
        private static int legendaryBuildingHashMultiplier = 1000;

        /// <summary>
        /// Three of the events share the (Building, LegendaryBuildingType) handler, so a turn
        /// change or another player's change repaints with whatever building it passes.
        /// </summary>
        private void SetCallbacks()
        {
            Game.currentGame.onCreatePreview += OnCreatePreview;
            Game.currentGame.onDeselectPreview += OnDeselectPreview;
            Game.currentGame.onGetsTurnActive += OnCreatePreview;
            Game.currentGame.onChangesByOtherPlayer += OnCreatePreview;
        }

        /// <summary>
        /// Stores the selection first so an inactive overlay can replay it later. Painting runs
        /// biomes and features on empty cells, then built buildings, then merged buildings. Each
        /// pass writes only the cells it finds, and cells shown earlier are not hidden here.
        /// </summary>
        private void OnCreatePreview(Building building, LegendaryBuildingType legendaryBuildingType)
        {
            this.building = building;
            this.legendaryBuildingType = legendaryBuildingType;
            if (IsActive && building != null)
            {
                var data = GetBuildingData(building, legendaryBuildingType);
                HighlightBiomesAndFeatures(data);
                HighlightBuildings(data);
                HighlightMergedBuildings(data);
            }
        }

        /// <summary>
        /// Shows the cell's child element at childIndex, which comes from the highlight mapping; if
        /// the cell has no such element nothing happens.
        /// </summary>
        private void TryHighlightCell(HexCell hexCell, Color color, int childIndex = 0)
        {
            if(TryGetElement(childIndex, hexCell, out var overlayElement))
                overlayElement.Show(true, color);
        }

        /// <summary>
        /// Clearing building stops later cell updates and overlay enables from repainting.
        /// </summary>
        private void OnDeselectPreview()
        {
            building = null;
            ResetActiveElements();
        }


        #endregion

        #region BuildMode      
        /// <summary>
        /// Every new element starts hidden, so only cells painted by a preview are visible.
        /// </summary>
        protected override void InitializeElement(HexCell hexCell, IOverlayElement overlayElement)
        {
            base.InitializeElement(hexCell, overlayElement);
            overlayElement.Show(false, Color.white);
        }

        /// <summary>
        /// Uses the same key formula as CreateHighlightedInfluenceTable. A pair missing from the
        /// table gets a fresh BuildingHighlightData that is not stored, so it is rebuilt on every
        /// call.
        /// </summary>
        private BuildingHighlightData GetBuildingData(Building building, LegendaryBuildingType legendaryBuildingType)
        {
            if (buildingHighlightDatas.TryGetValue(legendaryBuildingHashMultiplier * (int)legendaryBuildingType + (int)building.BuildingType, out var buildingHighlightData))
            {
                return buildingHighlightData;
            }

            return new BuildingHighlightData(building, legendaryBuildingType, highlightMappings);
        }
        #endregion

        #region Highlighting
        /// <summary>
        /// Collects every built merged building whose type appears in this building's merged
        /// influences and colours all of its cells with that type's entry.
        /// </summary>
        private void HighlightMergedBuildings(BuildingHighlightData data)
        {
            var highlightedBuildings = data.GetMergedInfluences;
            var mergedBuildings = GetBuiltMergedBuildingsCached(highlightedBuildings);
            for(int x = 0; x < mergedBuildings.Count; x++)
            {
                var mergedHexCells = mergedBuildings[x].GetHexCells();
                // A merged building with no cell list is skipped instead of being iterated.
                if (mergedHexCells == null) continue;
                for (int i = 0; i < mergedHexCells.Count; i++)
                {
                    if (data.TryGetMergedBuildingData(mergedBuildings[x].buildingType, out CellData cellData))
                    {
                        TryHighlightCell(mergedHexCells[i], cellData.color, cellData.cellTypeIndex);
                    }
                }
            }      
            
        }

        /// <summary>
        /// Full-grid pass: only cells with neither a building nor a merged building are judged by
        /// terrain, because occupied cells are coloured by the building passes.
        /// </summary>
        private void HighlightBiomesAndFeatures(BuildingHighlightData data)
        {
            var cells = Game.currentGame.hexGrid.cells;
            for(int i = 0; i < cells.Length; i++)
            {
                if(cells[i].BuildingType == BuildingType.None && cells[i].MergedBuildingType == MergedBuildingType.None)
                    HighlightBiomeAndFeature(data, cells[i]);
            }
        }

        /// <summary>
        /// Feature, blocker and biome are checked in that order and merged pairwise through
        /// CompareData, so the cell shows one winning entry. Blockers are tested with HasFeature
        /// because SetFeatureInfluences registers each feature under both the feature key and the
        /// blocker key.
        /// </summary>
        private void HighlightBiomeAndFeature(BuildingHighlightData data, HexCell hexCell)
        {
            CellData cellData = null;
            if (showFeatures && hexCell.CurrentFeatureType != HexCellFeature.None && data.HasFeature(hexCell.CurrentFeatureType))
            {
                cellData = GetCellData(data, BuildingHighlightData.FeatureHash + (int)hexCell.CurrentFeatureType);
            }
            if (showBlockers && hexCell.BlockerType != HexCellFeature.None && data.HasFeature(hexCell.BlockerType))
            {
                cellData = CompareData(cellData, GetCellData(data, BuildingHighlightData.BlockerHash + (int)hexCell.BlockerType));
            }
            // Biomes have no None check; any biome present in the influence list counts.
            if (showBiomes && data.HasBiome(hexCell.CurrentBiome))
            {
                cellData = CompareData(cellData, GetCellData(data, BuildingHighlightData.BiomeHash + (int)hexCell.CurrentBiome));
            }
            // When no source matched, the cell is left as it was.
            if(cellData != null)
            {
                TryHighlightCell(hexCell, cellData.color, cellData.cellTypeIndex);
            }
        }

        private CellData GetCellData(BuildingHighlightData data, int hashCode)
        {
            if (data.TryGetHighlightData(hashCode, out CellData cellData))
            {
                return cellData;
            }
            return null;
        }

        /// <summary>
        /// Picks which of two candidate entries a cell shows. Null loses to anything. A positive
        /// entry and a negative entry are summed, and the negative wins if the sum is zero or
        /// below: 3 and -5 give -2, so the negative shows, while 5 and -3 give 2 and keep the
        /// positive. Otherwise an entry with element index 2 beats one below 2.
        /// </summary>
        private CellData CompareData(CellData currentData, CellData newData)
        {
            if(currentData == null)
            {
                return newData;
            }
            if(newData == null)
            {
                return currentData;
            }
            if(currentData.points > 0 && newData.points < 0 )
            {
                if(currentData.points + newData.points <= 0)
                    return newData;
                return currentData;
            }
            if(newData.points > 0 && currentData.points < 0)
            {
                if (newData.points + currentData.points <= 0)
                    return currentData;
                return newData;
            }
            if(currentData.cellTypeIndex == 2 && newData.cellTypeIndex < 2)
            {
                return currentData;
            }
            if(newData.cellTypeIndex == 2 && currentData.cellTypeIndex < 2)
            {
                return newData;
            }
            if(currentData.cellTypeIndex == 2 && newData.cellTypeIndex == 2)
            {
                if (newData.points <= currentData.points)
                    return currentData;
                return newData;
            }

            // Same-sign pairs without an index-2 preference: higher points win, so 2 and 4 give 4,
            // and equal points keep the current entry.
            if (newData.points <= currentData.points)
                return currentData;

            return newData;

        }

        /// <summary>
        /// Colours each built building whose type influences this building, using that type's
        /// entry.
        /// </summary>
        private void HighlightBuildings(BuildingHighlightData data)
        {
            var highlightedBuildings = data.GetBuildingInfluences;
            var builtBuildings = GetBuiltBuildingsCached(highlightedBuildings);
                      

            //highlight buildings
            for (int i = 0; i < builtBuildings.Count; i++)
            {
                // A keep occupies several cells, so every cell from GetKeepHexCells is painted;
                // other buildings paint their single cell.
                if(builtBuildings[i].buildingType == BuildingType.Keep)
                {
                    var hexCells = builtBuildings[i].GetKeepHexCells();
                    for (int x = 0; x < hexCells.Count; x++)
                    {
                        if (data.TryGetBuildingData(builtBuildings[i].buildingType, out CellData cellData))
                            TryHighlightCell(hexCells[x], cellData.color, cellData.cellTypeIndex);
                    }
                    continue;
                }
                if (data.TryGetBuildingData(builtBuildings[i].buildingType, out CellData houseData))
                    TryHighlightCell(builtBuildings[i].GetHexCell(), houseData.color, houseData.cellTypeIndex);
            }


        }

        /// <summary>
        /// Concatenates the cached built-building lists of each influencing type, and a type whose
        /// list is null adds nothing. A new list is returned on each call, so AddRange leaves the
        /// cached lists unchanged.
        /// </summary>
        private List<BuiltBuilding> GetBuiltBuildingsCached(List<BuildingType> highlightedBuildings)
        {
            List<BuiltBuilding> builtBuildings = new List<BuiltBuilding>();
            for(int i = 0; i < highlightedBuildings.Count; i++)
            {
                var buildings = GameData.loadedData.GetBuiltBuildingsByTypeCached(highlightedBuildings[i]);
                if(buildings != null)
                    builtBuildings.AddRange(buildings);
            }
            return builtBuildings;
        }

        /// <summary>
        /// Same as GetBuiltBuildingsCached, for merged building types.
        /// </summary>
        private List<BuiltMergedBuilding> GetBuiltMergedBuildingsCached(List<MergedBuildingType> highlightedBuildings)
        {
            List<BuiltMergedBuilding> builtBuildings = new List<BuiltMergedBuilding>();
            for (int i = 0; i < highlightedBuildings.Count; i++)
            {
                var buildings = GameData.loadedData.GetBuiltMergedBuildingsByTypeCached(highlightedBuildings[i]);
                if (buildings != null)
                    builtBuildings.AddRange(buildings);
            }
            return builtBuildings;
        }
        #endregion

        #region Helper-Classes
        /// <summary>
        /// One inspector row pairing a highlight kind with an element index.
        /// </summary>
        [System.Serializable]
        private class HighlightMapping
        {
            [SerializeField] private HighlightType highlightType = HighlightType.None;
            [SerializeField] private int elementIndex;

            public HighlightType Type => highlightType;
            public int ElementIndex => elementIndex;
        }

        /// <summary>
        /// Holds every cell colour and point value that one building and legendary pair produces,
        /// keyed by a category offset plus the enum value. Alongside these are lists of the
        /// buildings, merged buildings, features and biomes that matter to the pair. The
        /// constructor fills everything once from the preview configuration and the building's
        /// influence tables.
        /// </summary>
        private class BuildingHighlightData
        {
            /// <summary>
            /// Category offsets: a feature of value 7 is key 2007 and its blocker twin is 4007.
            /// Keys stay apart only while enum values are below 1000.
            /// </summary>
            public static readonly int BuildingHash = 0;
            public static readonly int MergedBuildingHash = 1000;
            public static readonly int FeatureHash = 2000;
            public static readonly int BiomeHash = 3000;
            public static readonly int BlockerHash = 4000;
            public static readonly int LegendaryHashMultiplicator = 10000;
            private HighlightMapping[] highlightMappings;
            public Building GetBuilding { get; private set; }
            public LegendaryBuildingType GetLegendaryBuildingType { get; private set; }
            public List<BuildingType> GetBuildingInfluences { get { return buildingInfluences; } }
            public List<MergedBuildingType> GetMergedInfluences { get { return mergedInfluences; } }
            public List<HexCellFeature> GetFeatureInfluences { get { return featuresInfluences; } }
            public List<HexCellBiome> GetBiomeInfluences { get { return biomeInfluences; } }

            private Dictionary<int, CellData> dataTable = new Dictionary<int, CellData>();
            private List<BuildingType> buildingInfluences = new List<BuildingType>();
            private List<MergedBuildingType> mergedInfluences = new List<MergedBuildingType>();
            private List<HexCellBiome> biomeInfluences = new List<HexCellBiome>();
            private List<HexCellFeature> featuresInfluences = new List<HexCellFeature>();

            /// <summary>
            /// The pair and the mappings are stored before filling, because each Set method reads
            /// them.
            /// </summary>
            public BuildingHighlightData(Building building, LegendaryBuildingType legendaryBuildingType, HighlightMapping[] highlightMappings)
            {
                GetBuilding = building;
                GetLegendaryBuildingType = legendaryBuildingType;
                this.highlightMappings = highlightMappings;
                SetBuildingInfluences();
                SetMergedBuildingInfluences();
                SetBiomeInfluences();
                SetFeatureInfluences();
            }

            public bool TryGetHighlightData(int hashCodeKey, out CellData highlightData)
            {
                return dataTable.TryGetValue(hashCodeKey, out highlightData);
            }

            /// <summary>
            /// On a miss, color is the default all-zero Color and false is returned.
            /// </summary>
            public bool TryGetColor(int hashCodeKey, out Color color)
            {
                bool success = TryGetHighlightData(hashCodeKey, out CellData highlightData);
                color = success ? highlightData.color : new Color();
                return success;
            }
            public bool TryGetBuildingData(BuildingType building, out CellData data)
            {
                return TryGetHighlightData(BuildingHash + (int)building, out data);
            }

            public bool TryGetLegendaryBuildingData(BuildingType building, LegendaryBuildingType legendaryBuildingType, out CellData data)
            {
                return TryGetHighlightData(LegendaryHashMultiplicator * (int)legendaryBuildingType + BuildingHash + (int)building, out data);
            }

            public bool TryGetMergedBuildingData(MergedBuildingType mergedBuilding, out CellData data)
            {
                return TryGetHighlightData(MergedBuildingHash + (int)mergedBuilding, out data);
            }

            public bool TryGetLegendaryMergedBuildingData(MergedBuildingType mergedBuilding, LegendaryBuildingType legendaryBuildingType, out CellData data)
            {
                return TryGetHighlightData(LegendaryHashMultiplicator * (int)legendaryBuildingType + MergedBuildingHash + (int)mergedBuilding, out data);
            }

            public bool TryGetFeatureData(HexCellFeature feature, out CellData data)
            {
                return TryGetHighlightData(FeatureHash + (int)feature, out data);
            }
            public bool TryGetLegendaryFeatureData(HexCellFeature feature, LegendaryBuildingType legendaryBuildingType, out CellData data)
            {
                return TryGetHighlightData(LegendaryHashMultiplicator * (int)legendaryBuildingType + FeatureHash + (int)feature, out data);
            }
            public bool TryGetBlockerData(HexCellFeature feature, out CellData data)
            {
                return TryGetHighlightData(BlockerHash + (int)feature, out data);
            }
            public bool TryGetLegendaryBlockerData(HexCellFeature feature, LegendaryBuildingType legendaryBuildingType, out CellData data)
            {
                return TryGetHighlightData(LegendaryHashMultiplicator * (int)legendaryBuildingType + BlockerHash + (int)feature, out data);
            }

            public bool TryGetBiomeData(HexCellBiome biome, out CellData data)
            {
                return TryGetHighlightData(BiomeHash + (int)biome, out data);
            }

            public bool TryGetLegendaryBiomeData(HexCellBiome biome, LegendaryBuildingType legendaryBuildingType, out CellData data)
            {
                return TryGetHighlightData(LegendaryHashMultiplicator * (int)legendaryBuildingType + BiomeHash + (int)biome, out data);
            }

            /// <summary>
            /// Linear search over biomeInfluences. Only non-zero influences were added, so a biome
            /// with zero points reports false.
            /// </summary>
            public bool HasBiome(HexCellBiome biome)
            {
                for(int i = 0; i < biomeInfluences.Count; i++)
                {
                    if (biomeInfluences[i] == biome)
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Also answers for blockers, because blocker entries come from the same feature list.
            /// </summary>
            public bool HasFeature(HexCellFeature feature)
            {
                for (int i = 0; i < featuresInfluences.Count; i++)
                {
                    if (featuresInfluences[i] == feature)
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Positive values become HighlightPositive when the building reports highlight points
            /// for that building type, and Positive otherwise; negative values become Negative.
            /// Zero-point entries are left out, so those buildings are neither listed nor coloured.
            /// </summary>
            private void SetBuildingInfluences()
            {
                var buildingPreviewSettings = Configurations._configs.buildingPreviewSettings;
                var colorPositive = buildingPreviewSettings.colorOverlayBuildingPositive;
                var colorPositiveHighlight = buildingPreviewSettings.colorOverlayBuildingPositiveHighlight;
                var colorNegative = buildingPreviewSettings.colorOverlayNegative;

                var influenceTable = GetBuilding.GetBuildingInfluenceTable(GetLegendaryBuildingType);
                foreach(var influence in influenceTable)
                {
                    if(influence.Value != 0)
                    {
                        var type = influence.Value > 0 ? GetBuilding.HasHighlightInfluencePointsForBuilding(GetLegendaryBuildingType, (BuildingType)influence.Key) ?
                                                         HighlightType.HighlightPositive : HighlightType.Positive : HighlightType.Negative;
                        var color = GetColorByType(type, colorPositive, colorNegative, colorPositiveHighlight);
                        var cellTypeIndex = GetCellTypeIndex(type);
                        buildingInfluences.Add((BuildingType)influence.Key);
                        // Add throws on a repeated key, so the influence table must not repeat a
                        // building type.
                        dataTable.Add(BuildingHash + (int)influence.Key, new CellData(color, type, influence.Value, cellTypeIndex));
                    }

                }
            }

            /// <summary>
            /// Merged buildings are only ever Positive or Negative, coloured with the
            /// merged-building colour or the shared negative colour.
            /// </summary>
            private void SetMergedBuildingInfluences()
            {
                var colorPositive = Configurations._configs.buildingPreviewSettings.colorOverlayMergedBuilding;
                var colorNegative = Configurations._configs.buildingPreviewSettings.colorOverlayNegative;

                var influenceTable = GetBuilding.GetMergedBuildingInfluenceTable(GetLegendaryBuildingType);
                foreach (var influence in influenceTable)
                {
                    if (influence.Value != 0)
                    {
                        var type = influence.Value >= 0 ? HighlightType.Positive : HighlightType.Negative;
                        var color = GetColorByType(type, colorPositive, colorNegative, Color.white);
                        var cellTypeIndex = GetCellTypeIndex(type);
                        mergedInfluences.Add((MergedBuildingType)influence.Key);
                        dataTable.Add(MergedBuildingHash + influence.Key, new CellData(color, type, influence.Value, cellTypeIndex));
                    }

                }
            }

            /// <summary>
            /// Each feature influence yields two entries with the same kind and points but separate
            /// colour sets: one under the feature key and one under the blocker key. A cell whose
            /// blocker has that feature value therefore scores the same as the feature.
            /// </summary>
            private void SetFeatureInfluences()
            {
                var buildingPreviewSettings = Configurations._configs.buildingPreviewSettings;
                var colorPositive = buildingPreviewSettings.colorOverlayFeaturePositive;
                var colorPositiveHighlight = buildingPreviewSettings.colorOverlayFeaturePositiveHighlight;
                var colorPositiveBlocker = buildingPreviewSettings.colorOverlayBlockerPositive;
                var colorPositiveHighlightBlocker = buildingPreviewSettings.colorOverlayBlockerPositiveHighlight;
                var colorNegative = buildingPreviewSettings.colorOverlayNegative;

                var influenceTable = GetBuilding.GetFeatureInfluenceTable(GetLegendaryBuildingType);
                foreach (var influence in influenceTable)
                {
                    if (influence.Value != 0)
                    {
                        var type = influence.Value > 0 ? GetBuilding.HasHighlightInfluencePointsForMapFeature(GetLegendaryBuildingType, (HexCellFeature)influence.Key) ?
                                                         HighlightType.HighlightPositive : HighlightType.Positive : HighlightType.Negative;
                        var color = GetColorByType(type, colorPositive, colorNegative, colorPositiveHighlight);
                        var blockerColor = GetColorByType(type, colorPositiveBlocker, colorNegative, colorPositiveHighlightBlocker);
                        var cellTypeIndex = GetCellTypeIndex(type);
                        featuresInfluences.Add((HexCellFeature)influence.Key);
                        dataTable.Add(FeatureHash + (int)influence.Key, new CellData(color, type, influence.Value, cellTypeIndex));
                        dataTable.Add(BlockerHash + (int)influence.Key, new CellData(blockerColor, type, influence.Value, cellTypeIndex));
                    }

                }
            }

            /// <summary>
            /// Biomes, like merged buildings, have no highlighted kind; positive values use the
            /// biome colour.
            /// </summary>
            private void SetBiomeInfluences()
            {
                var colorPositive = Configurations._configs.buildingPreviewSettings.colorOverlayBiomePositive;
                var colorPositiveHighlight = Configurations._configs.buildingPreviewSettings.colorOverlayBiomePositiveHighlight;
                var colorNegative = Configurations._configs.buildingPreviewSettings.colorOverlayNegative;

                var influenceTable = GetBuilding.GetBiomeInfluenceTable(GetLegendaryBuildingType);
                foreach (var influence in influenceTable)
                {
                    if (influence.Value != 0)
                    {
                        var type = influence.Value >= 0 ? HighlightType.Positive : HighlightType.Negative;
                        var color = GetColorByType(type, colorPositive, colorNegative, colorPositiveHighlight);
                        var cellTypeIndex = GetCellTypeIndex(type);
                        biomeInfluences.Add((HexCellBiome)influence.Key);
                        dataTable.Add(BiomeHash + influence.Key, new CellData(color, type, influence.Value, cellTypeIndex));
                    }

                }
            }

            /// <summary>
            /// The first mapping with a matching kind wins, and no match yields element 0.
            /// </summary>
            private int GetCellTypeIndex(HighlightType highlightType)
            {
                for (int i = 0; i < highlightMappings.Length; i++)
                {
                    if (highlightMappings[i].Type == highlightType)
                        return highlightMappings[i].ElementIndex;
                }
                return 0;
            }

            /// <summary>
            /// None and unknown values fall back to the positive colour.
            /// </summary>
            private Color GetColorByType(HighlightType highlightType, Color positive, Color negative, Color highlight)
            {
                switch (highlightType)
                {
                    case HighlightType.Positive:
                        return positive;
                    case HighlightType.Negative:
                        return negative;
                    case HighlightType.HighlightPositive:
                        return highlight;
                    case HighlightType.None:
                    default:
                        return positive;
                }
            }
        }

        /// <summary>
        /// One resolved highlight: the colour to show, its kind, the child element index, and the
        /// raw influence points that CompareData weighs.
        /// </summary>
        private class CellData
        {
            public Color color;
            public HighlightType cellType = HighlightType.Negative;
            public int cellTypeIndex;
            public int points;

            public CellData(Color color, HighlightType cellType, int points, int cellTypeIndex)
            {
                this.color = color;
                this.cellType = cellType;
                this.cellTypeIndex = cellTypeIndex;
                this.points = points;
            }
        }

        #endregion
    }
}
