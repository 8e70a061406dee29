// Stand-in for Unity's UnityEngine.JsonUtility (engine not available here), handing on to Newtonsoft.Json
// with Unity's rules: only fields (public, or [SerializeField]; not static, readonly or [NonSerialized]),
// no properties, base class fields first; nested custom classes only if [Serializable]; List<T> and T[]
// but no dictionaries; enums as numbers; Vector3 etc. as their fields ({"x":..,"y":..,"z":..}); null strings,
// lists and arrays written as "", [] and []; UnityEngine.Object references as {"instanceID":n} (read as null).
// Reading replaces lists instead of appending and leaves fields missing from the text as they are.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = { new ObjectReferenceConverter() }
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            JsonSerializer serializer = JsonSerializer.Create(s_Settings);
            using (var sw = new StringWriter())
            using (var writer = new JsonTextWriter(sw))
            {
                if (prettyPrint)
                {
                    writer.Formatting = Formatting.Indented;
                    writer.Indentation = 4;
                }
                // An array or list passed as obj is written as a JSON array here, unlike Unity,
                // which does not serialize a top-level array.
                serializer.Serialize(writer, obj);
                writer.Flush();
                return sw.ToString();
            }
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            // A top-level JSON array, list or plain value is handed to Newtonsoft and read
            // normally, unlike Unity, whose FromJson throws an ArgumentException unless the text
            // is a JSON object.
            return JsonConvert.DeserializeObject(json, type, s_Settings);
        }

        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                foreach (FieldInfo f in Serialization.InstanceFields(objectType, null))
                {
                    if (Serialization.IsSerializedField(f) && IsSerializableType(f.FieldType, 0)) members.Add(f);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                p.ValueProvider = new NonNullValueProvider(p.ValueProvider, ((FieldInfo)member).FieldType);
                return p;
            }

            // Structs and classes are written as objects of their fields, whatever interfaces they have.
            protected override JsonContract CreateContract(Type objectType)
            {
                if (!objectType.IsPrimitive && !objectType.IsEnum && objectType != typeof(string) && objectType != typeof(decimal) &&
                    !objectType.IsArray && !Serialization.IsList(objectType) && !typeof(Object).IsAssignableFrom(objectType) &&
                    (objectType.IsValueType ? Nullable.GetUnderlyingType(objectType) == null : IsSerializableClass(objectType) || !IsFramework(objectType)))
                {
                    JsonObjectContract contract = CreateObjectContract(objectType);
                    // Like Unity, a class without a parameterless constructor is made without running one.
                    if (!objectType.IsValueType && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                    {
                        contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                        contract.DefaultCreatorNonPublic = false;
                    }
                    return contract;
                }
                return base.CreateContract(objectType);
            }

            // Unity serializes a [Serializable] plain class whatever constructors it has.
            private static bool IsSerializableClass(Type t) =>
                t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) &&
                !typeof(Delegate).IsAssignableFrom(t) && !IsFramework(t) && !t.ContainsGenericParameters;

            private static bool IsFramework(Type t) => t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal);

            private static bool IsSerializableType(Type t, int depth)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (typeof(Object).IsAssignableFrom(t)) return true;
                if (depth == 0 && t.IsArray && t.GetArrayRank() == 1) return IsSerializableType(t.GetElementType(), 1);
                if (depth == 0 && Serialization.IsList(t)) return IsSerializableType(t.GetGenericArguments()[0], 1);
                if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false) && !IsFramework(t);
                return IsSerializableClass(t);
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
                object v = m_Inner.GetValue(target);
                if (v != null) return v;
                if (m_Type == typeof(string)) return "";
                if (m_Type.IsArray) return Array.CreateInstance(m_Type.GetElementType(), 0);
                if (Serialization.IsList(m_Type)) return Activator.CreateInstance(m_Type);
                // A null field of a [Serializable] class type stays null and, with
                // NullValueHandling.Ignore, is left out of the text, unlike Unity, which writes
                // such a field as an object holding the class's default field values.
                return null;
            }

            public void SetValue(object target, object value) => m_Inner.SetValue(target, value);
        }

        private sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(value is Object o && o ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return null;
            }
        }
    }
}
