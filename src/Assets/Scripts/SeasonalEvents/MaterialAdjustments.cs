/*
 * One change to a material's shader property: the property name, the value type, and one value
 * field per type, of which the Inspector shows only the field matching shaderAdjustmentType. A
 * flag marks changes that user settings control.
 */
using System;
using MyBox;
using UnityEngine;
using UnityEngine.Serialization;

namespace TerraScape.SeasonalEvents
{
    /// <summary>
    /// Unity stores this as its ordinal, so reordering the members changes which value field saved
    /// data selects.
    /// </summary>
    [Serializable]
    public enum ShaderAdjustmentType
    {
        Int,
        Float,
        Color,
    }

    [Serializable]
    public struct MaterialAdjustments
    {
        [SerializeField]
        public Material sharedMaterial;

        [SerializeField]
        public string shaderVariableName;

        [SerializeField, Tooltip("Use int for true/false (0 = false, 1= true)")]
        public ShaderAdjustmentType shaderAdjustmentType;

        /// <summary>
        /// ConditionalField only hides fields in the Inspector, so the two value fields that are
        /// not shown are still serialized and keep their old values.
        /// </summary>
        [SerializeField, ConditionalField(nameof(shaderAdjustmentType), false, ShaderAdjustmentType.Int), Tooltip("Use int for true/false (0 = false, 1= true)")]
        public int shaderIntValue;

        [SerializeField, ConditionalField(nameof(shaderAdjustmentType), false, ShaderAdjustmentType.Float)]
        public float shaderFloatValue;

        [SerializeField, ConditionalField(nameof(shaderAdjustmentType), false, ShaderAdjustmentType.Color)]
        public Color shaderColorValue;

        [SerializeField, Tooltip("If true this material changes will be controlled by user settings")]
        public bool controlByUserSettings;
    }
} // namespace TerraScape.SeasonalEvents
