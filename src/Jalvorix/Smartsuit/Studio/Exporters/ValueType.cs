/*
 * Enumerates value kinds: timestamp, position, rotation, their time derivatives, and HardCode.
 */
namespace Jalvorix.Smartsuit.Studio.Exporters
{
    public enum ValueType
    {
        TimeStamp,
        Position,
        Velocity,
        Acceleration,
        Rotation,
        AngularVelocity,
        AngularAcceleration,
        HardCode
    }
}
