/*
 * A minimal player record with a string id and a name.
 */
using UnityEngine;

namespace TerraScape.Networking
{
    public struct BasicPlayerData
    {
        public string id;
        public string name;
    }
} // namespace TerraScape.Networking
