/*
 * Checks that SmartsuitUDPForward reads its forward addresses from a settings string and numbers
 * one port per actor from its base port. It also checks that nothing is sent when forwarding is
 * switched on without a licence. The setting is written through SolutionSettingsManager and
 * deleted from PlayerPrefs at the end.
 */
using System.Net;
using System.Net.Sockets;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Setting = NorreNix.SolutionSettingsManager.Setting;

namespace Studio.Tests.Live
{
    [Collection("Player")]
    public class RawForwardTests
    {
        [Fact]
        public void RawForwardTakesItsAddressesAndActorPortsFromSettingsButSendsNothingWithoutTheLicence()
        {
            Player.Reset();
            using var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            int port = ((IPEndPoint) receiver.Client.LocalEndPoint).Port;
            // The value holds an empty entry and a repeated address, both of which parsing must
            // drop.
            SolutionSettingsManager.SetString(Setting.studio_forward_ip, "127.0.0.1;;127.0.0.1;10.1.2.3");

            var go = new GameObject("RawForward");
            // Inactive until the port and splitPorts are set, so the component starts with the
            // test's values.
            go.SetActive(false);
            var forward = go.AddComponent<SmartsuitUDPForward>();
            Scene.FillAssets(forward);
            forward.port.Value = port;
            ((BoolVariable) Scene.Get(forward, "splitPorts")).Value = true;
            go.SetActive(true);
            Player.Tick(0.02f);

            // Split on ';', empty entries dropped, each address once.
            Assert.Equal(new[] { "127.0.0.1", "10.1.2.3" }, forward.ip);

            // One port per actor counted up from the forward port, renumbered when the port or the split changes.
            var ports = (DataSourceActorPort) Scene.Get(forward, "actorPorts");
            // Two actors get entries based on the current port.
            ports.GetEntryFromActor("A", true, port);
            ports.GetEntryFromActor("B", true, port);
            forward.port.Value = port + 10;
            // With split ports, raising the base port by 10 renumbers the actors to base + 10 and
            // base + 11.
            Assert.Equal(new[] { port + 10, port + 11 }, new[] { ports.DataList[0].value, ports.DataList[1].value });
            ((BoolVariable) Scene.Get(forward, "splitPorts")).Value = false;
            // Without split ports, every actor shares the base port.
            Assert.Equal(new[] { port + 10, port + 10 }, new[] { ports.DataList[0].value, ports.DataList[1].value });

            // The forward switch falls back off without the licence, so nothing goes out.
            forward.port.Value = port;
            var on = (BoolVariable) Scene.Get(forward, "_forward");
            on.Value = true;
            forward.ForwardCustomData(new byte[] { 1, 2, 3 });
            Player.Tick(0.02f);
            // The switch set on above must be off again after one tick, and the receiver must hold
            // no data.
            Assert.False(on.Value);
            Assert.Equal(0, receiver.Available);
            PlayerPrefs.DeleteKey(Setting.studio_forward_ip.ToString());
            go.SetActive(false);
        }
    }
}
