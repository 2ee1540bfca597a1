/*
 * Checks StartAPose on an ActorTPoser with one enabled calibration pose: once against a live suit
 * fed by UDP frames, and once against a live glove with no suit. StartPoser wires the poser while
 * it is inactive and then ticks one frame. Around each StartAPose call the test switches to
 * Player.Context, so its continuations run inside ticks. It then ticks 20 times at 0.25 s, 5 s in
 * all, well past the 0.1 s countdown, and ends with Player.Reset.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Suit
{
    [Collection("Player")]
    public class CalibrationTests
    {
        static ActorTPoser StartPoser(CalibrationPose.Pose pose)
        {
            var markerObject = new GameObject("marker");
            var marker = markerObject.AddComponent<ZeroMarker>();
            // The circle is shared by the marker copies (the stand-in's copies keep no materials).
            marker.circle = new GameObject("circle").AddComponent<MeshRenderer>();
            marker.circle.sharedMaterial = new Material((Shader)null);

            var poserObject = new GameObject("poser");
            // Inactive until its marker, pose list and assets are set, so the poser starts up with
            // them in place.
            poserObject.SetActive(false);
            var poser = poserObject.AddComponent<ActorTPoser>();
            poser._marker = marker;
            poser._poses = ScriptableObject.CreateInstance<CalibrationPoseDataSource>();
            poser._poses.Add(new CalibrationPose { Name = "A-pose", Use = true, ThePose = pose });
            Scene.FillAssets(poser);
            poserObject.SetActive(true);
            Player.Tick(0.02f);
            return poser;
        }

        // The calibration button: after the countdown every paired live suit is sent a restart
        // (SYS_RESET, 0x40), then takes the pose from its latest frame.
        [Fact]
        public void APoseRestartsAndPosesEveryPairedSuit()
        {
            var (receiver, sender, actors) = SuitNetworkTests.StartStudio();
            var poser = StartPoser(CalibrationPose.Pose.I_POSE);
            var poses = new List<CalibrationPose.Pose>();
            using (var suit = new UdpClient())
            {
                bool paired = false, started = false;
                // Keeps sending frames until one calibration pose event arrives, giving up after
                // 400 rounds.
                for (int i = 0; i < 400 && poses.Count == 0; i++)
                {
                    // The timestamp grows by 10000 on each round, so successive frames are seen as
                    // newer.
                    var frame = SuitNetworkTests.SuitFrame("ABC", (uint)(i * 10000));
                    suit.Send(frame, frame.Length, new IPEndPoint(IPAddress.Loopback, receiver.portRangeStart));
                    var actor = actors.GetLiveByName("ABC");
                    // Pairing happens once, after the receiver has created the live actor and
                    // recorded the address the frames came from.
                    if (actor != null && !paired && actor.IpAddress() != "")
                    {
                        new Bin(BodyModel.Default()).AddChild(actors.liveActorsData.Find("ABC"));
                        actor.calibrationPoseEvent += (a, f) => poses.Add(f.pose);
                        paired = true;
                    }
                    // The calibration starts only once, and only after the paired actor is
                    // Recordable.
                    if (paired && !started && actor.Recordable)
                    {
                        // The button calls it in a frame: its await comes back to the frame loop.
                        var runner = System.Threading.SynchronizationContext.Current;
                        System.Threading.SynchronizationContext.SetSynchronizationContext(Player.Context);
                        poser.StartAPose(0.1f);
                        // The context is restored straight after the call; the continuations
                        // already captured Player.Context and run in later ticks.
                        System.Threading.SynchronizationContext.SetSynchronizationContext(runner);
                        started = true;
                    }
                    System.Threading.Thread.Sleep(2);
                    Player.Tick(0.1f);
                }
            }
            // These ticks run after the socket is closed, giving the countdown and the pose time
            // to finish.
            for (int i = 0; i < 20; i++)
                Player.Tick(0.25f);
            Assert.Equal(new[] { CalibrationPose.Pose.I_POSE }, poses);
            // The restart may still be queued or may already have been sent, so both request lists
            // are searched.
            Assert.Contains(sender.PendingSuitRequests.Concat(sender.OldSuitRequests), r => r.GetCommand() == 0x40);
            Player.Reset();
        }

        // With no suit but a live glove the calibration still runs: each sensor's alignment is
        // turned about the vertical so the hand points along -X for a right glove.
        [Fact]
        public void APoseTurnsALiveGloveToTheReferenceHeading()
        {
            SuitNetworkTests.StartStudio();
            var poser = StartPoser(CalibrationPose.Pose.I_POSE);
            var arm = new GameObject("arm");
            new GameObject("hand").transform.SetParent(arm.transform);
            // A right glove with no sensors and one identity alignment, whose bone base copies an
            // arm with a hand child.
            var glove = new SmartGloves(new SmartGlovesRaw { gloveID = "GLV1", right = true, Sensors = new SmartGloveSensor[0] })
            {
                IsLive = true,
                BoneBase = global::Studio.Scripts.SmartGloves.Shared.SmartgloveHelper.CopyTransform(arm.transform),
                rotationalignments = new[] { Quaternion.identity },
            };
            ((DataSourceSmartGloves)Scene.Get(poser, "liveGloves")).Add(glove);

            var runner = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(Player.Context);
            poser.StartAPose(0.1f);
            System.Threading.SynchronizationContext.SetSynchronizationContext(runner);
            for (int i = 0; i < 20; i++)
                Player.Tick(0.25f);

            // A turn of -90° about the vertical takes forward (0, 0, 1) to (-1, 0, 0), the result
            // the assertions expect.
            var forward = glove.rotationalignments[0] * Vector3.forward;
            Assert.Equal(-1f, forward.x, 4);
            Assert.Equal(0f, forward.z, 4);
            // The countdown must have ended within the ticks above.
            Assert.False(poser.countingDown);
            Player.Reset();
        }
    }
}
