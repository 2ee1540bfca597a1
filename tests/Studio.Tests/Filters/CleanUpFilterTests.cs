using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Filters
{
    [Collection("Player")]
    public class CleanUpFilterTests
    {
        // The spring filter hangs the hips on a damped spring: when the suit's hips jump a metre
        // the actor's hips do not follow in one frame, and they settle where the suit's are.
        [Fact]
        public void SpringFilterDampsAJumpOfTheHipsAndSettlesOnIt()
        {
            var rig = LiveRig.Start("Ann", typeof(SpringFilter));
            for (int k = 0; k < 3; k++)
            {
                rig.Send(k, new Vector3(0, 0, -1), Quaternion.identity);
            }

            rig.Send(3, new Vector3(1, 0, -1), Quaternion.identity);
            Assert.True(Vector3.Distance(rig.hips.position, new Vector3(-1, 1, 0)) > 0.1f);

            for (int k = 4; k < 30; k++)
            {
                rig.Send(k, new Vector3(1, 0, -1), Quaternion.identity);
            }
            Assert.True(Vector3.Distance(rig.hips.position, new Vector3(-1, 1, 0)) < 0.01f);
        }

        // The smooth filter keeps the hip path of the take when preprocessed, then puts the hips
        // of each played frame at the mean of the frames around it: hips that zigzag 20 cm left
        // and right every frame play back near the middle.
        [Fact]
        public void SmoothFilterPlaysTheHipsAtTheMeanOfTheFramesAround()
        {
            string take = PlaybackRig.RecordTake(60, (frame, k) => frame.sensors[0].magnetometer = new Vector3(k % 2 == 0 ? 0.2f : -0.2f, 0, -1));
            var rig = PlaybackRig.Load(take, typeof(SmoothFilter));
            var hips = rig.actor.Bone(HumanBodyBones.Hips);
            RawPlayback.GoToS(0.3f);
            Player.Tick(0.01f);
            Assert.Equal(0.2f, Mathf.Abs(hips.position.x), 3);

            rig.Preprocess(rig.Filter<SmoothFilter>());
            RawPlayback.GoToS(0.3f);
            Player.Tick(0.01f);
            Assert.True(Mathf.Abs(hips.position.x) < 0.05f, hips.position.ToString());
            Assert.Equal(1f, hips.position.y, 3);
            Player.Quit();
        }

        // The smooth filter's weight curve spans the take: on a 2 s take, a weight edited to 0
        // at 0.8 s leaves the frame there as recorded.
        [Fact]
        public void SmoothWeightEditedToZeroLeavesThatFrameOfALongTakeUnsmoothed()
        {
            string take = PlaybackRig.RecordTake(200, (frame, k) => frame.sensors[0].magnetometer = new Vector3(k % 2 == 0 ? 0.2f : -0.2f, 0, -1));
            var rig = PlaybackRig.Load(take, typeof(SmoothFilter));
            var smooth = rig.Filter<SmoothFilter>();
            rig.Preprocess(smooth);
            smooth.Weight(0.8f / RawPlayback.currentRecording.Duration, 0f);

            RawPlayback.GoToS(0.8f);
            Player.Tick(0.01f);
            Assert.Equal(0.2f, Mathf.Abs(rig.actor.Bone(HumanBodyBones.Hips).position.x), 3);
            Player.Quit();
        }

        // The drift filter learns the hip path of the take when it starts; moving the path's end
        // point then bends the path towards it, from nothing at the start to all at the end.
        [Fact]
        public void DriftFilterBendsTheHipPathToTheEndPointSet()
        {
            string take = PlaybackRig.RecordTake(60, (frame, k) => frame.sensors[0].magnetometer = new Vector3(-0.02f * k, 0, -1));
            var rig = PlaybackRig.Load(take, typeof(DriftFilter));
            rig.WaitPreprocessing();
            var drift = rig.Filter<DriftFilter>();
            Assert.Equal(new Vector3(1.18f, 0, 0), drift.userEndPosition);

            drift.userEndPosition += new Vector3(0, 0, 0.5f);
            var hips = rig.actor.Bone(HumanBodyBones.Hips);
            RawPlayback.GoToS(0f);
            Player.Tick(0.01f);
            Assert.Equal(0f, hips.position.x, 3);
            Assert.True(hips.position.z < 0.05f, hips.position.ToString());
            RawPlayback.GoToS(RawPlayback.currentRecording.Duration);
            Player.Tick(0.01f);
            Assert.Equal(1.18f, hips.position.x, 3);
            Assert.True(hips.position.z > 0.4f, hips.position.ToString());
            Player.Quit();
        }
    }
}
