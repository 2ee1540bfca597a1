namespace Studio.Scripts.Analytics
{
    /// <summary>
    /// Actions that can be paired with an analytics event.
    /// </summary>
    public enum EventAction
    {
        On,
        Off,
        Created,
        Deleted,
        Connected,
        Disconnected,
        Record,
        // The names the serializers use for the same actions.
        Enabled = On,
        Disabled = Off,
        Recorded = Record,
        EnabledByUser = On,
        DisabledByUser = Off,
        Stored = 7,
    }
}
