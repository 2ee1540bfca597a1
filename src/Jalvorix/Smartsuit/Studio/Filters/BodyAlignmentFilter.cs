/*
 * Hands its limit settings to a calibration provider that it looks up among the filters when it
 * starts. Settings are pushed after every frame and on each T-pose frame, so edits reach the
 * provider on the next call. When no provider is found, Apply logs an error and looks it up again;
 * the settings are then only applied on a later call.
 */
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public class BodyAlignmentFilter : Filter
    {
        [FilterParam(Title = "Settings", SupportsLive = true)]
        public BodyCalibration.LimitSettings settings = new BodyCalibration.LimitSettings()
        {
            DontuseWorld = false,
            clearOffsets = false,
            shin2hiplock = true,
            foot2shinlock = true,
            thigh2shinlock = true
            
        };
        

        private ICalibrationProvider calibrationProvider;

        /// <inheritdoc />
        public override Color GetCurveColor(int i)
        {
            return Color.red;
        }

        protected override void Start()
        {
            base.Start();
            calibrationProvider = GetFilterWithSupport<ICalibrationProvider>();
        }

        private void Apply()
        {
            if (calibrationProvider != null)
            {
                calibrationProvider.SetSettings(settings);
            }
            else
            {
                Debug.LogError("Calibration Provider missing;");
                // The lookup result is not used in this call, so the settings wait until the next
                // Apply.
                calibrationProvider = GetFilterWithSupport<ICalibrationProvider>();
            }
        }

        protected override void OnTPoseFrame(CalibrationPoseFrame tPoseFrame)
        {
            base.OnTPoseFrame(tPoseFrame);
            
            Apply();
        }

        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            base.AfterFrame(time, currentFrame, frame);
            Apply();
        }

        public override bool ResetCurves()
        {
            return base.ResetCurves();
        }
    }
}
