/*
 * Tells saves made in single-player games apart from multiplayer ones.
 */
using TerraScape.Gameplay;
using TerraScape.Networking;
using UnityEngine;

namespace TerraScape.Save
{
    public enum SaveGameType
    {
        Sigleplayer,
        Multiplayer,
    }
} // namespace TerraScape.Save
