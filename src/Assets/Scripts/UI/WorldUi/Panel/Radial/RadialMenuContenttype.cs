/*
 * The content sets a radial menu can show: none, markers, overlays, marker colors, or all of them.
 */
using DG.Tweening;
using MyBox;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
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
        MarkerColors,
        All
    }
} // namespace TerraScape.UI
