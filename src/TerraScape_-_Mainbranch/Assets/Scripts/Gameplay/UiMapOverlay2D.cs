/*
 * Draws a per-cell UI overlay on the map. CreateOverlay instantiates a canvas under the overlay's
 * parent, spawns one element on it for each hex cell that passes IsValidCell, places it at the
 * cell's world position and registers it with MapOverlayManager for screen-space updates. Later
 * cell updates create, reposition or destroy elements, keeping the elements dictionary and the
 * manager registrations in step. While a building preview is shown, elements on cells within the
 * building's range are switched into a temporary state and restored afterwards.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Gameplay
{
    public class UiMapOverlay2D : MapOverlay
    {
        [SerializeField]
        GameObject canvasPrefab;

        [SerializeField]
        GameObject elementPrefab;

        [SerializeField]
        int sortOrder = 1;

        [SerializeField]
        bool hidePreviewArea = true;

        [SerializeField]
        protected bool useBakedIcon = true;

        // cached Objects
        protected Canvas canvas;
        protected Transform canvasTransform;
        protected CanvasGroup canvasGroup;
        protected Camera mainCamera;

        // Preview
        protected Building previewBuildingData;
        protected LegendaryBuildingType previewLegendaryBuildingType;

        // Data
        protected HexGrid hexGrid;
        /// <summary>
        /// Holds at most one element per cell. Dictionary.Add throws on a duplicate key, so a cell
        /// must be looked up before InitializeElement runs for it; OnOverlayUpdate does this lookup
        /// first.
        /// </summary>
        protected Dictionary<HexCell, IOverlayElement> elements = new Dictionary<HexCell, IOverlayElement>();

        public override void CreateOverlay(Transform parent, RectTransform buttonContainer)
        {
            base.CreateOverlay(parent, buttonContainer);

            // The canvas must exist before CreateElements runs, because every element is parented
            // to canvasTransform.
            CreateCanvas();
            SetReferences();
            CreateElements();

            TryActivateByDefault();

            InitializePreview();
        }

        public override void OnOverlayEnable()
        {
            // When the overlay is hidden, enable and disable return before the base call, so
            // canvas alpha and element flags keep their last values.
            if (IsHidden)
            {
                return;
            }

            base.OnOverlayEnable();

            canvasGroup.alpha = 1f;
            SetCanvasState(true);
            // Asks the manager to refresh element screen positions now that the canvas is visible
            // again.
            MapOverlayManager.Instance.TryUpdateScreenSpacePositions();
        }

        public override void OnOverlayDisable()
        {
            if (IsHidden)
            {
                return;
            }

            base.OnOverlayDisable();

            canvasGroup.alpha = 0f;
            SetCanvasState(false);
        }

        public override void OnOverlayUpdate(HexCell hexCell)
        {
            base.OnOverlayUpdate(hexCell);

            // There are three cases. A cell that has an element and is still valid gets
            // repositioned, re-projected and given a fresh icon. A cell whose element is no longer
            // valid has that element destroyed. A cell with no element that has become valid gets
            // one created. An invalid cell with no element is left alone.
            if (elements.TryGetValue(hexCell, out IOverlayElement overlayElement))
            {
                if (IsValidCell(hexCell))
                {
                    SetElementWorldPosition(hexCell, overlayElement);
                    MapOverlayManager.UpdateScreenSpaceElement(overlayElement);
                    SetIcon(hexCell, overlayElement);
                }
                else
                {
                    DestroyUiElement(hexCell, overlayElement);
                }

                return;
            }

            if (IsValidCell(hexCell))
            {
                CreateAndInitUiElement(hexCell);
            }
        }

        public override void Hide(bool state)
        {
            base.Hide(state);

            // The canvas object is toggled only while the overlay is active. An inactive overlay's
            // canvas already has alpha 0 from OnOverlayDisable or CreateCanvas.
            if (IsActive)
            {
                canvas.gameObject.SetActive(!state);
            }
        }

        /// <summary>
        /// The base class accepts every cell. Subclasses override this to choose which cells get
        /// elements; it is checked at creation and again on every cell update.
        /// </summary>
        protected virtual bool IsValidCell(HexCell cell)
        {
            return true;
        }

        private void SetReferences()
        {
            mainCamera = Camera.main;
        }

        // create canvas
        private void CreateCanvas()
        {
            canvas = Instantiate(canvasPrefab, Parent).GetComponent<Canvas>();
            canvas.sortingOrder = sortOrder;
            canvas.name = "Canvas - " + GetOverlayName;

            canvasGroup = canvas.GetComponent<CanvasGroup>();
            // The canvas starts invisible; alpha becomes 1 only in OnOverlayEnable.
            canvasGroup.alpha = 0f;
            canvasTransform = canvas.transform;
        }

        // spawn icons
        protected virtual void CreateElements()
        {
            var cells = Game.currentGame.hexGrid.cells;
            for (int i = 0; i < cells.Length; i++)
            {
                if (IsValidCell(cells[i]))
                {
                    CreateAndInitUiElement(cells[i]);
                }
            }
        }

        protected virtual IOverlayElement CreateAndInitUiElement(HexCell hexCell)
        {
            // elementPrefab needs a component implementing IOverlayElement. Otherwise GetComponent
            // returns null and the Initialize call fails.
            IOverlayElement overlayElement = Instantiate(elementPrefab, canvasTransform).GetComponent<IOverlayElement>();
            InitializeElement(hexCell, overlayElement);

            return overlayElement;
        }

        protected virtual IOverlayElement InitializeElement(HexCell hexCell, IOverlayElement overlayElement)
        {
            overlayElement.Initialize(0);
            SetElementWorldPosition(hexCell, overlayElement);
            SetIcon(hexCell, overlayElement);
            overlayElement.Show(true);

            AddElementToManager(overlayElement);
            elements.Add(hexCell, overlayElement);

            return overlayElement;
        }

        /// <summary>
        /// The element is unregistered from the manager before its GameObject is destroyed, so the
        /// manager never keeps a reference to a destroyed element.
        /// </summary>
        protected virtual void DestroyUiElement(HexCell hexCell, IOverlayElement overlayElement)
        {
            RemoveElementFromManager(overlayElement);

            elements.Remove(hexCell);
            Destroy(overlayElement.GetGameObject());
        }

        protected virtual bool TryGetElement(HexCell hexCell, out IOverlayElement element)
        {
            if (elements.TryGetValue(hexCell, out element))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Left empty in the base class; subclasses fill in per-cell icons, which are applied at
        /// creation and on each valid update.
        /// </summary>
        protected virtual void SetIcon(HexCell hexCell, IOverlayElement overlayElement)
        {

        }

        /// <summary>
        /// Copies the canvas state onto every element present at the time of the call. Elements
        /// created afterwards keep whatever state they start with until the next enable or disable.
        /// </summary>
        private void SetCanvasState(bool state)
        {
            foreach (KeyValuePair<HexCell, IOverlayElement> element in elements)
            {
                element.Value.IsCanvasActive = state;
            }
        }

        private void AddElementToManager(IOverlayElement overlayElement)
        {
            MapOverlayManager.AddScreenSpaceElement(overlayElement);
        }

        private void RemoveElementFromManager(IOverlayElement overlayElement)
        {
            MapOverlayManager.RemoveScreenSpaceElement(overlayElement);
        }

        protected virtual void SetElementWorldPosition(HexCell hexCell, IOverlayElement overlayElement)
        {
            Vector3 worldPos = hexCell.WorldPosition;
            overlayElement.SetWorldPosition(worldPos);
        }

        #region Preview
        /// <summary>
        /// Preview tracking is set up only when hidePreviewArea is true. Otherwise no preview
        /// callbacks are subscribed and the preview fields stay unset.
        /// </summary>
        private void InitializePreview()
        {
            if (!hidePreviewArea)
            {
                return;
            }

            // Subscribes to every cell's onPreview event, so a preview on any cell reaches
            // OnHexcellPreview.
            AddPreviewCallback();

            hexGrid = Game.currentGame.hexGrid;
            Game.currentGame.onCreatePreview += OnCreatePreview;
            Game.currentGame.onDeselectPreview += OnDeselectPreview;
        }

        private void AddPreviewCallback()
        {
            var cells = Game.currentGame.hexGrid.cells;
            for (int i = 0; i < cells.Length; i++)
            {
                cells[i].onPreview += OnHexcellPreview;
            }
        }

        protected virtual void OnCreatePreview(Building building, LegendaryBuildingType legendaryBuildingType)
        {
            previewBuildingData = building;
            previewLegendaryBuildingType = legendaryBuildingType;
        }

        protected virtual void OnDeselectPreview()
        {
            previewBuildingData = null;
        }

        /// <summary>
        /// Preview changes are ignored while the overlay is inactive.
        /// </summary>
        protected virtual void OnHexcellPreview(HexCell hexCell, bool state)
        {
            if (!IsActive)
            {
                return;
            }

            SetStateForPreviewRange(hexCell, state);
        }

        /// <summary>
        /// A true state restores the element's saved state, for example when a previewed cell is
        /// entered. A false state puts the element into its temporary state. Cells without an
        /// element are skipped.
        /// </summary>
        protected void SetStateForPreviewBuilding(HexCell hexCell, bool state)
        {
            if (elements.TryGetValue(hexCell, out IOverlayElement temp))
            {
                if (state)
                {
                    temp.RestoreState();
                    return;
                }

                temp.SetTempState(state);
            }
        }

        protected virtual void SetStateForPreviewRange(HexCell hexCell, bool state)
        {
            // A range of 0 affects only the previewed cell itself. Any other range expands to
            // coordinates around the cell via GetCellCoordsInRange.
            if (previewBuildingData.GetRange(previewLegendaryBuildingType) == 0)
            {
                SetStateForPreviewBuilding(hexCell, state);
                return;
            }

            var cells = hexCell.GetCellCoordsInRange(previewBuildingData.GetRange(previewLegendaryBuildingType));

            for (int i = 0; i < cells.Count; i++)
            {
                HexCell cell = hexGrid.GetCell(cells[i]);

                // Coordinates that fall outside the grid resolve to null and are skipped, so
                // previews near the map edge touch only existing cells.
                if (cell != null)
                {
                    SetStateForPreviewBuilding(cell, state);
                }
            }
        }
        #endregion
    }
}
