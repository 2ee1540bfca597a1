namespace Studio.Scripts.Live.Serializers
{
    /// <summary>
    /// A live serializer whose receiver needs each entity registered by name before its frames.
    /// </summary>
    public interface IJackLiveSerializer : ILiveSerializer
    {
        byte[] SerializeRegistration(string entityName);
    }
}
