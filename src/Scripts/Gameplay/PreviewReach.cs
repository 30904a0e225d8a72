/*
 * Shows a reach indicator for the building being placed, sized to the building's range and kept at
 * the preview's position. It subscribes to the current game's preview events on Awake and
 * unsubscribes on destroy. Creating a preview captures the building and related context and scales
 * the indicator. Showing it moves the indicator to the hovered cell and turns it on, and Update
 * then follows the preview each frame. Hiding only turns it off, while deselecting turns it off
 * and also clears the captured state.
 */
using TerraScape.Buildings;
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class PreviewReach : MonoBehaviour
    {
        /// <summary>
        /// Switched on and off together with IsActive; positionedGameobject is moved to the preview
        /// and scaledGameobject is resized to the range.
        /// </summary>
        [SerializeField] private GameObject activatedGameobject;
        [SerializeField] private GameObject positionedGameobject;
        [SerializeField] private GameObject scaledGameobject;

        private BuildingPreview currentBuildingPreview;
        private int currentRange;
        private HexCell currentCell;
        private float currentScale;

        private Building currentBuilding;
        private ExtraCard currentExtraCard;
        private MapMarker currentMarker;
        private MapPing currentPing;
        private LegendaryBuildingType currenLegendaryBuildingType;

        private Vector3 currentPosition = Vector3.zero;

        public bool IsActive { get; protected set; }

        /// <summary>
        /// Because subscription happens in Awake, Game.currentGame must already exist when this
        /// component wakes.
        /// </summary>
        private void Awake()
        {
            Initialize();
        }

        private void Initialize()
        {
            Game.currentGame.onCreatePreview += OnCreatePreview;
            Game.currentGame.onDeselectPreview += OnDeselectPreview;
            Game.currentGame.onShowPreview += OnShowPreview;
            Game.currentGame.onHidePreview += OnHidePreview;
        }

        private void OnDestroy()
        {
            Game.currentGame.onCreatePreview -= OnCreatePreview;
            Game.currentGame.onDeselectPreview -= OnDeselectPreview;
            Game.currentGame.onShowPreview -= OnShowPreview;
            Game.currentGame.onHidePreview -= OnHidePreview;
        }

        /// <summary>
        /// Runs each frame while active, so the indicator tracks the preview's own position rather
        /// than only the cell it had when shown.
        /// </summary>
        private void Update()
        {
            if (IsActive && currentBuildingPreview != null)
            {
                UpdatePosition(currentBuildingPreview.position);
            }
        }

        private void OnCreatePreview(Building building, LegendaryBuildingType legendaryBuildingType)
        {
            currentBuilding = building;
            currenLegendaryBuildingType = legendaryBuildingType;
            currentExtraCard = Game.currentGame.ExtraCard;
            currentMarker = Game.currentGame.MapMarker;
            currentPing = Game.currentGame.MapPing;

            if (CheckActivation())
            {
                SetBuildingRange();
            }
        }

        private void OnShowPreview(BuildingPreview buildingPreview, Building building, LegendaryBuildingType legendaryBuildingType, HexCell cell)
        {
            currentBuildingPreview = buildingPreview;

            // Activation is judged on the building captured by the last OnCreatePreview, not on
            // the building argument passed here.
            if (CheckActivation())
            {
                UpdateCell(cell);
                SetActive(true);
            }
        }

        private void OnDeselectPreview()
        {
            // The reset runs only when this call actually turned the indicator off, so a deselect
            // while already hidden keeps the captured building.
            if (SetActive(false))
            {
                ResetPreview();
            }
        }

        private void OnHidePreview(BuildingPreview buildingPreview, Building building, HexCell cell)
        {
            // Hiding keeps the captured building, range and cell, so a later show reuses them.
            SetActive(false);
        }

        /// <summary>
        /// Uses the same range rule as SetBuildingRange: a Keep takes the larger of its own range
        /// and the configured keep range, so it can show reach even when its own range is zero.
        /// </summary>
        private bool CheckActivation()
        {
            if (currentBuilding != null)
            {
                if (currentBuilding.BuildingType == BuildingType.Keep)
                {
                    return Mathf.Max(currentBuilding.GetRange(currenLegendaryBuildingType), Configurations._configs.buildings.KeepBuildingRange) > 0;
                }
                else
                {
                    return currentBuilding.GetRange(currenLegendaryBuildingType) > 0;
                }
            }
            return false;
        }

        private void SetBuildingRange()
        {
            currentRange = 0;

            if (currentBuilding != null)
            {
                if (currentBuilding.BuildingType == BuildingType.Keep)
                {
                    currentRange = Mathf.Max(currentBuilding.GetRange(currenLegendaryBuildingType), Configurations._configs.buildings.KeepBuildingRange);
                }
                else
                {
                    currentRange = currentBuilding.GetRange(currenLegendaryBuildingType);
                }
                if (currentRange > 0)
                {
                    // Covers the center plus the range on each side; for example, range 2 gives a
                    // scale of 5 on x and z, with y left at 1.
                    currentScale = 1 + 2 * currentRange;
                    scaledGameobject.transform.localScale = new Vector3(currentScale, 1, currentScale);
                }
            }
        }

        private bool SetActive(bool active)
        {
            // Returns true only when the state really changes, which lets OnDeselectPreview skip
            // the reset when nothing changed.
            if (IsActive != active)
            {
                IsActive = active;
                activatedGameobject.SetActive(active);
                return true;
            }
            return false;
        }

        private void UpdateCell(HexCell cell)
        {
            // Moves the indicator only when the cell changes; Update handles movement while the
            // same preview stays shown.
            if (currentCell != cell)
            {
                currentCell = cell;
                UpdatePosition(cell.Position);
            }
        }

        private void UpdatePosition(Vector3 position)
        {
            // The cached position skips transform writes when the position has not changed.
            if (currentPosition != position)
            {
                currentPosition = position;
                positionedGameobject.transform.position = position;
            }
        }

        private void ResetPreview()
        {
            // The preview reference and scale are kept, and Update ignores them while IsActive is
            // false.
            currentRange = 0;
            currentBuilding = null;
            currentExtraCard = null;
            currentMarker = null;
            currentPing = null;
            currentCell = null;
        }
    }
}
