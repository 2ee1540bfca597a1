namespace NorreNix
{
    /// <summary>
    /// Hub protocol 2.1 members for the version 9 recordings; RecordingSerializer9 imports it with
    /// `using static` and uses none of it yet.
    /// </summary>
    public static class HubManager_2_1
    {
    }
}
