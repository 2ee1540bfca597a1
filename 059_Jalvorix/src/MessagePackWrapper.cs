using System.Diagnostics.CodeAnalysis;
using MessagePack;

public static class MessagePackWrapper
{
    [SuppressMessage("ReSharper", "RedundantExplicitParamsArrayCreation")]
    public static byte[] Serialize<T>(T obj) where T:class
    {
        // A null object serializes to null instead of calling the serializer.
        if (obj == null)
            return null;
        
        return MessagePackSerializer.Serialize(obj);
    }
    
    [SuppressMessage("ReSharper", "RedundantExplicitParamsArrayCreation")]
    public static T Deserialize<T>(byte[] serializedObject) where T : class
    {
        // A null or empty payload returns null instead of being handed to MessagePack.
        if (serializedObject == null || serializedObject.Length == 0)
            return null;
        
        return MessagePackSerializer.Deserialize<T>(serializedObject);
    }
}
