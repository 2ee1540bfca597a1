using System.Net;
using System.Net.Sockets;
using Jalvorix.Smartsuit.Studio;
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
    }
}
