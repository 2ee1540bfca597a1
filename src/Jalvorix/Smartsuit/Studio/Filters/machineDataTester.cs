/*
 * Builds a body calibration for the actor at start and sets its reference from the T-pose frame.
 * On each frame it applies the calibration and keeps a normalized copy of the frame values, which
 * UpdateAlways draws for debugging.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [Serializable]
    public class machineDataTester : Filter
    {
        [NonSerialized] private BodyCalibration _calibration;

        public BodyCalibration Calibration => _calibration;

        [FilterParam(Title = "Mirror")]
        public bool _mirror = false;

        private float[] values;

        protected override void Start()
        {
            base.Start();
            _calibration = new BodyCalibration();
            _calibration.Init(FilteredActor.Actor);
        }
    
        protected override void OnTPoseFrame(CalibrationPoseFrame tPoseFrame)
        {
            base.OnTPoseFrame(tPoseFrame);
            var frame = tPoseFrame.Frame;
            var pose = tPoseFrame.pose.ToBodyPose();
            _calibration.SetReference(ref frame, pose, true);
            FilteredActor.Actor.SetPostureChanged();
        }

        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            Calibration.Apply(ref frame);
            // The mirror option and the inverse of Preprocessing go to the normalizer; the result
            // is kept for the next debug draw.
            values = Calibration.NormalizeBodyFrame2(ref frame,!Preprocessing, _mirror);
        }

        protected override void UpdateAlways()
        {
            base.UpdateAlways();
            Calibration.DebugDrawNormalized2(values);
        }
    }
}
