// Stand-in for the Input System's InputBinding (Unity Input System): a control path bound to an action, with its override.
using System;

namespace UnityEngine.InputSystem
{
    public struct InputBinding : IEquatable<InputBinding>
    {
        [Flags]
        public enum DisplayStringOptions
        {
            DontUseShortDisplayNames = 1,
            DontOmitDevice = 2,
            DontIncludeInteractions = 4,
            IgnoreBindingOverrides = 8
        }

        private Guid m_Id;

        public InputBinding(string path, string action = null, string groups = null, string processors = null, string interactions = null, string name = null)
        {
            this = default(InputBinding);
            this.path = path;
            this.action = action;
            this.groups = groups;
            this.processors = processors;
            this.interactions = interactions;
            this.name = name;
        }

        public string name { get; set; }

        public Guid id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        public string path { get; set; }

        public string overridePath { get; set; }

        public string interactions { get; set; }

        public string overrideInteractions { get; set; }

        public string processors { get; set; }

        public string groups { get; set; }

        public string action { get; set; }

        public bool isComposite { get; set; }

        public bool isPartOfComposite { get; set; }

        public string effectivePath
        {
            get { return overridePath ?? path; }
        }

        public string effectiveInteractions
        {
            get { return overrideInteractions ?? interactions; }
        }

        public bool hasOverrides
        {
            get { return overridePath != null || overrideInteractions != null; }
        }

        public bool Equals(InputBinding other)
        {
            return m_Id == other.m_Id && path == other.path && overridePath == other.overridePath && action == other.action
                && groups == other.groups && interactions == other.interactions && name == other.name;
        }

        public override bool Equals(object obj)
        {
            return obj is InputBinding other && Equals(other);
        }

        public override int GetHashCode()
        {
            return (path ?? string.Empty).GetHashCode() ^ m_Id.GetHashCode();
        }

        public override string ToString()
        {
            string text = (action != null ? action + ":" : string.Empty) + effectivePath;
            return string.IsNullOrEmpty(groups) ? text : text + " [" + groups + "]";
        }
    }
}
