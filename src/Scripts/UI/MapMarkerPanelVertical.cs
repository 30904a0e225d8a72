/*
 * A marker panel with a lazily found static instance that can highlight its buttons. Initialize
 * preselects the first color button and reports it to the game. The Set…Active methods highlight
 * only the buttons of a given type, and the Deselect methods clear one group or both. The select
 * overrides only forward to the base class, so using a button doesn't change these highlights
 * here.
 */
using UnityEngine;
using TerraScape.Configs;
using TerraScape.Gameplay;

namespace TerraScape.UI
{
    public class MapMarkerPanelVertical : MapMarkerPanel
    {
        private static MapMarkerPanelVertical instance;

        public static MapMarkerPanelVertical Instance
        {
            get
            {
                // Awake or a previous lookup normally fills the field; otherwise FindObjectOfType
                // searches the scene and returns null if no active panel exists.
                if (instance == null)
                    instance = FindObjectOfType<MapMarkerPanelVertical>();

                return instance;
            }
        }

        public override void Start()
        {
            base.Start();
        }

        private void Awake()
        {
            instance = this;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            instance = null;
        }

        public void Initialize()
        {
            // With no color buttons nothing is selected, and the game gets no initial color.
            if (mapMarkerColorButtons.Length != 0)
            {
                // The first button is cleared, then set again through SetMarkerColorButtonActive,
                // which also deselects every other color button.
                mapMarkerColorButtons[0].SelectButton(false);
                SetMarkerColorButtonActive(mapMarkerColorButtons[0].MarkerType);
                Game.currentGame.OnMapMarkerColorSelected(mapMarkerColorButtons[0].MarkerType);
            }
        }

        public override void SelectMarker(MapMarkerType markerType)
        {
            base.SelectMarker(markerType);
        }

        public override void SelectMarkerColor(MapMarkerColorType markerColorType)
        {
            base.SelectMarkerColor(markerColorType);
        }

        public void DeselectAllButtons()
        {
            DeselectAllMarkerButtons();
            DeselectAllMarkerColorButtons();
        }

        public void DeselectAllMarkerButtons()
        {
            for (int i = 0; i < mapMarkerButtons.Length; i++)
            {
                mapMarkerButtons[i].SelectButton(false);
            }
        }

        public void DeselectAllMarkerColorButtons()
        {
            for (int i = 0; i < mapMarkerColorButtons.Length; i++)
            {
                mapMarkerColorButtons[i].SelectButton(false);
            }
        }

        public void SetMarkerButtonActive(MapMarkerType markerType)
        {
            for (int i = 0; i < mapMarkerButtons.Length; i++)
            {
                // Each button whose type matches is selected and every other is deselected; if
                // none match, all end up deselected.
                mapMarkerButtons[i].SelectButton(mapMarkerButtons[i].MarkerType == markerType);
            }
        }

        public void SetMarkerColorButtonActive(MapMarkerColorType markerColorType)
        {
            for (int i = 0; i < mapMarkerColorButtons.Length; i++)
            {
                mapMarkerColorButtons[i].SelectButton(mapMarkerColorButtons[i].MarkerType == markerColorType);
            }
        }
    }
}
