/*
 * Adds per-sensor health queries to the heading checks, covering accelerometer, gyroscope and
 * magnetometer. Each query is keyed by the sensor's one-byte address and answers with a bool.
 */
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Extra
{
    public interface IJudgeSensors: IJudgeSensorHeading
    {
        bool IsAccelerationFailing(byte sensorAddr);
        bool IsAccelerationFailingNegative(byte sensorAddr);
        bool IsAccelerationOverflow(byte sensorAddr);
        bool IsGyroFailing(byte sensorAddr);
        bool IsGyroOverflow(byte sensorAddr);
        bool IsMagneticInterference(byte sensorAddr);
        bool IsMagnetometerFailing(byte sensorAddr);
    }
}
