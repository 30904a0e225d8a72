using DG.Tweening;
using MyBox;
using TerraScape.Combat;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Input;
using TerraScape.Map;
using TerraScape.Map.Features;
using TerraScape.Networking;
using TerraScape.PlayerProfile;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public enum RadialMenuContentType
    {
        NONE,
        Marker,
        Overlays,
        MarkerColors
    }
} // namespace TerraScape.UI
