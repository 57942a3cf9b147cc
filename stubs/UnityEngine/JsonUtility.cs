// Stand-in for UnityEngine's JsonUtility, done with Newtonsoft.Json on Unity's serialized fields
// (public or [SerializeField], not [NonSerialized]); also the contract used to read data assets.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type, UnityJson.Settings);
        }
    }

    // Newtonsoft settings that see what Unity's serializer sees: fields, not properties.
    // A reference to an engine object (Sprite, AudioClip, another data asset) is written as a
    // Resources path string and read back with Resources.Load.
    internal static class UnityJson
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            Converters = { new ObjectReferenceConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                foreach (FieldInfo f in SerializedFieldRules.SerializedFields(objectType)) members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.PropertyName = SerializedFieldRules.CleanName(member.Name);
                p.Readable = true;
                p.Writable = true;
                p.Ignored = false;
                return p;
            }
        }

        class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                string path = reader.Value as string;
                return string.IsNullOrEmpty(path) ? null : Resources.Load(path, objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var o = value as Object;
                if (o == null) writer.WriteNull();
                else writer.WriteValue(Resources.PathOf(o) ?? o.name);
            }
        }
    }
}
