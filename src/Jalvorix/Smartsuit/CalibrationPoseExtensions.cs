namespace Jalvorix.Smartsuit
{
    public static class CalibrationPoseExtensions
    {
        /// <summary>
        /// The body calibration pose of a recorded calibration pose: the upright I and ski poses
        /// calibrate as the straight pose, the T pose as the T pose.
        /// </summary>
        public static BodyCalibration.Pose ToBodyPose(this CalibrationPose.Pose pose)
        {
            return pose == CalibrationPose.Pose.T_POSE ? BodyCalibration.Pose.T_pose : BodyCalibration.Pose.Straight_pose;
        }
    }
}
