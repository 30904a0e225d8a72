/*
 * Acts as the single overlay that drives building placement previews. CreateElements pushes the
 * two inspector flags into PreviewSystem and registers this object as the static instance. It then
 * builds the pooled elements plus one extra center element and subscribes to the current game's
 * preview events. Those callbacks switch IsActive, enable or disable the overlay, and hand the
 * actual preview work to PreviewSystem. The center element is repositioned on every
 * UpdatePositions pass, together with the pooled elements.
 */
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class PooledPreviewOverlay : UiPooledOverlay2D
    {
        /// <summary>
        /// Assigned in CreateElements, so the last overlay to create its elements is the one
        /// Instance returns.
        /// </summary>
        private static PooledPreviewOverlay instance;
        [SerializeField]
        private GameObject centerElement;
        [SerializeField]
        private bool useInternalPreviewSystem;
        [SerializeField]
        [Tooltip("Shows the center element even if not buildable.")]
        private bool showWhenNotBuildable;
        /// <summary>
        /// Interface view of the instantiated center element. It stays null until CreateElements
        /// has run, so UpdatePositions, ActivateCenterElement and DeactivateCenterElement all
        /// depend on that call having happened first.
        /// </summary>
        private IOverlayElement iCenterElement;
        public static PooledPreviewOverlay Instance
        {
            get { return instance; }
        }

        protected override void CreateElements()
        {
            PreviewSystem.UseInternalPreviewSystem = useInternalPreviewSystem;
            PreviewSystem.ShowWhenNotBuildable = showWhenNotBuildable;
            // The overlay starts inactive, and only OnCreatePreview and OnShowPreview set it back
            // to true.
            IsActive = false;
            instance = this;
            base.CreateElements();
            CreateCenterElement();
            // Game.currentGame must already exist here. These handlers are never unsubscribed
            // anywhere in this class.
            Game.currentGame.onCreatePreview += OnCreatePreview;
            Game.currentGame.onDeselectPreview += OnDeslectPreview;
            Game.currentGame.onShowPreview += OnShowPreview;
            Game.currentGame.onHidePreview += OnHidePreview;
        }

        protected override void UpdatePositions()
        {
            base.UpdatePositions();
            SetCellPosition(iCenterElement);
        }

        public override void DeactivateAll()
        {
            // The center element is not part of the base pool, so it is hidden here before the
            // base hides its own elements.
            DeactivateCenterElement();
            base.DeactivateAll();
        }

        private void CreateCenterElement()
        {
            iCenterElement = Instantiate(centerElement, canvasTransform).GetComponent<IOverlayElement>();
            // Initialize ends with Show(false), so the center element stays hidden until
            // ActivateCenterElement is called.
            iCenterElement.Initialize(-1);
        }

        public void ActivateCenterElement(int index)
        {
            // The index is passed through to Show. In UIPreviewCenterElement it selects which
            // influence-cell entry PreviewSystem reads.
            iCenterElement.Show(true, index);
            SetCellPosition(iCenterElement);
        }

        public void DeactivateCenterElement()
        {
            iCenterElement.Show(false);
        }

        #region Callbacks
        private void OnCreatePreview(Configs.Building building, Configs.LegendaryBuildingType legendaryBuildingType)
        {
            // Enters preview mode by turning the overlay on before PreviewSystem builds the
            // preview. The preview uses the building config and the game's extra card, map marker
            // and ping.
            IsActive = true;
            OnOverlayEnable();
            PreviewSystem.CreatePreview(building, legendaryBuildingType, Game.currentGame.ExtraCard, Game.currentGame.MapMarker, Game.currentGame.MapPing);
        }

        private void OnShowPreview(Buildings.BuildingPreview buildingPreview, Configs.Building building, Configs.LegendaryBuildingType legendaryBuildingTypey, Map.HexCell cell)
        {
            IsActive = true;
            PreviewSystem.ShowPreview(cell, buildingPreview);
        }

        private void OnDeslectPreview()
        {
            // This is the full exit: it disables the overlay and resets the preview.
            // OnHidePreview, by contrast, only hides the preview and leaves the overlay enabled.
            IsActive = false;
            OnOverlayDisable();
            PreviewSystem.ResetPreview();
        }

        private void OnHidePreview(Buildings.BuildingPreview buildingPreview, Configs.Building building, Map.HexCell cell)
        {
            IsActive = false;
            PreviewSystem.HidePreview();
        }
        #endregion

        /// <summary>
        /// Unity calls this when inspector values change. The guard re-pushes the flags only while
        /// a game exists, so edits made during play take effect immediately.
        /// </summary>
        private void OnValidate()
        {
            if(Game.currentGame != null)
            {
                PreviewSystem.UseInternalPreviewSystem = useInternalPreviewSystem;
                PreviewSystem.ShowWhenNotBuildable = showWhenNotBuildable;
            }
        }
    }
}
