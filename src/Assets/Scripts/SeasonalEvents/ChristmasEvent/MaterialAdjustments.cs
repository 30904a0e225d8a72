/*
 * Ties a seasonal event type to the list of material adjustments made for it.
 */
using System;
using MyBox;
using TerraScape.Configs;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.SeasonalEvents
{
    [Serializable]
    public struct SpecialEventShaderAdjustments
    {
        /// <summary>
        /// FormerlySerializedAs makes data saved under the old name specialEventType still load
        /// into this field.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("specialEventType")]
        public TerraScape.Configs.SeasonalEventType seasonalEventType;

        /// <summary>
        /// ArrayElementTitle builds each element's Inspector label from the named fields of that
        /// element.
        /// </summary>
        [SerializeField]
        [ArrayElementTitle(
            new string[] { "sharedMaterial", "shaderVariableName", "controlByUserSettings" },
            "  \t ||  ",
            "  | userControlled: "
        )]
        public MaterialAdjustments[] materialAdjustments;
    }
} // namespace TerraScape.SeasonalEvents
