using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Extra;
using Studio.Tests.Filters;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Suit
{
    [Collection("Player")]
    public class DiagnosticsPanelTests
    {
        // The diagnostics panel on a live suit judges each sensor as it draws its table, once a
        // frame: a raw reading with no gravity and no magnetic field marks that sensor failing.
        [Fact]
        public void PanelJudgesTheSensorsOfEachRawFrame()
        {
            var rig = LiveRig.Start("S01");
            // As after the suit has answered the query for its sensors' details.
            Scene.Wire(rig.actor, "suitInfo", new SmartsuitSensorsInfo { details = new SmartsuitSensorInfo[0] });
            var panel = rig.actor.gameObject.AddComponent<SmartsuitDiagnostics>();
            rig.Send(1, Vector3.zero, Quaternion.identity, bodyModel: false);
            Player.Tick(0.02f);

            Assert.True(panel.IsAccelerationFailingNegative(0));
            Assert.True(panel.IsMagnetometerFailing(0));
            Assert.False(panel.IsGyroFailing(0));
        }
    }
}
