/*
 * Asset-menu StudioDataSource whose entries are CalibrationPose items; it adds no members.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

[CreateAssetMenu(fileName = "CalibrationPoses.asset", menuName = "Studio/Sources/calibration poses", order = 100)]
public class CalibrationPoseDataSource : StudioDataSource<CalibrationPose>
{
}
