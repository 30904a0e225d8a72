/*
 * Serializable parameter that chooses between counting any clicked object or one named object;
 * objectName appears in the inspector only when option is Specific.
 */
using System;
using MyBox;
using UnityEngine;

namespace TerraScape.Objectives
{
    [Serializable]
    public class ObjectCounterParameter : CounterParameter
    {
        [SerializeField] Option option;
        public Option GetOption
        {
            get { return option; }
        }
        [SerializeField, ConditionalField(nameof(option), inverse: false, Option.Specific)] string objectName = string.Empty;

        public string ObjectName
        {
            get { return objectName; }
        }
    }
}
