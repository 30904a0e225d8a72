using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace TerraScape.Utilities
{
    public static class Helper
    {
        private const string seedCharacters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        private const int seedLength = 8;
        private const string indentation = "    ";
        private const string tooltipLocaSuffix = "_tooltip";

        private static readonly System.Random seedRandom = new System.Random();

        #region Random

        /// <summary>
        /// Random integer from min (inclusive) to max (exclusive), drawn from the game's seeded generator.
        /// </summary>
        public static int RandomRange(int min, int max)
        {
            return Random.Range(min, max);
        }

        /// <summary>
        /// Random integer from min (inclusive) to max (exclusive) that differs from the excluded value, if the range allows it.
        /// </summary>
        public static int RandomRange(int min, int max, int exclude)
        {
            if (max - min <= 1 || exclude < min || exclude >= max)
            {
                return Random.Range(min, max);
            }

            int value = Random.Range(min, max - 1);
            return value >= exclude ? value + 1 : value;
        }

        /// <summary>
        /// Random float from min to max (both inclusive), drawn from the game's seeded generator.
        /// </summary>
        public static float RandomRange(float min, float max)
        {
            return Random.Range(min, max);
        }

        /// <summary>
        /// Returns true with the given chance (0 = never, 1 = always).
        /// </summary>
        public static bool ChanceNormalizedToBool(float chance)
        {
            return Random.value < chance;
        }

        public static T GetRandomObjectFromList<T>(this List<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return default(T);
            }

            return list[Random.Range(0, list.Count)];
        }

        #endregion

        #region Ids

        /// <summary>
        /// A new map seed; it does not touch the game's seeded generator.
        /// </summary>
        public static string GenerateRandomSeed()
        {
            StringBuilder seed = new StringBuilder(seedLength);
            lock (seedRandom)
            {
                for (int i = 0; i < seedLength; i++)
                {
                    seed.Append(seedCharacters[seedRandom.Next(seedCharacters.Length)]);
                }
            }
            return seed.ToString();
        }

        public static string GetUniqueId()
        {
            return Guid.NewGuid().ToString();
        }

        #endregion

        #region Loca

        public static string ToLocaId(this Enum value)
        {
            return (value.GetType().Name + "_" + value).ToLowerInvariant();
        }

        public static string ToTooltipLocaId(this Enum value)
        {
            return ToLocaId(value) + tooltipLocaSuffix;
        }

        #endregion

        #region Strings

        public static string GetIndentationStr(int depth)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < depth; i++)
            {
                builder.Append(indentation);
            }
            return builder.ToString();
        }

        public static string ExtendWidth(this string text, int width, char fill = ' ')
        {
            return (text ?? string.Empty).PadRight(width, fill);
        }

        public static string ToUpperFirstChar(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            return char.ToUpperInvariant(text[0]) + text.Substring(1);
        }

        #endregion

        #region Comparison

        public static bool NotEquals<T>(this T value, T other)
        {
            return !EqualityComparer<T>.Default.Equals(value, other);
        }

        #endregion

        #region Layout

        public static void ForceRebuildLayout(this RectTransform rectTransform)
        {
            if (rectTransform != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
            }
        }

        public static void ForceRebuildLayouts(IEnumerable<RectTransform> rectTransforms)
        {
            if (rectTransforms == null)
            {
                return;
            }

            foreach (RectTransform rectTransform in rectTransforms)
            {
                ForceRebuildLayout(rectTransform);
            }
        }

        #endregion
    }
}
