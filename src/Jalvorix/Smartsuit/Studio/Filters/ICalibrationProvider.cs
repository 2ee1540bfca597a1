/*
 * Exposes a body calibration, gets and sets its limit settings, and carries a read-write SetTest
 * flag.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public interface ICalibrationProvider : IFilterFeatures
    {
        BodyCalibration Calibration { get; }
        void SetSettings(BodyCalibration.LimitSettings settings);
        BodyCalibration.LimitSettings GetSettings();
        bool SetTest { get; set; }
    }
}
