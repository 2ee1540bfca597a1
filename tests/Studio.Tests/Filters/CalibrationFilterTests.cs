using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Filters
{
    [Collection("Player")]
    public class CalibrationFilterTests
    {
        // The straight filter takes the pose of a raw suit's hips sensor at the start (auto pose)
        // as upright and facing the sensor's heading: the sensor's 20° tilt fades out of the
        // hips over 100 frames, and turning the sensor about the vertical then turns the hips.
        [Fact]
        public void StraightFilterTakesTheStartPoseAsUprightAndFollowsTheSensor()
        {
            var rig = LiveRig.Start("Ann", typeof(StraightFilter));
            var settings = rig.Settings<StraightFilter>();
            settings.autopose = true;
            settings._straightTime = 1.005f;
            Player.Tick(0.02f);

            // The suit's axes are north, east, down: a 90° heading and a 20° tilt.
            var tilted = Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * Quaternion.AngleAxis(20, new Vector3(0, 1, 0));
            rig.Send(0, new Vector3(0, 0, -1), tilted, bodyModel: false);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, -20), rig.hips.rotation) < 0.1f);
            for (int k = 1; k <= 100; k++)
            {
                rig.Send(k, new Vector3(0, 0, -1), tilted, bodyModel: false);
            }
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), rig.hips.rotation) < 0.1f);

            rig.Send(101, new Vector3(0, 0, -1), Quaternion.AngleAxis(30, new Vector3(0, 0, 1)) * tilted, bodyModel: false);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 120, 0), rig.hips.rotation) < 0.1f);
        }

        // A raw suit with a sensor at an address that maps to no bone (4) still calibrates: the
        // auto pose takes the hips as upright, and the hips then follow their sensor.
        [Fact]
        public void StraightFilterCalibratesASuitWithASensorOfNoBone()
        {
            var rig = LiveRig.Start("Ann", typeof(StraightFilter));
            var settings = rig.Settings<StraightFilter>();
            settings.autopose = true;
            settings._straightTime = 1.005f;
            Player.Tick(0.02f);

            var heading = Quaternion.AngleAxis(90, new Vector3(0, 0, 1));
            for (int k = 0; k <= 100; k++)
            {
                rig.Send(k, new Vector3(0, 0, -1), heading, false, 4);
            }
            rig.Send(101, new Vector3(0, 0, -1), Quaternion.AngleAxis(30, new Vector3(0, 0, 1)) * heading, false, 4);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 120, 0), rig.hips.rotation) < 0.1f);
        }

        // The body alignment filter hands its limit settings, as edited in the live panel, to the
        // calibration filter of the same actor on every frame.
        [Fact]
        public void BodyAlignmentSettingsReachTheCalibrationFilter()
        {
            var rig = LiveRig.Start("Ann", typeof(CalibrationFilter), typeof(BodyAlignmentFilter));
            var settings = rig.Settings<BodyAlignmentFilter>();
            settings.settings.clearOffsets = true;
            settings.settings.shin2hiplock = false;
            settings.settings.HostileEnvironment = true;
            Player.Tick(0.02f);

            rig.Send(0, new Vector3(0, 0, -1), Quaternion.identity);

            var limits = rig.Filter<CalibrationFilter>().GetSettings();
            Assert.True(limits.clearOffsets);
            Assert.False(limits.shin2hiplock);
            Assert.True(limits.HostileEnvironment);
            Assert.True(limits.foot2shinlock);
        }
    }
}
