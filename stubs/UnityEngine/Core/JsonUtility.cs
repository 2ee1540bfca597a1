// Stand-in for Unity's JsonUtility on Newtonsoft.Json with Unity's rules: public and [SerializeField] fields of [Serializable] types, no properties, enums as numbers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            FloatParseHandling = FloatParseHandling.Double,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Error,
            MaxDepth = 64
        });

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            var type = obj.GetType();
            if (type.IsPrimitive || obj is string || type.IsArray || Serializer.IsList(type))
                return "{}";
            var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(sw))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                serializer.Serialize(writer, obj);
            }
            return sw.ToString();
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            // For null or empty JSON, Unity returns null for any type, so its FromJson<T> fails on
            // a value type; this stub returns a default instance of a value type instead.
            if (string.IsNullOrEmpty(json))
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            // Unity also rejects abstract types here and throws ArgumentNullException for a null
            // type; this stub checks neither.
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var target = UnityContractResolver.Create(type);
            Populate(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
                return;
            if (objectToOverwrite == null)
                throw new ArgumentNullException(nameof(objectToOverwrite));
            Populate(json, objectToOverwrite);
        }

        static void Populate(string json, object target)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)))
                    serializer.Populate(reader, target);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        sealed class UnityContractResolver : DefaultContractResolver
        {
            internal static object Create(Type type)
            {
                try
                {
                    return Activator.CreateInstance(type, true);
                }
                catch (MissingMethodException)
                {
                    return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                }
            }

            static bool Supported(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string))
                    return true;
                if (t.IsArray || Serializer.IsList(t))
                {
                    var e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    return (!t.IsArray || t.GetArrayRank() == 1) && !e.IsArray && !Serializer.IsList(e) && Supported(e);
                }
                if (typeof(Object).IsAssignableFrom(t))
                    return false;
                if (t.IsValueType)
                    return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !Serializer.IsSystemType(t);
                return Serializer.IsSerializableClass(t);
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Serializer.SerializedFields(objectType).Where(f => Supported(f.FieldType)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.PropertyName = member.Name;
                p.Ignored = false;
                p.Readable = true;
                p.Writable = true;
                p.Required = Required.Default;
                p.Converter = null;
                p.ItemConverter = null;
                p.NullValueHandling = null;
                p.DefaultValueHandling = null;
                p.TypeNameHandling = null;
                p.IsReference = false;
                p.ValueProvider = new FilledValueProvider((FieldInfo)member);
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                c.MemberSerialization = MemberSerialization.Fields;
                c.Converter = null;
                c.IsReference = false;
                c.ExtensionDataSetter = null;
                c.ExtensionDataGetter = null;
                c.OverrideCreator = null;
                c.DefaultCreator = () => Create(objectType);
                c.DefaultCreatorNonPublic = false;
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                if (!objectType.IsPrimitive && !objectType.IsEnum && objectType != typeof(string) && !objectType.IsArray
                    && !Serializer.IsList(objectType) && !objectType.IsInterface && Nullable.GetUnderlyingType(objectType) == null)
                    return CreateObjectContract(objectType);
                return base.CreateContract(objectType);
            }
        }

        sealed class FilledValueProvider : IValueProvider
        {
            readonly FieldInfo field;

            public FilledValueProvider(FieldInfo field)
            {
                this.field = field;
            }

            public object GetValue(object target)
            {
                return field.GetValue(target) ?? Serializer.DefaultFor(field.FieldType, 0);
            }

            public void SetValue(object target, object value)
            {
                field.SetValue(target, value ?? (field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : Serializer.DefaultFor(field.FieldType, 0)));
            }
        }
    }
}
