/*
 * A spawn point that may supply its own entity config in place of the default, and that gives the
 * parent transform for what it spawns.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    public interface ISpawnerNode
    {
        bool HasCustomSettings { get; }
        EntityConfigData GetCustomConfigData(Entities entities);
        Transform GetParent();
    }
} // namespace TerraScape.EntitySystem
