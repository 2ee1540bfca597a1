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

        // The gait filter of a live suit detects each foot's phase from its sensor on every frame
        // (the detector keeps a still foot's phase): both feet stand, so both read as locked.
        [Fact]
        public void LiveGaitFilterDetectsThePhaseOfBothFeetOnEveryFrame()
        {
            var rig = LiveRig.Start("Ann", typeof(Locomotion2Filter), typeof(GaitFilter));
            var errors = Errors(() =>
            {
                for (int k = 0; k < 10; k++)
                {
                    rig.Send(k, new Vector3(0, 0, -1), Quaternion.identity, true, Suit);
                    Player.Tick(0.01f);
                }
            });
            Assert.Empty(errors);
            var gait = rig.Filter<GaitFilter>();
            Assert.True(gait.GetFootLock(0));
            Assert.Equal(1f, gait.RightFootLocked(9));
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
