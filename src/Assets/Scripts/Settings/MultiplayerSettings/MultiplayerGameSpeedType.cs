/*
 * Speed settings for multiplayer games, where Normal is the default zero value.
 */
using System;
using MyBox;
using TerraScape.UI;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Settings
{
    [System.Serializable]
    public enum MultiplayerGameSpeedType
    {
        Normal,
        Faster,
        Fast,
    }
} // namespace TerraScape.Settings
