using TerraScape.Configs;
using TerraScape.Map;
using TerraScape.Optimizations;
using UnityEngine;
using System;
using System.Collections.Generic;
using TerraScape.Buildings;

namespace TerraScape.Gameplay
{
    public static class PreviewSystem
    {
        private static BuildingPreviewSettings _previewSettings;
        private static HexGrid _hexGrid;
        private static int _buildingRange;

        private static Building _currentBuilding;
        private static ExtraCard _currentExtraCard;
        private static MapMarker _currentMarker;
        private static MapPing _currentPing;
        private static LegendaryBuildingType _currentLegendaryBuildingType;

        private static BuildingPreview _buildingPreview;
        private static List<HexCoordinates> _currentRangeCoordinates;
        private static List<InfluenceCellData> _currentCellData;

        private static int _currentPoints;
        private static int _biomePoints;

        private static bool _buildable;

        private static HexCell _currentHexcell;

        private static bool _useInternalPreviewSystem;

        private static int _influenceIndex;

        public static bool UseInternalPreviewSystem
        {
            get { return _useInternalPreviewSystem; }
            set
            {
                _useInternalPreviewSystem = value;
#if !TS_HEADLESS
                Game.currentGame.InternalUpdatePreview = value;
#endif
            }
        }

        public static event Action onCompleteUpdateData;
        public static event Action onBeforeUpdateData;




        public struct InfluenceCellData
        {
            public int buildingPoints;
            public int featurePoints;
            public int blockerPoints;
            public int mergedBuildingPoints;
            public int keepPoints;
            public Vector3 customPosition;
            public HexCell cell;

            public bool Show()
            {
                return TotalAmount() != 0;
            }

            public int TotalAmount()
            {
                return buildingPoints + featurePoints + blockerPoints + mergedBuildingPoints + keepPoints;
            }

            public Vector3 GetPosition()
            {
                if (keepPoints + mergedBuildingPoints > 0)
                {
                    return customPosition;
                }
                return cell.WorldPosition;
            }

            public override string ToString()
            {
                return
                    $"Building: {buildingPoints}, Feature: {featurePoints}, " +
                    $"Blocker: {blockerPoints}, Merge: {mergedBuildingPoints}, Keep: {keepPoints}, Position: {customPosition}";
            }
        }

        public static List<InfluenceCellData> GetInflunceCellDatas => _currentCellData;
        public static bool ShowWhenNotBuildable { get; set; }

        #region PreviewSystem

        public static void CreatePreview(Building building, LegendaryBuildingType legendaryBuildingType, 
            ExtraCard extraCard, MapMarker marker, MapPing ping)
        {
            if (_useInternalPreviewSystem)
            {
                return;
            }

            if (_hexGrid == null)
            {
                _hexGrid = Game.currentGame.hexGrid;
            }

            if (_previewSettings == null)
            {
                _previewSettings = Configurations._configs.buildingPreviewSettings;
            }

            _currentExtraCard = extraCard;
            _currentBuilding = building;
            _currentMarker = marker;
            _currentPing = ping;
            _currentLegendaryBuildingType = legendaryBuildingType;
            SetBuildingRange();
        }

        public static void ShowPreview(HexCell cell, BuildingPreview buildingPreview)
        {
            if (_useInternalPreviewSystem)
            {
                return;
            }

            _buildingPreview = buildingPreview;
            _buildable = buildingPreview.Buildable;

            if (SetCurrentHexcell(cell))
            {
                SetCellHighlights(false);
                UpdateRange(cell); // has to be before SetPreviewState on mapFeatures
                SetPreviewState(false);
                UpdatePointsAndHighlighting();
            }
        }

        public static void UpdatePreview(HexCell cell)
        {
            if (_useInternalPreviewSystem)
            {
                return;
            }

            _buildable = false;
            _buildable = _buildingPreview.Buildable;

            if (cell == _currentHexcell && _currentHexcell != null && _currentRangeCoordinates != null)
            {
                SetCellHighlights(false);
                UpdateRange(cell);
                SetPreviewState(false);
                UpdatePointsAndHighlighting();
            }
        }

        public static void UpdateCurrentPreview()
        {
            if (_useInternalPreviewSystem)
            {
                return;
            }

            if (_currentBuilding == null)
            {
                return;
            }

            if (_currentHexcell == null)
            {
                return;
            }

            UpdatePreview(_currentHexcell);
        }

        public static void HidePreview()
        {
            if (_useInternalPreviewSystem)
            {
                return;
            }

            SetPreviewState(true);
            DisablePreview();
            SetCellHighlights(false);
            _currentHexcell = null;
            _currentRangeCoordinates = null;
            _currentCellData = null;
        }

        public static void ResetPreview()
        {
            if (_useInternalPreviewSystem)
            {
                return;
            }

            _currentExtraCard = null;
            _currentBuilding = null;
            _currentMarker = null;
            _currentRangeCoordinates = null;
            _currentCellData = null;
            _currentHexcell = null;
            _buildingRange = 0;
            _currentPoints = 0;
            _biomePoints = 0;
            _influenceIndex = 0;
            onCompleteUpdateData = null;
            onBeforeUpdateData = null;
        }

        public static InfluenceCellData GetInflunceCellData(int index)
        {
            if (_currentCellData == null)
            {
                return new();
            }

            if (index < _currentCellData.Count)
            {
                return _currentCellData[index];
            }
            else
            {
                return new();
            }
        }

        #endregion

        public static void SetAnimatedRangeLabelsOnBuild(HexCell hexCell)
        {
            int count = _currentCellData.Count;

            for (int i = 0; i < count; i++)
            {
                if (_currentCellData[i].TotalAmount() == 0)
                {
                    continue;
                }

                Vector3 pos = _currentCellData[i].GetPosition();
                Vector3 pos2 = new Vector3(pos.x, pos.y + _previewSettings.InfluenceAddedHeight, pos.z);
                GameObject gO = ObjectPool.Spawn(_previewSettings.InfluenceParticle, pos2, Quaternion.identity);
                InfluenceParticleSystem ips = gO.GetComponent<InfluenceParticleSystem>();

                Vector3 cellPos = hexCell.WorldPosition;
                Vector3 cellPos2 = new Vector3(cellPos.x, cellPos.y + _previewSettings.InfluenceAddedHeight, cellPos.z);

                ips.Initialize(_currentCellData[i]
                    , cellPos2
                    , _previewSettings.InfluenceDuration
                    , _previewSettings.InfluenceDirLerpCurve
                    , _previewSettings.InfluenceDelay
                    , _previewSettings.InfluenceAddedHeight
                    , _previewSettings.InflucenceTotalPointsSizeMultiplier
                    , _previewSettings.InfluencePositiveColor
                    , _previewSettings.InfluenceNegativeColor
                    , _previewSettings.InfluenceParticle);
            }

        }

        public static int GetTotalPoints()
        {
            return _currentPoints;
        }

        public static int GetBiomePoints()
        {
            return _biomePoints;
        }

        public static int GetPointsBudget()
        {
            if (_currentBuilding == null)
            {
                return 0;
            }
            return _currentBuilding.QualityPoints;
        }

        #region Update

        private static void UpdateRange(HexCell cell)
        {
            _currentRangeCoordinates = cell.GetCellCoordsInRange(_buildingRange);
#if !TS_HEADLESS
            Game.currentGame.SetPreviewRangeCoordinates(_currentRangeCoordinates);
#endif
        }

        private static void SetBuildingRange()
        {
            if (_currentBuilding == null)
            {
                _buildingRange = 0;
                return;
            }
            if (_currentBuilding.BuildingType == BuildingType.Keep)
            {
                _buildingRange = Mathf.Max(_currentBuilding.GetRange(LegendaryBuildingType.None)
                    , Configurations._configs.buildings.KeepBuildingRange);
                return;
            }
            _buildingRange = _currentBuilding.GetRange(_currentLegendaryBuildingType);
        }

        private static void UpdatePointsAndHighlighting()
        {
            if (_currentRangeCoordinates == null)
            {
#if !TS_HEADLESS
                Game.currentGame.SetCurrentPreviewPoints(0);
#endif
                return;
            }

            onBeforeUpdateData?.Invoke();

            _currentPoints = _currentBuilding != null ? _currentBuilding.BasePoints : 0;

            _currentCellData = new(_currentRangeCoordinates.Count);
            _influenceIndex = -1;

            UpdateCellElements();
#if !TS_HEADLESS
            Game.currentGame.SetCurrentPreviewPoints(_currentPoints);
#endif
            onCompleteUpdateData?.Invoke();
            PooledPreviewOverlay.Instance.DisableActiveElementAfterIndex(_influenceIndex);
        }

        private static void UpdateCellElements()
        {
            int count = _currentRangeCoordinates.Count;
            List<string> multiCellObjectIds = new();

            for (int i = 0; i < count; i++)
            {
                HexCell cell = _hexGrid.GetCell(_currentRangeCoordinates[i]);
                int featurePoints = 0;
                int blockerPoints = 0;
                int buildingPoints = 0;
                int mergedBuildingPoints = 0;
                int keepPoints = 0;
                Vector3 customPosition = Vector3.zero;

                if (cell == null || cell.IsGhostCell || cell.IsHalfOrThirdCell)
                {
                    SetCellPointsElement(cell, false, buildingPoints, featurePoints, blockerPoints
                        , mergedBuildingPoints, keepPoints, customPosition);
                    continue;
                }

                if (IsMarkerCell(cell))
                {
                    break;
                }

                if (IsPingCell(cell))
                {
                    break;
                }

                if (IsExtraCardCell(cell))
                {
                    break;
                }

                if (IsKeepPreview(cell))
                {
                    SetCellPointsElement(cell, false, buildingPoints, featurePoints, blockerPoints
                        , mergedBuildingPoints, keepPoints, customPosition);
                    continue;
                }

                if (IsCenterBuildingCell(cell))
                {
                    if (_buildingPreview.Buildable || ShowWhenNotBuildable)
                    {
                        SetCellPointsElement(cell, true, buildingPoints, featurePoints, blockerPoints
                            , mergedBuildingPoints, keepPoints, customPosition);
                    }
                    else if (!_buildingPreview.Buildable)
                    {
                        PooledPreviewOverlay.Instance.DeactivateCenterElement();
                    }
                    continue;
                }

                if (IsKeep(cell, out keepPoints, out customPosition, ref multiCellObjectIds))
                {
                    SetCellPointsElement(cell, false, buildingPoints, featurePoints, blockerPoints
                        , mergedBuildingPoints, keepPoints, customPosition);
                    continue;
                }

                if (IsBuilding(cell, out buildingPoints))
                {
                    SetCellPointsElement(cell, false, buildingPoints, featurePoints, blockerPoints
                        , mergedBuildingPoints, keepPoints, customPosition);
                    continue;
                }

                if (IsMergedBuilding(cell, out mergedBuildingPoints, out customPosition, ref multiCellObjectIds))
                {
                    SetCellPointsElement(cell, false, buildingPoints, featurePoints, blockerPoints
                        , mergedBuildingPoints, keepPoints, customPosition);
                    continue;
                }

                if (IsFeature(cell, out featurePoints, out blockerPoints))
                {
                    SetCellPointsElement(cell, false, buildingPoints, featurePoints, blockerPoints
                        , mergedBuildingPoints, keepPoints, customPosition);
                    continue;
                }

                SetCellHighlight(cell, true, false, _previewSettings.colorRange);
            }
        }

        #endregion

        #region Type checks

        private static bool IsMarkerCell(HexCell cell)
        {
            if (_currentMarker == null)
            {
                return false;
            }

            if (!_buildingPreview.Buildable)
            {
                SetCellHighlight(cell, true, true, _previewSettings.colorPreviewNotBuildable);
                PooledPreviewOverlay.Instance.DeactivateCenterElement();
            }
            else
            {
                SetCellHighlight(cell, true, true, _previewSettings.colorPreviewMarker);
            }
            return true;
        }

        private static bool IsPingCell(HexCell cell)
        {
            if (_currentPing == null)
            {
                return false;
            }

            if (!_buildingPreview.Buildable)
            {
                SetCellHighlight(cell, true, true, _previewSettings.colorPreviewNotBuildable);
                PooledPreviewOverlay.Instance.DeactivateCenterElement();
            }
            else
            {
                SetCellHighlight(cell, true, true, _previewSettings.colorPreviewMarker);
            }
            return true;
        }

        private static bool IsExtraCardCell(HexCell cell)
        {
            if (_currentExtraCard == null)
            {
                return false;
            }

            if (!_buildingPreview.Buildable)
            {
                SetCellHighlight(cell, true, true, _previewSettings.colorPreviewNotBuildable);
                PooledPreviewOverlay.Instance.DeactivateCenterElement();
            }
            else
            {
                if (_currentExtraCard.CardType == ExtraCardType.DemolishBuilding)
                {
                    Building building = Configurations._configs.buildings.GetBuildingByType(cell.BuildingType);
                    _currentPoints = building != null ? building.QualityPenalty : 0;
                    SetCellPointsElement(cell, true, 0, 0, 0, 0, 0, new());
                }
                else if (_currentExtraCard.CardType == ExtraCardType.DemolishMergedBuilding)
                {
                    MergedBuilding building = Configurations._configs.mergedBuildings.GetMergedBuildingByType(cell.MergedBuildingType);
                    _currentPoints = building != null ? building.DemolitionPenalty : 0;
                    SetCellPointsElement(cell, true, 0, 0, 0, 0, 0, new());
                }
                else if (_currentExtraCard.Points != 0)
                {
                    _currentPoints = _currentExtraCard.Points;
                    SetCellPointsElement(cell, true, 0, 0, 0, 0, 0, new());
                }
                SetCellHighlight(cell, true, true, _previewSettings.colorPreviewExtra);
            }
            return true;
        }

        private static bool IsKeepPreview(HexCell cell)
        {
            if (_currentBuilding.BuildingType != BuildingType.Keep)
            {
                return false;
            }
#if !TS_HEADLESS
            _currentPoints = Game.currentGame.localPlayer.GetNextKeepUpgradeStep().additionalPoints;
#endif
            SetCellHighlight(cell, true, !_buildable, _buildable ? _previewSettings.colorPreviewBuildable: _previewSettings.colorPreviewNotBuildable);
            return true;
        }

        private static bool IsCenterBuildingCell(HexCell cell)
        {
            if (cell != _currentHexcell)
            {
                return false;
            }
            int biomePoints = _currentBuilding.GetInfluencePointsForMapBiome(_currentLegendaryBuildingType, cell.CurrentBiome);
            Color color = _buildable ? _previewSettings.colorPreviewBuildable : _previewSettings.colorPreviewNotBuildable;

            if (_buildable && cell.CurrentBiome != HexCellBiome.None && biomePoints != 0)
            {
                _currentPoints += biomePoints;
                if (biomePoints == 0)
                {
                    color = _previewSettings.colorPreviewBuildable;
                }
                else if (biomePoints > 0)
                {
                    color = _previewSettings.colorPreviewBuildableBiomePositive;
                }
                else
                {
                    color = _previewSettings.colorPreviewBuildableBiomeNegative;
                }
            }
            SetPreviewBiome(cell, false);
            _biomePoints = biomePoints;
            SetCellHighlight(cell, true, !_buildable, color);
            return true;
        }

        private static bool IsKeep(HexCell cell, out int keepPoints, out Vector3 customPosition, ref List<string> multiCellObjectIds)
        {
            keepPoints = 0;
            customPosition = Vector3.zero;

            if (cell.BuildingType != BuildingType.Keep)
            {
                return false;
            }

            keepPoints = _currentBuilding.GetInfluencePointsForBuilding(_currentLegendaryBuildingType, cell.BuildingType);

            if (!cell.placedBuilding.HasDecalHighlight)
            {
                // Is not the a building from the prefab
                HighlightBuildingCell(cell, keepPoints);
            }

            if (CanAddPoints(cell, ref multiCellObjectIds))
            {
                if (cell.placedBuilding.HasDecalHighlight && keepPoints != 0)
                {
                    cell.placedBuilding.SetHighlightDecalState(true);
                }
                customPosition = GetKeepPosition(cell);
                _currentPoints += keepPoints;
            }
            else
            {
                keepPoints = 0;
            }
            return true;
        }

        private static bool IsBuilding(HexCell cell, out int buildingPoints)
        {
            buildingPoints = 0;

            if (cell.BuildingType == BuildingType.None)
            {
                return false;
            }

            buildingPoints = _currentBuilding.GetInfluencePointsForBuilding(_currentLegendaryBuildingType, cell.BuildingType);
            _currentPoints += buildingPoints;
            HighlightBuildingCell(cell, buildingPoints);
            return true;
        }

        private static void HighlightBuildingCell(HexCell cell, int points)
        {
            if (cell.placedBuilding.HasDecalHighlight)
            {
                // Decal exists but is the a building from the prefab

                if (points != 0)
                {
                    cell.placedBuilding.SetHighlightDecalState(true);
                }
                return;
            }

            Color color = _previewSettings.colorRangeBuildingNeutral;
            if (points > 0 && _currentBuilding.HasHighlightInfluencePointsForBuilding(_currentLegendaryBuildingType, cell.BuildingType))
            {
                color = _previewSettings.colorRangeBuildingPositiveHighlighted;
            }
            else if (points == 0)
            {
                color = _previewSettings.colorRangeBuildingNeutral;
            }
            else if (points > 0)
            {
                color = _previewSettings.colorRangeBuildingPositive;
            }
            else if (points < 0)
            {
                color = _previewSettings.colorRangeBuildingNegative;
            }
            SetCellHighlight(cell, true, false, color);
        }

        private static Vector3 GetKeepPosition(HexCell cell)
        {
#if !TS_HEADLESS
            return GameData.loadedData.GetBuiltBuildingCached(BuildingType.Keep, cell.builtObjectId).GetHexCell().Position;
#else
            return Vector3.zero;
#endif
        }

        private static bool IsFeature(HexCell cell, out int featurePoints, out int blockerPoints)
        {
            featurePoints = 0;
            blockerPoints = 0;

            if (cell.CurrentFeatureType == HexCellFeature.None && cell.BlockerType == HexCellFeature.None)
            {
                return false;
            }

            featurePoints = _currentBuilding.GetInfluencePointsForMapFeature(_currentLegendaryBuildingType, cell.CurrentFeatureType);
            blockerPoints = _currentBuilding.GetInfluencePointsForMapFeature(_currentLegendaryBuildingType, cell.BlockerType);
            _currentPoints += featurePoints + blockerPoints;

            Color color = _previewSettings.colorRangeMapNeutral;
            if (FeatureHighlight(blockerPoints, cell.BlockerType) || FeatureHighlight(featurePoints, cell.CurrentFeatureType))
            {
                color = _previewSettings.colorRangeMapPositiveHighlight;
            }
            else if (blockerPoints + featurePoints == 0)
            {
                color = _previewSettings.colorRangeMapNeutral;
            }
            else if (blockerPoints + featurePoints > 0)
            {
                color = _previewSettings.colorRangeMapPositive;
            }
            else if (blockerPoints + featurePoints < 0)
            {
                color = _previewSettings.colorRangeMapNegative;
            }
            cell.Highlight(true, color, true);
            return true;
        }

        private static bool FeatureHighlight(int points, HexCellFeature feature)
        {
            if (points > 0 && _currentBuilding.HasHighlightInfluencePointsForMapFeature(_currentLegendaryBuildingType, feature))
            {
                return true;
            }
            return false;
        }

        private static bool IsMergedBuilding(HexCell cell, out int mergedBuildingPoints, out Vector3 customPosition, ref List<string> multiCellObjectIds)
        {
            mergedBuildingPoints = 0;
            customPosition = Vector3.zero;

            if (cell.MergedBuildingType == MergedBuildingType.None)
            {
                return false;
            }

            mergedBuildingPoints = _currentBuilding.GetInfluencePointsForMergedBuilding(_currentLegendaryBuildingType, cell.MergedBuildingType);

            if (CanAddPoints(cell, ref multiCellObjectIds))
            {
                if (mergedBuildingPoints != 0)
                {
                    cell.placedBuilding?.SetHighlightDecalState(true);
                }
                customPosition = GetMergedBuildingPosition(cell);
                _currentPoints += mergedBuildingPoints;
            }
            else
            {
                mergedBuildingPoints = 0;
            }
            return true;
        }

        private static Vector3 GetMergedBuildingPosition(HexCell cell)
        {
            if (_previewSettings.mergedBuildingPointsPosition == MergedBuildingPointsPosition.Center)
            {
#if !TS_HEADLESS
                return GameData.loadedData.GetBuiltMergedBuildingCached(cell.MergedBuildingType, cell.builtObjectId).GetCenterPosition();
#else
                return Vector3.zero;
#endif
            }
            return cell.WorldPosition;
        }
        #endregion

        #region Cell Highlighting
        private static void SetCellPointsElement(HexCell cell, bool isCenter, int buildingPoints, int featurePoints, int blockerPoints, int mergedBuildingPoints, int keepPoints, Vector3 customPosition)
        {
            _currentCellData.Add(new InfluenceCellData()
            {
                blockerPoints = blockerPoints,
                buildingPoints = buildingPoints,
                featurePoints = featurePoints,
                mergedBuildingPoints = mergedBuildingPoints,
                keepPoints = keepPoints,
                customPosition = customPosition,
                cell = cell
            });

            if (isCenter)
            {
                PooledPreviewOverlay.Instance.ActivateCenterElement(_currentCellData.Count - 1);
            }

            InfluenceCellData listData = _currentCellData[_currentCellData.Count - 1];
            if (listData.Show())
            {
                _influenceIndex++;
                PooledPreviewOverlay.Instance.TryUpdateElementAtIndex(_influenceIndex, _currentCellData.Count - 1);
            }
        }

        private static void SetPreviewBiome(HexCell cell, bool reset)
        {
            if (_currentBuilding.ChangeMapBiomeOnPreview)
            {
                if (reset)
                {
                    cell.PreviewBiome = HexCellBiome.None;
                    return;
                }
                cell.PreviewBiome = _currentBuilding.ChangedMapBiome;
            }
        }

        private static bool SetCurrentHexcell(HexCell cell)
        {
            if (_currentHexcell != cell)
            {
                SetPreviewState(true);

                if (_currentHexcell != null)
                {
                    _currentHexcell.onChangeBiome -= UpdatePreview;
                }
                _currentHexcell = cell;

                if (_currentHexcell != null)
                {
                    _currentHexcell.onChangeBiome += UpdatePreview;
                }
                return true;
            }
            return false;
        }

        private static void SetCellHighlight(HexCell cell, bool highlight, bool showFeature, Color color)
        {
            cell.Highlight(highlight, color, showFeature);
        }

        private static void SetCellHighlights(bool state)
        {
            if (_currentRangeCoordinates == null)
            {
                return;
            }

            int count = _currentRangeCoordinates.Count;

            for (int i = 0; i < count; i++)
            {
                HexCell cell = _hexGrid.GetCell(_currentRangeCoordinates[i]);
                if (cell != null)
                {
                    if (cell.placedBuilding != null)
                    {
                        cell.placedBuilding.SetHighlightDecalState(false);
                    }
                    cell.Highlight(state, _previewSettings.colorPreviewBuildable, true);
                }
            }
        }

        #endregion

        #region SettingsState
        private static void SetPreviewState(bool state)
        {
            if (_currentBuilding == null)
            {
                return;
            }

#if !TS_HEADLESS
            if (_currentRangeCoordinates != null && _currentBuilding.BuildingType == BuildingType.Keep)
            {
                int count = _currentRangeCoordinates.Count;

                for (int i = 0; i < count; i++)
                {
                    HexCell cell = _hexGrid.GetCell(_currentRangeCoordinates[i]);
                    if (cell == null)
                    {
                        continue;
                    }
                    SetPreviewBiome(cell, true);
                    cell.onPreview?.Invoke(cell, state);
                }
            }
            else
#endif
            if (_currentHexcell != null)
            {
                SetPreviewBiome(_currentHexcell, true);
                _currentHexcell.onPreview?.Invoke(_currentHexcell, state);
            }
        }

        private static void DisablePreview()
        {
            if (_currentRangeCoordinates == null)
            {
                return;
            }
            PooledPreviewOverlay.Instance.DeactivateAll();
        }

        #endregion

        private static bool CanAddPoints(HexCell cell, ref List<string> multiCellObjectIds)
        {
            if (!multiCellObjectIds.Contains(cell.builtObjectId))
            {
                multiCellObjectIds.Add(cell.builtObjectId);
                return true;
            }
            return false;
        }
    }

}
