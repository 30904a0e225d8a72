using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class ClickAction
    {
        public List<GameObject> randomPrefabs = new List<GameObject>();

        public void Play(Vector3 position)
        {
            if (randomPrefabs.Count == 0)
            {
                return;
            }
            GameObject prefab = randomPrefabs[UnityEngine.Random.Range(0, randomPrefabs.Count)];
            if (prefab != null)
            {
                UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
            }
        }
    }
}
