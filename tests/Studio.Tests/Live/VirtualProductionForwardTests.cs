using System.Net;
using System.Net.Sockets;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Hierarchy;
using Studio.Tests.Filters;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Live
{
    [Collection("Player")]
    public class VirtualProductionForwardTests
    {
        [Fact]
        public void ForwardCannotBeTurnedOnWithoutTheLicenceAndNothingIsSent()
        {
            Player.Reset();
            using var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            new GameObject("TimeMachine").AddComponent<TimeMachine>();
            var go = new GameObject("VpForward");
            go.SetActive(false);
            var forward = go.AddComponent<VirtualProductionDataForward>();
            Scene.FillAssets(forward);
            forward.port.Value = ((IPEndPoint) receiver.Client.LocalEndPoint).Port;
            go.SetActive(true);
            Player.Tick(0.02f);

            var on = (BoolVariable) Scene.Get(forward, "_forward");
            on.Value = true;
            Player.Tick(0.02f);

            Assert.False(on.Value);
            Assert.Equal(0, receiver.Available);
        }

        // The VR input follows the shared "VR started" flag only while it lives: turned on after
        // the input's object is destroyed, the flag starts no SteamVR.
        [Fact]
        public void FlagTurnedOnAfterTheVrInputIsDestroyedStartsNoSteamVr()
        {
            Player.Reset();
            var go = new GameObject("VR");
            go.SetActive(false);
            var vrInput = go.AddComponent<VRInput>();
            Scene.FillAssets(vrInput);
            go.SetActive(true);
            Player.Tick(0.02f);
            UnityEngine.Object.Destroy(go);
            Player.Tick(0.02f);

            vrInput.vrStarted.Value = true;

            Assert.False(SteamVR.enabled);
        }

        // The panel's one forward toggle switches the live suits too, and reads back what it set.
        [Fact]
        public void ForwardAllToggleSwitchesLiveSuits()
        {
            var rig = LiveRig.Start("hub-1");
            var actors = ScriptableObject.CreateInstance<DataSourceActors>();
            actors.Add(new SmartsuitStudioActorValuable { hubID = "hub-1", live = true });
            var panel = new GameObject("VpPanel");
            panel.SetActive(false);
            Scene.FillAssets(panel.AddComponent<DataSourceProviderPropsByBool>());
            Scene.FillAssets(panel.AddComponent<DataSourceProviderVrByBool>());
            Scene.Wire(panel.AddComponent<DataSourceProviderActorsByBool>(), "_sourceOnFalse", actors);
            var toggle = panel.AddComponent<UniversalForwardToggle>();
            panel.SetActive(true);
            Player.Tick(0.02f);

            toggle.State = 1;
            Assert.False(rig.actor.forwardActor);
            Assert.Equal(1, toggle.State);

            toggle.State = 0;
            Assert.True(rig.actor.forwardActor);
            Assert.Equal(0, toggle.State);
        }

        // A tracker row dropped on the hierarchy's unpair zone leaves its prop: the prop lets go
        // of the tracker's connection, so the tracker no longer follows the prop.
        [Fact]
        public void TrackerDroppedOnUnpairZoneLeavesItsProp()
        {
            Player.Reset();
            var prop = Jalvorix.Smartsuit.Studio.Prop.Create();
            var tracker = new SSRInfo.VRTrackerHierarchy { Tracker = new SSRInfo.VRTracker { id = 3 } };
            prop.AddChild(tracker);
            var row = new GameObject("Tracker row");
            row.AddComponent<HierarchyWrapperRowEntry>().Init(0, new RowElementWrapper(tracker));
            var zone = new GameObject("Unpair").AddComponent<HierarchyUnpairEntry>();

            Assert.True(zone.AllowDrop(row));
            zone.HandleDrop(row);

            Assert.Null(tracker.Parent);
            Assert.Equal(0, prop.Children.Count);
            Assert.Equal("", tracker.connectionId);
        }
    }
}
