namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// The behaviour byte a sensor reports with its data: which foot is on the ground (the values
    /// PerformanceTestFilter reads as left and right foot down).
    /// </summary>
    public enum SensorBehaviour
    {
        RightFoot = 7,
        LeftFoot = 8
    }
}
