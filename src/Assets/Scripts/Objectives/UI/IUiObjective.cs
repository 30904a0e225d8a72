using System;
using UnityEngine;

namespace TerraScape.Objectives
{
    /// <summary>
    /// Implement this to create a new Objective UI
    /// </summary>
    public interface IUiObjective : IComparable<IUiObjective>
    {
        DisplayedObjective Objective { get; }
        GameObject GameObject { get; }

        void Initialize(DisplayedObjective baseObjective);
        void ForceUpdate();

        bool DestroyOnCompletionOrFailed { get; }

        void Destroy();

        void Select();
    }
} // namespace TerraScape.Objectives
