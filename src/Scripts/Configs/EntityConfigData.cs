using System;
using System.Collections.Generic;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class EntityConfigData
    {
        public string ID;
        public int typeID;
        public int category;
        public bool isAnimal;
        public GameObject prefab;
        public float MoveSpeed = 1f;
        public float RotationSpeed = 5f;
        public string AnimationSpeedTrigger = "AnimationSpeed";
        public List<EntityAnimationData> animations = new List<EntityAnimationData>();
        public List<GameObject> clickActionPrefabs = new List<GameObject>();

        public GameObject GetPrefab => prefab;

        public EntityAnimationData GetEntityAnimationData(NodeBehaviorType behaviorType)
        {
            return animations.Find(x => x.BehaviorType == behaviorType);
        }

        public bool PlayClickAction(Vector3 position)
        {
            if (clickActionPrefabs.Count == 0)
            {
                return false;
            }
            GameObject clickAction = clickActionPrefabs[UnityEngine.Random.Range(0, clickActionPrefabs.Count)];
            if (clickAction == null)
            {
                return false;
            }
            UnityEngine.Object.Instantiate(clickAction, position, Quaternion.identity);
            return true;
        }
    }
}
