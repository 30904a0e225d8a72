/*
 * Display styles for a building button (text with icon, text only, or icon only), declared
 * internal so that only this assembly can see it.
 */
using System;
using DG.Tweening;
using MyBox;
using TerraScape.Configs;
using TerraScape.EntitySystem;
using TerraScape.Gameplay;
using TerraScape.HintSystem;
using TerraScape.Loca;
using TerraScape.Map;
using TerraScape.PlayerProfile;
using TerraScape.Settings;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TerraScape.UI
{
    [Serializable]
    internal enum BuildingButtonType
    {
        TextAndIcon,
        Text,
        Icon
    }
} // namespace TerraScape.UI
