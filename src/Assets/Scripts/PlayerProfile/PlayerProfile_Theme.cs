/*
 * Profile theme choices, where Default is the only member and the zero value.
 */
using MyBox;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.PlayerProfile
{
    public enum ThemeType
    {
        Default,
    }
} // namespace TerraScape.PlayerProfile
