// Stand-in for UnityEngine's JsonUtility (Unity engine): JSON with Unity's field rules, handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializer s_Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            FloatFormatHandling = FloatFormatHandling.Symbol,
            MaxDepth = 64
        });

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            using (StringWriter text = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                s_Serializer.Serialize(writer, obj, obj.GetType());
                return text.ToString();
            }
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            }
            if (string.IsNullOrWhiteSpace(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    object result = s_Serializer.Deserialize(reader, type);
                    SerializedFields.FillNulls(result);
                    return result;
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            if (string.IsNullOrWhiteSpace(json))
            {
                return;
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    s_Serializer.Populate(reader, objectToOverwrite);
                    SerializedFields.FillNulls(objectToOverwrite);
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        private sealed class UnityContractResolver : DefaultContractResolver
        {
            private static readonly Assembly s_StubAssembly = typeof(JsonUtility).Assembly;
            private readonly UnityObjectConverter m_ObjectConverter = new UnityObjectConverter();

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                bool engineStruct = objectType.IsValueType && objectType.Assembly == s_StubAssembly;
                if (engineStruct)
                {
                    foreach (FieldInfo field in objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        members.Add(field);
                    }
                    return members;
                }
                members.AddRange(SerializedFields.UnityFields(objectType));
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.PropertyName = member.Name;
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                if (member is FieldInfo field && property.ValueProvider != null && field.FieldType != typeof(object) && !typeof(Object).IsAssignableFrom(field.FieldType) && !field.FieldType.IsValueType)
                {
                    property.ValueProvider = new NonNullValueProvider(property.ValueProvider, field.FieldType);
                }
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.MemberSerialization = MemberSerialization.Fields;
                if (typeof(Object).IsAssignableFrom(objectType))
                {
                    contract.DefaultCreator = null;
                }
                else if (!objectType.IsAbstract && !objectType.IsInterface)
                {
                    contract.DefaultCreator = () => SerializedFields.NewInstance(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                AddCallbacks(contract, objectType);
                return contract;
            }

            private static void AddCallbacks(JsonObjectContract contract, Type objectType)
            {
                if (!typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    return;
                }
                contract.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                IList<JsonProperty> properties = base.CreateProperties(type, memberSerialization);
                foreach (JsonProperty property in properties)
                {
                    if (property.PropertyType != null && typeof(Object).IsAssignableFrom(property.PropertyType))
                    {
                        property.Converter = m_ObjectConverter;
                    }
                    else if (property.PropertyType != null && IsObjectCollection(property.PropertyType))
                    {
                        property.ItemConverter = m_ObjectConverter;
                    }
                }
                return properties;
            }

            private static bool IsObjectCollection(Type type)
            {
                if (type.IsArray)
                {
                    return typeof(Object).IsAssignableFrom(type.GetElementType());
                }
                return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]);
            }
        }

        private sealed class NonNullValueProvider : IValueProvider
        {
            private readonly IValueProvider m_Inner;
            private readonly Type m_Type;

            public NonNullValueProvider(IValueProvider inner, Type type)
            {
                m_Inner = inner;
                m_Type = type;
            }

            public object GetValue(object target)
            {
                return m_Inner.GetValue(target) ?? SerializedFields.DefaultFor(m_Type);
            }

            public void SetValue(object target, object value)
            {
                m_Inner.SetValue(target, value);
            }
        }

        private sealed class UnityObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                Object unityObject = value as Object;
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(unityObject != null ? unityObject.GetInstanceID() : 0);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                Newtonsoft.Json.Linq.JToken token = Newtonsoft.Json.Linq.JToken.Load(reader);
                if (token.Type == Newtonsoft.Json.Linq.JTokenType.String)
                {
                    // an asset in src/Resources by its path, as a data file refers to another
                    return Resources.Load((string)token, objectType);
                }
                Newtonsoft.Json.Linq.JToken idToken = token is Newtonsoft.Json.Linq.JObject obj ? obj["instanceID"] : null;
                if (idToken == null)
                {
                    return null;
                }
                int id = (int)idToken;
                if (id == 0)
                {
                    return null;
                }
                Object existing = existingValue as Object;
                if (existing != null && existing.GetInstanceID() == id)
                {
                    return existing;
                }
                foreach (Object candidate in EngineWorld.FindObjects(typeof(Object), true, false))
                {
                    if (candidate.GetInstanceID() == id && objectType.IsInstanceOfType(candidate))
                    {
                        return candidate;
                    }
                }
                return null;
            }
        }
    }
}
