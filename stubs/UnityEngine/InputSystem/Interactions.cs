// Stand-in for the Input System's interactions (Unity Input System): the interaction interface and HoldInteraction.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.InputSystem.Interactions;

namespace UnityEngine.InputSystem
{
    public interface IInputInteraction
    {
        void Reset();
    }

    internal static class InteractionParser
    {
        internal static List<IInputInteraction> Parse(string interactions)
        {
            List<IInputInteraction> result = new List<IInputInteraction>();
            if (string.IsNullOrEmpty(interactions))
            {
                return result;
            }
            foreach (string entry in SplitTopLevel(interactions))
            {
                string text = entry.Trim();
                int open = text.IndexOf('(');
                string interactionName = open < 0 ? text : text.Substring(0, open);
                if (!string.Equals(interactionName, "Hold", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                HoldInteraction hold = new HoldInteraction();
                if (open >= 0)
                {
                    foreach (string parameter in text.Substring(open + 1).TrimEnd(')').Split(','))
                    {
                        string[] pair = parameter.Split('=');
                        if (pair.Length == 2 && float.TryParse(pair[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                        {
                            if (pair[0].Trim() == "duration")
                            {
                                hold.duration = value;
                            }
                            else if (pair[0].Trim() == "pressPoint")
                            {
                                hold.pressPoint = value;
                            }
                        }
                    }
                }
                result.Add(hold);
            }
            return result;
        }

        private static IEnumerable<string> SplitTopLevel(string text)
        {
            int depth = 0;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '(')
                {
                    depth++;
                }
                else if (text[i] == ')')
                {
                    depth--;
                }
                else if (text[i] == ',' && depth == 0)
                {
                    yield return text.Substring(start, i - start);
                    start = i + 1;
                }
            }
            yield return text.Substring(start);
        }
    }
}

namespace UnityEngine.InputSystem.Interactions
{
    public class HoldInteraction : IInputInteraction
    {
        internal const float DefaultDuration = 0.4f;

        public float duration;
        public float pressPoint;

        internal float durationOrDefault
        {
            get { return duration > 0f ? duration : DefaultDuration; }
        }

        public void Reset()
        {
        }
    }
}
