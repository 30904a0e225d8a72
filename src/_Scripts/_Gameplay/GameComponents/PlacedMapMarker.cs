/*
 * Stores one map marker placed by a player: owner, id, marker kind, color and hex coordinates. The
 * value constructor fills a null or empty id with Helper.GetUniqueId(). The copy constructor takes
 * every field over as it is, including an empty id.
 */
using UnityEngine;
using TerraScape.Configs;
using TerraScape.Utilities;

namespace TerraScape.Gameplay
{
    [System.Serializable]
    public struct PlacedMapMarker
    {
        public string playerId;
        public string markerId;
        public MapMarkerType markerType;
        public MapMarkerColorType markerColorType;
        public HexCoordinates coordinates;

        public PlacedMapMarker(string playerId, string markerId, MapMarkerType markerType, MapMarkerColorType markerColorType, HexCoordinates coordinates)
        {
            this.playerId = playerId;
            this.markerId = string.IsNullOrEmpty(markerId) ? Helper.GetUniqueId() : markerId;
            this.markerType = markerType;
            this.markerColorType = markerColorType;
            this.coordinates = coordinates; 
        }

        public PlacedMapMarker(PlacedMapMarker placedMarker)
        {
            this.playerId = placedMarker.playerId;
            this.markerId = placedMarker.markerId;
            this.markerType = placedMarker.markerType;
            this.markerColorType = placedMarker.markerColorType;
            this.coordinates = placedMarker.coordinates;
        }
    }
}
