using System;
using System.Collections.Generic;
using System.Net;
using Jalvorix;
using Jalvorix.Smartsuit;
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
            byte[] suit = { 1, 2, 3, 34, 35, 129, 130, 131, 98, 99 };
            var frame = new Frame(rig.actor.HubID, IPAddress.Loopback, 1 + suit.Length, false, false, false, true, false, 0, new SuitDataState());
            for (int s = 0; s < frame.Size; s++)
            {
                frame.sensors[s].quaternion = Quaternion.identity;
                frame.sensors[s].microseconds = (uint)(1000000 + k * 10000);
                if (s == 0) continue;
                frame.sensors[s].addr = suit[s - 1];
                frame.sensors[s].acceleration = suit[s - 1] == 3 ? acc : new Vector3(0, 0, -1);
                frame.sensors[s].gyro = suit[s - 1] == 3 ? gyro : Vector3.zero;
            }
            frame.sensors[0].addr = 160;
            frame.sensors[0].magnetometer = new Vector3(0, 0, -1);
            rig.receiver.OnDataReceived(Actor2HubFrame.PackFrame(frame), new IPEndPoint(IPAddress.Loopback, 0));
        }

        // Axis estimation on a live suit: a T-pose starts 150 frames of zero measurements, U starts
        // the left leg, whose axes are estimated from 500 frames of all data (the still suit has no
        // moving samples to select), and T sends its rotation (the identity, from the estimator's
        // start values) as the Kalman initialization.
        [Fact]
        public void LiveAxisEstimationSendsTheLeftLegRotationAsKalmanInitialization()
        {
            var rig = LiveRig.Start("Ann", typeof(CalibrationFilter), typeof(AxisEstimationFilter));
            var axes = rig.Filter<AxisEstimationFilter>();
            int k = 0;
            void Frames(int count)
            {
                for (int end = k + count; k < end; k++)
                {
                    rig.Send(k, new Vector3(0, 0, -1), Quaternion.identity, true, Suit);
                }
            }
            void Press(KeyCode key)
            {
                Input.SetKey(key, true);
                Player.Tick(0.02f);
                Input.SetKey(key, false);
                Player.Tick(0.02f);
            }

            Frames(5);
            rig.actor.DoCalibrationPose(CalibrationPose.Pose.T_POSE);
            Frames(152);
            Press(KeyCode.U);
            // Selective data keeps only samples where both sensors move: a still suit gives none.
            Frames(100);
            Assert.False(axes.axisEstimationDone);
            axes.useSelectiveData = false;
            Frames(500);
            Assert.True(axes.axisEstimationDone);
            Press(KeyCode.T);
            Frames(1);

            var sent = Assert.Single(rig.actor.kalmanInit.sensors);
            Assert.Equal((1u, 2u), (sent.sourceAddress, sent.targetAddress));
            Assert.Equal((1f, 0f, 0f, 0f), (sent.w, sent.x, sent.y, sent.z));
        }
    }
}
