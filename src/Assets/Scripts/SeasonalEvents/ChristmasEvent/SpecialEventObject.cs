/*
 * Configures a moving object for a seasonal event: its prefab, movement speed and height, and an
 * offset from the map boundaries where it spawns.
 */
using System;
using TerraScape.Configs;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.SeasonalEvents
{
    [Serializable]
    public struct SpecialEventMovingObject
    {
        /// <summary>
        /// Keeps assets saved with the old name specialEventType loading into this field.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("specialEventType")]
        public TerraScape.Configs.SeasonalEventType seasonalEventType;

        [SerializeField]
        public GameObject objectPrefab;

        [SerializeField]
        public float movementSpeed;

        [SerializeField]
        public float moveHeight;

        [SerializeField, Tooltip("Offset from the map boundaries where the object will be spawned")]
        public float spawnMapOffset;
    }
} // namespace TerraScape.SeasonalEvents
