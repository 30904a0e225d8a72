using System.Collections.Generic;
using TerraScape.WFC.Test.Hexagons.Map;
using UnityEngine;

namespace TerraScape.WFC.Test.Hexagons
{
    [CreateAssetMenu(fileName = "ModuleInfos", menuName = "TerraScape/WFC/Module Infos")]
    public class ModuleInfos : ScriptableObject
    {
        public List<Module> modules = new List<Module>
        {
            new Module("Water", Biome.Water, 1f),
            new Module("Sand", Biome.Sand, 1f),
            new Module("Grasslands", Biome.Grasslands, 1f),
            new Module("Forest", Biome.Forest, 1f),
            new Module("Snow Forest", Biome.SnowForest, 1f),
            new Module("Hills", Biome.Hills, 1f),
            new Module("Dried", Biome.Dried, 1f)
        };
    }
}
