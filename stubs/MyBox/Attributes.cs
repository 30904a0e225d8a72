// Stand-in for MyBox's inspector attributes (MyBox): they only mark fields for the editor.
using System;
using UnityEngine;

namespace MyBox
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ConditionalFieldAttribute : PropertyAttribute
    {
        public string[] FieldsToCheck { get; }
        public bool[] Inverse { get; }
        public object[] CompareValues { get; }

        public ConditionalFieldAttribute(string fieldToCheck, bool inverse = false, params object[] compareValues)
        {
            FieldsToCheck = new[] { fieldToCheck };
            Inverse = new[] { inverse };
            CompareValues = compareValues;
        }

        public ConditionalFieldAttribute(string[] fieldToCheck, bool[] inverse = null, params object[] compare)
        {
            FieldsToCheck = fieldToCheck;
            Inverse = inverse;
            CompareValues = compare;
        }

        public ConditionalFieldAttribute(params string[] fieldToCheck)
        {
            FieldsToCheck = fieldToCheck;
            CompareValues = new object[0];
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SeparatorAttribute : PropertyAttribute
    {
        public string Title { get; }

        public SeparatorAttribute()
        {
        }

        public SeparatorAttribute(string title)
        {
            Title = title;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MinValueAttribute : PropertyAttribute
    {
        public float Value { get; }

        public MinValueAttribute(float value)
        {
            Value = value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MaxValueAttribute : PropertyAttribute
    {
        public float Value { get; }

        public MaxValueAttribute(float value)
        {
            Value = value;
        }
    }
}
