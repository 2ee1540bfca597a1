using System;
using System.Collections.Generic;
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Filters
{
    [Collection("Player")]
    public class SignalFilterTests
    {
        // A whole suit's sensors after the hips, by address: left then right upper leg, lower leg
        // and foot, the left arm's two, then the right arm's two.
        static readonly byte[] Suit = { 1, 2, 3, 129, 130, 131, 34, 35, 98, 99 };

        // Runs `run` and gives back the errors and exceptions the studio logged meanwhile on this thread.
        static List<string> Errors(Action run)
        {
            var errors = new List<string>();
            int thread = Environment.CurrentManagedThreadId;
            Application.LogCallback log = (text, stack, type) =>
            {
                if ((type == LogType.Error || type == LogType.Exception) && Environment.CurrentManagedThreadId == thread)
                    errors.Add(text);
            };
            Application.logMessageReceived += log;
            try
            {
                run();
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            return errors;
        }

        // The gait filter of a live suit follows each foot's phase from its sensor: the left foot
        // stands, swings (4 rad/s) for 30 frames, lands (its acceleration jumps by 2 g in one frame)
        // and stands again; it is locked except while it swings (its first moving frame is the
        // pre-swing). The right foot stands throughout, locked.
        [Fact]
        public void LiveGaitFilterUnlocksTheSwingingFootUntilItLands()
        {
            var rig = LiveRig.Start("Ann", typeof(Locomotion2Filter), typeof(GaitFilter));
            var gait = rig.Filter<GaitFilter>();
            var down = new Vector3(0, 0, -1);
            var left = "";
            int k = 0;
            void Frames(int count, Vector3 acc, Vector3 gyro)
            {
                for (int end = k + count; k < end; k++)
                {
                    SendLeftFoot(rig, k, acc, gyro);
                    Player.Tick(0.01f);
                    left += gait.GetFootLock(0) ? "L" : "-";
                    Assert.True(gait.GetFootLock(1));
                }
            }
            var errors = Errors(() =>
            {
                Frames(10, down, Vector3.zero);
                Frames(30, down, new Vector3(4, 0, 0));
                Frames(1, 3 * down, Vector3.zero);
                Frames(10, down, Vector3.zero);
            });
            Assert.Empty(errors);
            Assert.Equal(new string('L', 11) + new string('-', 29) + new string('L', 11), left);
        }

        // Frame k of a still whole suit (1 g down, no turn) in the order the gait filter reads it,
        // the left foot at slot 3 and the right foot at slot 8, but for the left foot's acceleration
        // (g) and gyro (rad/s).
        static void SendLeftFoot(LiveRig rig, int k, Vector3 acc, Vector3 gyro)
        {
            var frame = rig.Still(k, new Vector3(0, 0, -1), Quaternion.identity, true, new byte[] { 1, 2, 3, 34, 35, 129, 130, 131, 98, 99 });
            frame.sensors[3].acceleration = acc;
            frame.sensors[3].gyro = gyro;
            rig.Send(frame);
        }

        // Axis estimation reads all ten leg and arm sensors: a T-pose of a suit whose frames lack
        // the right arm's two starts no zero collection and says so once, not on every frame.
        [Fact]
        public void LiveAxisEstimationOfASuitLackingASensorStartsNoCollection()
        {
            var rig = LiveRig.Start("Ann", typeof(CalibrationFilter), typeof(AxisEstimationFilter));
            var errors = Errors(() =>
            {
                for (int k = 0; k < 160; k++)
                {
                    rig.Send(rig.Still(k, Vector3.zero, Quaternion.identity, true, Suit[..8]));
                    if (k == 4) rig.actor.DoCalibrationPose(CalibrationPose.Pose.T_POSE);
                }
            });
            Assert.Single(errors);
        }

        // Axis estimation on a live suit with the default selective data. The left thigh and shin
        // sensors are mounted with the knee axis a few degrees off the thigh sensor's +z and the shin
        // sensor's +x: a T-pose gives 150 frames of rest readings, U starts the left leg while the
        // thigh turns in varying directions and the knee flexes (each sensor's gyro in its own frame),
        // and T sends the rotation from the thigh sensor's frame to the shin sensor's.
        [Fact]
        public void LiveAxisEstimationSendsTheLeftLegRotationAsKalmanInitialization()
        {
            var rig = LiveRig.Start("Ann", typeof(CalibrationFilter), typeof(AxisEstimationFilter));
            var axes = rig.Filter<AxisEstimationFilter>();
            var knee = Vector3.up;
            var thigh = Quaternion.FromToRotation(Vector3.forward, knee) * Quaternion.AngleAxis(4, Vector3.right) * Quaternion.AngleAxis(30, Vector3.forward);
            var shin = Quaternion.FromToRotation(Vector3.right, knee) * Quaternion.AngleAxis(3, Vector3.up) * Quaternion.AngleAxis(-50, Vector3.right);
            int k = 0;
            // Sends count frames, 10 ms apart, of the suit at rest (1 g down), the left thigh (1) and
            // shin (2) in motion when moving.
            void Frames(int count, bool moving)
            {
                for (int end = k + count; k < end; k++)
                {
                    var frame = rig.Still(k, Vector3.zero, Quaternion.identity, true, Suit);
                    frame.sensors[1].acceleration = Quaternion.Inverse(thigh) * new Vector3(0, 0, -1);
                    frame.sensors[2].acceleration = Quaternion.Inverse(shin) * new Vector3(0, 0, -1);
                    if (moving)
                    {
                        var thighRate = 2 * new Vector3(Mathf.Sin(0.05f * k), Mathf.Cos(0.03f * k), Mathf.Sin(0.02f * k + 1));
                        float kneeAngle = 0.7f * (1 - Mathf.Cos(0.1f * k)), kneeRate = 7 * Mathf.Sin(0.1f * k);
                        frame.sensors[1].gyro = Quaternion.Inverse(thigh) * thighRate;
                        frame.sensors[2].gyro = Quaternion.Inverse(shin) * (Quaternion.AngleAxis(-kneeAngle * Mathf.Rad2Deg, knee) * thighRate + kneeRate * knee);
                    }
                    rig.Send(frame);
                }
            }
            void Press(KeyCode key)
            {
                Input.SetKey(key, true);
                Player.Tick(0.02f);
                Input.SetKey(key, false);
                Player.Tick(0.02f);
            }

            Frames(5, false);
            rig.actor.DoCalibrationPose(CalibrationPose.Pose.T_POSE);
            Frames(152, false);
            Press(KeyCode.U);
            Frames(150, true);
            Assert.True(axes.axisEstimationDone);
            Press(KeyCode.T);
            Frames(1, false);

            var sent = Assert.Single(rig.actor.kalmanInit.sensors);
            Assert.Equal((1u, 2u), (sent.sourceAddress, sent.targetAddress));
            Assert.InRange(Quaternion.Angle(new Quaternion(sent.x, sent.y, sent.z, sent.w), Quaternion.Inverse(shin) * thigh), 0, 5);
        }
    }
}
