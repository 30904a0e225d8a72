/*
 * When a notification hides: after a time, on interaction, or under a combination of both.
 */
using DG.Tweening;
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.UI
{
    public enum HideCondition
    {
        TimeBased,
        InteractionBased,
        TimeAndInteractionBased,
    }
} // namespace TerraScape.UI
