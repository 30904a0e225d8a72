/*
 * Stores the ambient loop settings for one biome: its name, biome type, clip, volume and a weight
 * multiplier. It is built either from explicit values or by copying the matching fields of a
 * MapBiome entry, and as a serializable class Unity can show and save its public fields.
 */
using System;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Audio
{
    [Serializable]
    public class AmbientBiomeSetting
    {
        public AmbientBiomeSetting(string name, HexCellBiome biome, float weightMultiplier, AudioClip audioClip, float volume)
        {
            this.name = name;
            this.biome = biome;
            this.weightMultiplier = weightMultiplier;
            this.audioClip = audioClip;
            this.volume = volume;
        }

        public AmbientBiomeSetting(MapBiome mapBiome)
        {
            name = mapBiome.Name;
            biome = mapBiome.BiomeType;
            audioClip = mapBiome.AmbientClip;
            volume = mapBiome.AmbientVolume;
            weightMultiplier = mapBiome.AmbientWeightMultiplier;
        }

        public string name;
        public HexCellBiome biome = HexCellBiome.Tundra;
        public float weightMultiplier = 1.0f;
        public AudioClip audioClip;
        /// <summary>
        /// Neither constructor sets weight, so it starts at zero, unlike the other numeric fields,
        /// which default to 1.
        /// </summary>
        public float weight;
        public float volume = 1.0f;
    }
}
