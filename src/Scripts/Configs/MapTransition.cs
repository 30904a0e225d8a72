using System;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class MapTransition
    {
        public HexCellTransition Transition;
        public string Name;
        public AudioClip AmbientClip;
        public float Volume = 1f;
        public float SpawnChance;
    }
}
