/*
 * Enums for hints: the direction a hint points (eight directions or None), whether it fires on
 * appearing or disappearing, and its category.
 */
using MyBox;
using UnityEngine;

namespace TerraScape.HintSystem
{
    public enum HintDirection
    {
        None,
        Top,
        Bottom,
        Left,
        Right,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
    }

    public enum HintTrigger
    {
        Appears,
        Disappears,
    }

    public enum HintType
    {
        NONE,
        Tutorial,
    }
} // namespace TerraScape.HintSystem
