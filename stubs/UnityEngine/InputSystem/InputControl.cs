// Stand-in for the Input System's InputControl and InputControl<TValue> (Unity Input System): one input value of a device.
using System;
using System.Text;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        private string m_DisplayName;
        internal int m_ChangedFrame = -1;

        public string name { get; internal set; }

        public InputDevice device { get; internal set; }

        public string layout { get; internal set; }

        public string shortDisplayName { get; internal set; }

        public string displayName
        {
            get { return m_DisplayName ?? Words(name); }
            internal set { m_DisplayName = value; }
        }

        public virtual string path
        {
            get { return device == null ? "/" + name : device.path + "/" + name; }
        }

        public abstract object ReadValueAsObject();

        public float EvaluateMagnitude()
        {
            return InputValues.Magnitude(ReadValueAsObject());
        }

        internal abstract void WriteValueFromObject(object value);

        public override string ToString()
        {
            return layout + ":" + path;
        }

        private static string Words(string camel)
        {
            if (string.IsNullOrEmpty(camel))
            {
                return camel;
            }
            StringBuilder builder = new StringBuilder();
            builder.Append(char.ToUpperInvariant(camel[0]));
            for (int i = 1; i < camel.Length; i++)
            {
                if (char.IsUpper(camel[i]) || (char.IsDigit(camel[i]) && !char.IsDigit(camel[i - 1])))
                {
                    builder.Append(' ');
                }
                builder.Append(camel[i]);
            }
            return builder.ToString();
        }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        internal TValue m_Value;

        public TValue ReadValue()
        {
            return m_Value;
        }

        public override object ReadValueAsObject()
        {
            return m_Value;
        }

        internal override void WriteValueFromObject(object value)
        {
            m_Value = InputValues.Convert<TValue>(value);
        }
    }

    internal static class InputValues
    {
        internal static float Magnitude(object value)
        {
            switch (value)
            {
                case null:
                    return 0f;
                case bool b:
                    return b ? 1f : 0f;
                case float f:
                    return Math.Abs(f);
                case double d:
                    return (float)Math.Abs(d);
                case int i:
                    return Math.Abs(i);
                case Vector2 v2:
                    return v2.magnitude;
                case Vector3 v3:
                    return v3.magnitude;
                default:
                    return 1f;
            }
        }

        internal static T Convert<T>(object value)
        {
            if (value is T same)
            {
                return same;
            }
            if (value == null)
            {
                return default(T);
            }
            object result = null;
            Type target = typeof(T);
            if (target == typeof(float))
            {
                result = value is Vector2 v ? v.magnitude : (object)System.Convert.ToSingle(value is bool b ? (b ? 1f : 0f) : value);
            }
            else if (target == typeof(bool))
            {
                result = Magnitude(value) >= 0.5f;
            }
            else if (target == typeof(int))
            {
                result = (int)Math.Round(System.Convert.ToDouble(value is bool b ? (b ? 1 : 0) : value));
            }
            else if (target == typeof(double))
            {
                result = System.Convert.ToDouble(value is bool b ? (b ? 1 : 0) : value);
            }
            else if (target == typeof(Vector2) && value is Vector3 v3)
            {
                result = new Vector2(v3.x, v3.y);
            }
            else if (target == typeof(Vector3) && value is Vector2 v2)
            {
                result = new Vector3(v2.x, v2.y, 0f);
            }
            if (result == null)
            {
                throw new InvalidOperationException("Cannot read value of type " + value.GetType().Name + " as " + target.Name);
            }
            return (T)result;
        }
    }
}
