/*
 * Per-sensor heading checks keyed by one-byte address, with a heading offset and an enabled
 * switch.
 */
namespace Jalvorix.Smartsuit.Studio
{
    public interface IJudgeSensorHeading
    {
        bool IsHeadingFailingMin(byte sensorAddr);
        bool IsHeadingFailingMax(byte sensorAddr);
        float GetHeadingOffset(byte sensorAddr);
        bool enabled { get; set; }
    }
}
