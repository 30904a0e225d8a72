using System;
using UnityEngine;

namespace TerraScape.PlayerProfile
{
    /// <summary>
    /// An amount of experience for one theme of the player's profile.
    /// </summary>
    [Serializable]
    public class ThemeExperienceData
    {
        [SerializeField] public ThemeType theme = ThemeType.Default;
        [SerializeField] public int experience;
    }
}
