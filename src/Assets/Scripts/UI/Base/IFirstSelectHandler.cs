/*
 * Returns the GameObject that a UI element wants selected first.
 */
using UnityEngine;

namespace TerraScape.UI
{
    public interface IFirstSelectHandler
    {
        GameObject GetFirstSelection();
    }
} // namespace TerraScape.UI
