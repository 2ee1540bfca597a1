/// <summary>
/// Where a prop's data goes, as its visibility state (see VisibilityStates).
/// </summary>
public static class TargetDevice
{
    public static class VisibilityState
    {
        /// <summary>
        /// Shown and forwarded to the motion capture system.
        /// </summary>
        public const int MotionCaptureSystem = VisibilityStates.Forwarded;
    }
}
