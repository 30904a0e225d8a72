using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class MapMarkers
    {
        public List<MapMarker> markers = new List<MapMarker>();
        public List<MapMarkerColor> markerColors = new List<MapMarkerColor>();
        public MapPing MapPing = new MapPing();
        public AudioClip PlaceSfx;
        public AudioClip PlaceSfxDenied;
        public float PlaceSfxVolumeScale = 1f;

        public MapMarker GetMarkerByType(MapMarkerType markerType)
        {
            return markers.Find(x => x.MarkerType == markerType);
        }

        public MapMarkerColor? GetMapMarkerColorByType(MapMarkerColorType colorType)
        {
            for (int i = 0; i < markerColors.Count; i++)
            {
                if (markerColors[i].colorType == colorType)
                {
                    return markerColors[i];
                }
            }
            return null;
        }
    }
}
