// Stand-in for MyBox's extension methods (MyBox): random pick from a collection, ForEach, inclusive range checks, colour to hex and RectTransform width.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MyBox
{
    public static class MyExtensions
    {
        public static T GetRandom<T>(this IList<T> collection)
        {
            // Null or empty gives default here; MyBox's version throws instead.
            if (collection == null || collection.Count == 0)
            {
                return default(T);
            }
            return collection[UnityEngine.Random.Range(0, collection.Count)];
        }

        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
            return source;
        }

        public static bool InRangeInclusive<T>(this T value, T closedLeft, T closedRight) where T : IComparable<T>
        {
            return value.CompareTo(closedLeft) >= 0 && value.CompareTo(closedRight) <= 0;
        }

        public static string ToHex(this Color color)
        {
            return "#" + ColorUtility.ToHtmlStringRGB(color);
        }

        public static void SetWidth(this RectTransform transform, float width)
        {
            transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }
    }
}
