namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Category of a report sent to a MotionLibraryLogger; no report names one yet.
    /// </summary>
    internal enum CloudLogType
    {
    }
}
