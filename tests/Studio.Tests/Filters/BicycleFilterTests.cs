using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Filters
{
    [Collection("Player")]
    public class BicycleFilterTests
    {
        // Each preprocessing of a take writes the bicycle filter's square wave of weight keys
        // anew, the second as the first.
        [Fact]
        public void BicyclePreprocessedAgainWritesItsSquareWaveAgain()
        {
            string take = PlaybackRig.RecordTake(100, (frame, k) => { });
            var rig = PlaybackRig.Load(take, typeof(BicycleFilter));
            var bicycle = rig.Filter<BicycleFilter>();
            rig.Preprocess(bicycle);
            int keys = bicycle.curves[0].length;
            rig.Preprocess(bicycle);

            Assert.True(keys > 20, keys.ToString());
            Assert.Equal(keys, bicycle.curves[0].length);
            Player.Quit();
        }

        // The bicycle filter shifts the model's hips so that its joint, nested in the actor's
        // model, lands on the position set.
        [Fact]
        public void BicyclePutsItsNestedJointOnThePosition()
        {
            string take = PlaybackRig.RecordTake(20, (frame, k) => { });
            var rig = PlaybackRig.Load(take, typeof(BicycleFilter));
            var model = new GameObject("JalvorixGuy").transform;
            model.SetParent(rig.actor.transform, false);
            var hips = new GameObject("JalvorixGuy_Hips").transform;
            hips.SetParent(model, false);
            var foot = new GameObject("JalvorixGuy_LeftFoot").transform;
            foot.SetParent(hips, false);
            foot.localPosition = new Vector3(0.1f, -0.9f, 0);
            var bicycle = rig.Filter<BicycleFilter>();
            bicycle.jointName = foot.name;
            bicycle.pos = new Vector3(1, 0, 2);

            RawPlayback.GoToS(0.1f);
            Player.Tick(0.01f);
            Assert.True(Vector3.Distance(bicycle.pos, foot.position) < 0.001f, foot.position.ToString());
            Player.Quit();
        }
    }
}
