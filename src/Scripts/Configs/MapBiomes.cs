using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class MapBiomes
    {
        public List<MapBiome> biomes = new List<MapBiome>();

        [NonSerialized] private Dictionary<HexCellBiome, MapBiome> biomesByType;

        public void InitData()
        {
            biomesByType = new Dictionary<HexCellBiome, MapBiome>();
            foreach (MapBiome biome in biomes)
            {
                biomesByType[biome.BiomeType] = biome;
            }
        }

        public List<MapBiome> GetAllBiomes()
        {
            return biomes;
        }

        public MapBiome GetBiomeByType(HexCellBiome biomeType)
        {
            if (biomesByType == null)
            {
                InitData();
            }
            return biomesByType.TryGetValue(biomeType, out MapBiome biome) ? biome : null;
        }

        public Color GetBiomeVertexColor(HexCellBiome originalBiome, HexCellBiome currentBiome)
        {
            MapBiome original = GetBiomeByType(originalBiome);
            MapBiome current = currentBiome == HexCellBiome.None ? original : GetBiomeByType(currentBiome);
            float originalValue = original != null ? original.vertexColorValue : 0f;
            float currentValue = current != null ? current.vertexColorValue : originalValue;
            return new Color(currentValue, originalValue, 0f, 1f);
        }
    }
}
