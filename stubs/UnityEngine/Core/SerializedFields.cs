// Stand-in for the Unity engine's serializer rules: which fields are serialized, their default values, and deep copies for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> s_UnityFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> s_CopyFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly s_StubAssembly = typeof(SerializedFields).Assembly;

        internal static bool IsStopType(Type type)
        {
            return type == null || type == typeof(object) || type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour)
                || type == typeof(MonoBehaviour) || type == typeof(ScriptableObject) || type == typeof(Transform) || type == typeof(RectTransform);
        }

        internal static bool HasAttribute(MemberInfo member, string name)
        {
            foreach (CustomAttributeData data in member.CustomAttributes)
            {
                string attributeName = data.AttributeType.Name;
                if (attributeName == name || attributeName == name + "Attribute")
                {
                    return true;
                }
            }
            return false;
        }

        internal static FieldInfo[] UnityFields(Type type)
        {
            lock (s_UnityFields)
            {
                FieldInfo[] fields;
                if (s_UnityFields.TryGetValue(type, out fields))
                {
                    return fields;
                }
                List<FieldInfo> list = new List<FieldInfo>();
                List<Type> chain = new List<Type>();
                for (Type current = type; !IsStopType(current); current = current.BaseType)
                {
                    chain.Insert(0, current);
                }
                foreach (Type current in chain)
                {
                    foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (IsUnitySerialized(field))
                        {
                            list.Add(field);
                        }
                    }
                }
                fields = list.ToArray();
                s_UnityFields[type] = fields;
                return fields;
            }
        }

        private static FieldInfo[] CopyFields(Type type)
        {
            lock (s_CopyFields)
            {
                FieldInfo[] fields;
                if (s_CopyFields.TryGetValue(type, out fields))
                {
                    return fields;
                }
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type current = type; !IsStopType(current); current = current.BaseType)
                {
                    bool stubType = current.Assembly == s_StubAssembly;
                    foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (stubType ? !field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType) : IsUnitySerialized(field))
                        {
                            list.Add(field);
                        }
                    }
                }
                fields = list.ToArray();
                s_CopyFields[type] = fields;
                return fields;
            }
        }

        internal static bool IsUnitySerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
            {
                return false;
            }
            bool reference = HasAttribute(field, "SerializeReference");
            if (!field.IsPublic && !reference && !HasAttribute(field, "SerializeField"))
            {
                return false;
            }
            return reference || IsSerializableType(field.FieldType, true);
        }

        internal static bool IsSerializableType(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return allowCollection && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && IsSerializableType(type.GetGenericArguments()[0], false);
            }
            if (type.IsInterface || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type) || type.IsPointer)
            {
                return false;
            }
            string ns = type.Namespace ?? string.Empty;
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
            {
                return false;
            }
            if (type.IsValueType && ns.StartsWith("UnityEngine", StringComparison.Ordinal))
            {
                return true;
            }
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static void InitializeDefaults(object target)
        {
            InitializeDefaults(target, 0);
        }

        private static void InitializeDefaults(object target, int depth)
        {
            if (target == null || depth > MaxDepth)
            {
                return;
            }
            foreach (FieldInfo field in UnityFields(target.GetType()))
            {
                Type type = field.FieldType;
                if (field.GetValue(target) != null || HasAttribute(field, "SerializeReference") || typeof(Object).IsAssignableFrom(type))
                {
                    continue;
                }
                object value = null;
                if (type == typeof(string))
                {
                    value = string.Empty;
                }
                else if (type.IsArray)
                {
                    value = Array.CreateInstance(type.GetElementType(), 0);
                }
                else if (!type.IsValueType)
                {
                    value = NewInstance(type);
                    if (value != null && !(value is IList))
                    {
                        InitializeDefaults(value, depth + 1);
                    }
                }
                if (value != null)
                {
                    field.SetValue(target, value);
                }
            }
        }

        internal static object DefaultFor(Type type)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsValueType || typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                return null;
            }
            object value = NewInstance(type);
            if (value != null && !(value is IList))
            {
                InitializeDefaults(value, 1);
            }
            return value;
        }

        internal static void FillNulls(object target)
        {
            FillNulls(target, 0);
        }

        private static void FillNulls(object target, int depth)
        {
            if (target == null || depth > MaxDepth || target is Object)
            {
                return;
            }
            foreach (FieldInfo field in UnityFields(target.GetType()))
            {
                Type type = field.FieldType;
                if (typeof(Object).IsAssignableFrom(type) || type.IsPrimitive || type.IsEnum || HasAttribute(field, "SerializeReference"))
                {
                    continue;
                }
                object value = field.GetValue(target);
                if (value == null)
                {
                    value = DefaultFor(type);
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                    continue;
                }
                if (value is string || type.IsValueType)
                {
                    continue;
                }
                if (value is IList list)
                {
                    foreach (object item in list)
                    {
                        if (item != null && !(item is string) && !item.GetType().IsValueType)
                        {
                            FillNulls(item, depth + 1);
                        }
                    }
                    continue;
                }
                FillNulls(value, depth + 1);
            }
        }

        internal static void NotifyBeforeSerialize(object root)
        {
            Notify(root, true, 0);
        }

        internal static void NotifyAfterDeserialize(object root)
        {
            Notify(root, false, 0);
        }

        private static void Notify(object target, bool before, int depth)
        {
            if (target == null || depth > MaxDepth)
            {
                return;
            }
            ISerializationCallbackReceiver receiver = target as ISerializationCallbackReceiver;
            if (receiver != null && before)
            {
                Call(receiver, true, target as Object);
            }
            foreach (FieldInfo field in UnityFields(target.GetType()))
            {
                Type type = field.FieldType;
                if (typeof(Object).IsAssignableFrom(type) || type.IsPrimitive || type.IsEnum || type == typeof(string))
                {
                    continue;
                }
                object value = field.GetValue(target);
                if (value == null || value is Object)
                {
                    continue;
                }
                if (value is IList list)
                {
                    foreach (object item in list)
                    {
                        if (item != null && !(item is Object) && !(item is string) && !item.GetType().IsPrimitive)
                        {
                            Notify(item, before, depth + 1);
                        }
                    }
                    continue;
                }
                Notify(value, before, depth + 1);
            }
            if (receiver != null && !before)
            {
                Call(receiver, false, target as Object);
            }
        }

        private static void Call(ISerializationCallbackReceiver receiver, bool before, Object context)
        {
            try
            {
                if (before)
                {
                    receiver.OnBeforeSerialize();
                }
                else
                {
                    receiver.OnAfterDeserialize();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e, context);
            }
        }

        internal static object NewInstance(Type type)
        {
            try
            {
                if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    return Activator.CreateInstance(type, true);
                }
                return RuntimeHelpers.GetUninitializedObject(type);
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static void CopyInto(object source, object target, IDictionary<Object, Object> remap)
        {
            CopyInto(source, target, remap, 0);
        }

        private static void CopyInto(object source, object target, IDictionary<Object, Object> remap, int depth)
        {
            foreach (FieldInfo field in CopyFields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), remap, depth));
            }
        }

        internal static object CopyValue(object value, IDictionary<Object, Object> remap, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Object unityObject = value as Object;
            if ((object)unityObject != null)
            {
                Object mapped;
                return remap != null && remap.TryGetValue(unityObject, out mapped) ? mapped : unityObject;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || depth > MaxDepth)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), remap, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType)
            {
                Type definition = type.GetGenericTypeDefinition();
                if (definition == typeof(List<>) || definition == typeof(HashSet<>) || definition == typeof(Queue<>) || definition == typeof(Stack<>)
                    || definition == typeof(Dictionary<,>))
                {
                    return CopyCollection(value, type, definition, remap, depth);
                }
            }
            string ns = type.Namespace ?? string.Empty;
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
            {
                return value;
            }
            if (type.IsValueType)
            {
                return value;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != s_StubAssembly)
            {
                return value;
            }
            object clone = NewInstance(type);
            if (clone == null)
            {
                return value;
            }
            CopyInto(value, clone, remap, depth + 1);
            return clone;
        }

        private static object CopyCollection(object value, Type type, Type definition, IDictionary<Object, Object> remap, int depth)
        {
            if (definition == typeof(Dictionary<,>))
            {
                IDictionary source = (IDictionary)value;
                IDictionary target = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in source)
                {
                    target[CopyValue(entry.Key, remap, depth + 1)] = CopyValue(entry.Value, remap, depth + 1);
                }
                return target;
            }
            if (definition == typeof(List<>))
            {
                IList source = (IList)value;
                IList target = (IList)Activator.CreateInstance(type);
                foreach (object item in source)
                {
                    target.Add(CopyValue(item, remap, depth + 1));
                }
                return target;
            }
            Type itemType = type.GetGenericArguments()[0];
            Type listType = typeof(List<>).MakeGenericType(itemType);
            IList items = (IList)Activator.CreateInstance(listType);
            foreach (object item in (IEnumerable)value)
            {
                items.Add(CopyValue(item, remap, depth + 1));
            }
            if (definition == typeof(Stack<>))
            {
                Array reversed = Array.CreateInstance(itemType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    reversed.SetValue(items[items.Count - 1 - i], i);
                }
                return Activator.CreateInstance(type, reversed);
            }
            return Activator.CreateInstance(type, items);
        }
    }
}
