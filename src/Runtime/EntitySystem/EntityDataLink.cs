/*
 * Serializable holder for a single string id that can be read and set.
 */
using System;
using UnityEngine;

namespace TerraScape.EntitySystem
{
    [Serializable]
    public class EntityDataLink
    {
        [SerializeField] string id;

        public string ID { get => id; set => id = value; }
    }
}
