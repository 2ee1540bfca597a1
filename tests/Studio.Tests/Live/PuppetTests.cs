using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Live
{
    [Collection("Player")]
    public class PuppetTests
    {
        // A network puppet builds its puppet from its bones on waking; its chest control then
        // turns the Chest bone each frame.
        [Fact]
        public void NetPuppetControlDrivesItsBone()
        {
            Player.Reset();
            var actor = new GameObject("Net actor");
            var chest = new GameObject("Chest");
            chest.transform.parent = actor.transform;
            var puppet = actor.AddComponent<NetPuppet>();
            Player.Tick(0.02f);
            var turn = Quaternion.Euler(0, 90, 0);
            puppet.getCtrl(Puppet.Handle.Chest).rotation = turn;
            Player.Tick(0.02f);
            Assert.True(Quaternion.Angle(turn, chest.transform.rotation) < 0.01f);
        }

        // A stored pose comes back in full with the single-argument restore at weight 1.
        [Fact]
        public void RestorePoseBringsBackTheStoredPose()
        {
            Player.Reset();
            var actor = new GameObject("Actor");
            var chest = new GameObject("Chest");
            chest.transform.parent = actor.transform;
            var puppet = new Puppet(actor.transform);
            puppet.StorePose();
            chest.transform.localRotation = Quaternion.Euler(0, 90, 0);
            puppet.RestorePose(1);
            Assert.True(Quaternion.Angle(Quaternion.identity, chest.transform.localRotation) < 0.01f);
        }
    }
}
