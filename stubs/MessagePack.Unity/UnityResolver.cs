// Stand-in for MessagePack's Unity support: the formatters for Unity's Vector3 and Quaternion that
// MessagePack's Unity package puts into the standard resolver. Here they join MessagePack's default
// options when the Unity stand-in loads; both are written as arrays of their float fields.
using System.Runtime.CompilerServices;
using MessagePack.Formatters;
using MessagePack.Resolvers;
using UnityEngine;

namespace MessagePack.Unity
{
    public sealed class UnityResolver : IFormatterResolver
    {
        public static readonly UnityResolver Instance = new UnityResolver();

        /// <summary>
        /// Only Vector3 and Quaternion get a formatter here, while the real UnityResolver also
        /// covers other Unity types such as Vector2, Vector4 and Color.
        /// </summary>
        public IMessagePackFormatter<T> GetFormatter<T>()
        {
            if (typeof(T) == typeof(Vector3))
                return (IMessagePackFormatter<T>)(object)new Vector3Formatter();
            if (typeof(T) == typeof(Quaternion))
                return (IMessagePackFormatter<T>)(object)new QuaternionFormatter();
            return null;
        }

        [ModuleInitializer]
        internal static void Register()
        {
            MessagePackSerializer.DefaultOptions = MessagePackSerializerOptions.Standard
                .WithResolver(CompositeResolver.Create(Instance, StandardResolver.Instance));
        }
    }

    sealed class Vector3Formatter : IMessagePackFormatter<Vector3>
    {
        public void Serialize(ref MessagePackWriter writer, Vector3 value, MessagePackSerializerOptions options)
        {
            writer.WriteArrayHeader(3);
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
        }

        public Vector3 Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            // In this stub the array length is read but never checked, and exactly three floats
            // are read, while the real formatter reads by index and skips any extra elements.
            reader.ReadArrayHeader();
            return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }
    }

    sealed class QuaternionFormatter : IMessagePackFormatter<Quaternion>
    {
        public void Serialize(ref MessagePackWriter writer, Quaternion value, MessagePackSerializerOptions options)
        {
            writer.WriteArrayHeader(4);
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
            writer.Write(value.w);
        }

        public Quaternion Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            reader.ReadArrayHeader();
            return new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }
    }
}
