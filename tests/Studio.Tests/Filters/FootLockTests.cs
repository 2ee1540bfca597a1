using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Filters
{
    [Collection("Player")]
    public class FootLockTests
    {
        // The probability lock replays the take when it is preprocessed and keeps, per frame,
        // which foot stands still: that foot reads as locked. In the take the left foot stands
        // still for 50 frames while the right one moves, then the other way round.
        [Fact]
        public void ProbabilityLockMarksTheFootThatStandsStillInEveryFrame()
        {
            string take = PlaybackRig.RecordTake(100, (frame, k) => frame.sensors[k < 50 ? 2 : 1].acceleration = new Vector3(2, 2, -1));
            var rig = PlaybackRig.Load(take, typeof(BinaryProbabilityLockingFilter));
            var locks = rig.Filter<BinaryProbabilityLockingFilter>();
            rig.Preprocess(locks);

            Assert.Equal(1f, locks.LeftFootLocked(30));
            Assert.Equal(0f, locks.RightFootLocked(30));
            Assert.Equal(0f, locks.LeftFootLocked(90));
            Assert.Equal(1f, locks.RightFootLocked(90));
            Player.Quit();
        }

        // Live, the probability lock follows the suit's frames as they come: the right foot
        // stands still while the left one moves, so the right foot reads as locked.
        [Fact]
        public void LiveProbabilityLockMarksTheFootThatStandsStill()
        {
            var rig = LiveRig.Start("Ann", typeof(BinaryProbabilityLockingFilter));
            var locks = rig.Filter<BinaryProbabilityLockingFilter>();
            for (int k = 0; k < 50; k++)
            {
                var frame = rig.Still(k, new Vector3(0, 0, -1), Quaternion.identity, true, new byte[] { 3, 131 });
                frame.sensors[1].acceleration = new Vector3(2, 2, -1);
                rig.Send(frame);
                Player.Tick(0.01f);
            }

            Assert.Equal(0f, locks.LeftFootLocked(0));
            Assert.Equal(1f, locks.RightFootLocked(0));
            Player.Quit();
        }

        // Locomotion 2 smooths its cached body path and plants the feet once a take is
        // preprocessed; with no lock provider among the filters no foot counts as planted, and
        // the preprocessing still ends and gives the take back to the user.
        [Fact]
        public void Locomotion2PreprocessingEndsWithoutALockProvider()
        {
            string take = PlaybackRig.RecordTake(50, (frame, k) => { });
            var rig = PlaybackRig.Load(take, typeof(CalibrationFilter), typeof(Locomotion2Filter));
            rig.Preprocess(rig.Filter<Locomotion2Filter>());

            Assert.Equal(1f, RawPlayback.PlaybackSpeedS);
            Player.Quit();
        }
    }
}
