using System;
using UnityEngine;

namespace TerraScape.Configs
{
    /// <summary>
    /// Titles each element of an array or list in the inspector with the values of the named fields, joined by the separators.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ArrayElementTitleAttribute : PropertyAttribute
    {
        public readonly string[] varNames;
        public readonly string[] separators;

        public ArrayElementTitleAttribute(string varName)
        {
            varNames = new[] { varName };
            separators = new string[0];
        }

        public ArrayElementTitleAttribute(string[] varNames, params string[] separators)
        {
            this.varNames = varNames;
            this.separators = separators;
        }
    }
}
