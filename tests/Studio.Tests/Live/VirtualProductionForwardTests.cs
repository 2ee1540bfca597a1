/*
 * Tests of the virtual production pieces, most built the same way: Player.Reset clears the shared
 * player, a component is added to a GameObject kept inactive while Scene.FillAssets or Scene.Wire
 * sets its fields, and the object is then activated and ticked so its start-up runs with those
 * fields already in place. Each check then drives the component through a public value or call and
 * reads back its state, a socket or the text of a UI row.
 */
using System.Net;
using System.Net.Sockets;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Hierarchy;
using Studio.Tests.Filters;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Live
{
    /// <summary>
    /// Every class in the Player collection shares the static Player, so xunit runs them one after
    /// another rather than in parallel.
    /// </summary>
    [Collection("Player")]
    public class VirtualProductionForwardTests
    {
        [Fact]
        public void ForwardCannotBeTurnedOnWithoutTheLicenceAndNothingIsSent()
        {
            Player.Reset();
            // Binding to port 0 lets the system pick a free loopback port; the forward is pointed
            // at that port, so any packet it sent would show in receiver.Available.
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
            // The flag is switched on from outside and given a tick so the forward can react to
            // it.
            on.Value = true;
            Player.Tick(0.02f);

            // Reading false after the tick shows the forward turned its own flag back off.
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
            // Destroy takes effect at the end of a frame, so the tick after it is what removes the
            // object before the flag changes.
            UnityEngine.Object.Destroy(go);
            Player.Tick(0.02f);

            vrInput.vrStarted.Value = true;

            Assert.False(SteamVR.enabled);
        }

        // The panel's one forward toggle switches the live suits too, and reads back what it set.
        [Fact]
        public void ForwardAllToggleSwitchesLiveSuits()
        {
            // The rig's hub id matches the live actor valuable below, which ties the toggle's
            // actor source to this rig's actor.
            var rig = LiveRig.Start("hub-1");
            var actors = ScriptableObject.CreateInstance<DataSourceActors>();
            actors.Add(new SmartsuitStudioActorValuable { hubID = "hub-1", live = true });
            var panel = new GameObject("VpPanel");
            panel.SetActive(false);
            Scene.FillAssets(panel.AddComponent<DataSourceProviderPropsByBool>());
            Scene.FillAssets(panel.AddComponent<DataSourceProviderVrByBool>());
            // The actors source is wired as the provider's source for false.
            Scene.Wire(panel.AddComponent<DataSourceProviderActorsByBool>(), "_sourceOnFalse", actors);
            var toggle = panel.AddComponent<UniversalForwardToggle>();
            panel.SetActive(true);
            Player.Tick(0.02f);

            // State 1 turns forwarding off and State 0 turns it on, the reverse of the number's
            // sense.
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
            // The tracker, id 3, is made a child of the prop so there is a pairing to undo.
            var tracker = new SSRInfo.VRTrackerHierarchy { Tracker = new SSRInfo.VRTracker { id = 3 } };
            prop.AddChild(tracker);
            var row = new GameObject("Tracker row");
            row.AddComponent<HierarchyWrapperRowEntry>().Init(0, new RowElementWrapper(tracker));
            var zone = new GameObject("Unpair").AddComponent<HierarchyUnpairEntry>();

            // AllowDrop is asked first, as a drag would, before the drop is handled.
            Assert.True(zone.AllowDrop(row));
            zone.HandleDrop(row);

            Assert.Null(tracker.Parent);
            Assert.Equal(0, prop.Children.Count);
            Assert.Equal("", tracker.connectionId);
        }

        // The tracker list shows each tracker in a row of its own, lighthouses apart from the
        // other trackers, and each row shows its tracker's id.
        [Fact]
        public void TrackerListRowsShowTheirTrackers()
        {
            Player.Reset();
            var vrData = ScriptableObject.CreateInstance<DataSourceVr>();
            vrData.AddWrapped(new SSRInfo.VRTracker { id = 1, trackerType = SSRInfo.VRTransform.VRTrackerType.Lighthouse });
            vrData.AddWrapped(new SSRInfo.VRTracker { id = 7, trackerType = SSRInfo.VRTransform.VRTrackerType.SensorPuck });
            var prefabs = new GameObject("Prefabs");
            // Keeping the prefabs parent inactive keeps the template row inactive in the
            // hierarchy, so only its clones in the list run.
            prefabs.SetActive(false);
            var template = new GameObject("Tracker row");
            template.transform.SetParent(prefabs.transform);
            var charge = new GameObject("Charge");
            charge.transform.SetParent(template.transform);
            var id = new GameObject("Id").AddComponent<Text>();
            id.transform.SetParent(template.transform);
            var row = template.AddComponent<VirtualProductionTrackerSmallEntry>();
            Scene.Wire(row, "icons", new VirtualProductionTrackerSmallEntry.Icons { chargeIcon = charge });
            Scene.Wire(row, "idText", id);
            var panel = new GameObject("Trackers");
            panel.SetActive(false);
            var list = panel.AddComponent<VirtualProductionTrackerList>();
            var lighthouses = new GameObject("Lighthouses").transform;
            var trackers = new GameObject("Other trackers").transform;
            Scene.Wire(list, "vrData", vrData);
            Scene.Wire(list, "lighthouseContainer", lighthouses);
            Scene.Wire(list, "trackerContainer", trackers);
            Scene.Wire(list, "prefab", row);
            panel.SetActive(true);
            Player.Tick(0.02f);
            Player.Tick(0.02f);

            // Tracker 1 is a lighthouse and lands under the lighthouse container; the Id text is
            // the only Text in a row, so GetComponentInChildren finds it.
            Assert.Equal("1", lighthouses.GetChild(0).GetComponentInChildren<Text>().text);
            // Tracker 7, a sensor puck, lands under the other trackers' container.
            Assert.Equal("7", trackers.GetChild(0).GetComponentInChildren<Text>().text);
            Assert.True(trackers.GetChild(0).gameObject.activeSelf);
        }
    }
}
