/*
 * Holds the serialized filter for merged-building counters: Any, or one specific
 * mergedBuildingType that the Inspector shows only when option is Specific. The two getters expose
 * these values, and CanCreate is not overridden here.
 */
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Objectives
{
    [System.Serializable]
    public class MergedBuildingCounterParameter : CounterParameter
    {
        [SerializeField] private Option option = Option.Any;
        [SerializeField, MyBox.ConditionalField("option", false, Option.Specific)] private MergedBuildingType mergedBuildingType;

        public Option GetOption
        {
            get { return option; }
        }

        public MergedBuildingType GetMergedBuildingType
        {
            get { return mergedBuildingType; }
        }
    }
}
