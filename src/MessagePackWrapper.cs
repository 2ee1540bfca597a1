/*
 * Serializes reference-type objects to MessagePack bytes and back through one shared options
 * instance. Its composite resolver tries the Unity formatters first, then attribute-based layouts,
 * then contractless writing. Null passes through both ways: a null object gives null bytes, and
 * null or empty bytes give a null object, so neither case reaches the serializer.
 */
using System.Diagnostics.CodeAnalysis;
using MessagePack;
using MessagePack.Resolvers;
using MessagePack.Unity;

public static class MessagePackWrapper
{
    // Unity's Vector3 and Quaternion keep their formatters, [MessagePackObject] types their layout,
    // and the live frames, which carry no attributes, are written contractless.
    private static readonly MessagePackSerializerOptions Options = MessagePackSerializerOptions.Standard.WithResolver(
        CompositeResolver.Create(new IFormatterResolver[] { UnityResolver.Instance, StandardResolver.Instance, ContractlessStandardResolver.Instance }));

    [SuppressMessage("ReSharper", "RedundantExplicitParamsArrayCreation")]
    public static byte[] Serialize<T>(T obj) where T:class
    {
        if (obj == null)
            return null;
        
        return MessagePackSerializer.Serialize(obj, Options);
    }
    
    [SuppressMessage("ReSharper", "RedundantExplicitParamsArrayCreation")]
    public static T Deserialize<T>(byte[] serializedObject) where T : class
    {
        if (serializedObject == null || serializedObject.Length == 0)
            return null;
        
        return MessagePackSerializer.Deserialize<T>(serializedObject, Options);
    }
}
