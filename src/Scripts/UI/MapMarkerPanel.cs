/*
 * Connects marker shape and color buttons to the running game. On Start, each button gets a
 * callback that passes the button's type to Game.currentGame. Subclasses may override both select
 * methods.
 */
using UnityEngine;
using TerraScape.Configs;
using TerraScape.Gameplay;

namespace TerraScape.UI
{
    public class MapMarkerPanel : Panel
    {
        [SerializeField] protected MapMarkerButton[] mapMarkerButtons;
        [SerializeField] protected MapMarkerColorButton[] mapMarkerColorButtons;

        public override void Start()
        {
            base.Start();

            Initialize();
        }

        private void Initialize()
        {
            for (int i = 0; i < mapMarkerButtons.Length; i++)
            {
                // Each button stores this method and calls it with its own marker type when used.
                mapMarkerButtons[i].Initialize(SelectMarker);
            }

            for (int i = 0; i < mapMarkerColorButtons.Length; i++)
            {
                mapMarkerColorButtons[i].Initialize(SelectMarkerColor);
            }
        }

        public virtual void SelectMarker(MapMarkerType markerType)
        {
            Game.currentGame.OnMapMarkerSelected(markerType);
        }

        public virtual void SelectMarkerColor(MapMarkerColorType markerColorType)
        {
            Game.currentGame.OnMapMarkerColorSelected(markerColorType);
        }
    }
}
