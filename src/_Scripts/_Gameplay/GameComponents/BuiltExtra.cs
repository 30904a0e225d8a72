/*
 * Holds one extra card placed on the map: owner, id, card type, points, rotation and hex
 * coordinates. Both constructors copy the fields across and fill a null or empty id with
 * Helper.GetUniqueId(). A copy of an entry without an id therefore gets a fresh id, while an
 * existing id is kept.
 */
using TerraScape.Configs;
using TerraScape.Utilities;

namespace TerraScape.Gameplay
{
    [System.Serializable]
    public struct BuiltExtra
    {
        public string playerId;
        public string extraId;
        public ExtraCardType extraType;
        public int points;
        public Rotation rotation;
        public HexCoordinates coordinates;

        public BuiltExtra(string playerId, string extraId, ExtraCardType extraType, int points, Rotation rotation, HexCoordinates coordinates)
        {
            this.playerId = playerId;
            this.extraId = string.IsNullOrEmpty(extraId) ? Helper.GetUniqueId() : extraId;
            this.extraType = extraType;
            this.points = points;
            this.rotation = rotation;
            this.coordinates = coordinates; 
        }

        public BuiltExtra(BuiltExtra builtExtra)
        {
            this.playerId = builtExtra.playerId;
            this.extraId = string.IsNullOrEmpty(builtExtra.extraId) ? Helper.GetUniqueId() : builtExtra.extraId;
            this.extraType = builtExtra.extraType;
            this.points = builtExtra.points;
            this.rotation = builtExtra.rotation;
            this.coordinates = builtExtra.coordinates;
        }
    }
}
