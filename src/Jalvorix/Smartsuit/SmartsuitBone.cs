namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// Sensor addresses of the suit's bones, as Smartsuit.boneIndexforAddr maps them.
    /// </summary>
    public enum SmartsuitBone
    {
        Foot_L = 3,
        Foot_R = 131
    }
}
