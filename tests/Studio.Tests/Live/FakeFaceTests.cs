using System.Net;
using System.Net.Sockets;
using System.Text;
using Studio.Scripts.Face.Input;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Live
{
    [Collection("Player")]
    public class FakeFaceTests
    {
        static FaceFrameReceived Receive(UdpClient socket)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            var json = Encoding.UTF8.GetString(socket.Receive(ref from));
            // Read back the way the face input reads a phone's datagram.
            return new FaceFrameReceived(ArKitInput.GetRawInput(json), ArKitInput.GetValues(json));
        }

        record FaceFrameReceived(Studio.Scripts.Definitions.Face.FaceInput Face, float[] Values);

        [Fact]
        public void FakeFaceSendsAFaceDatagramEachLateUpdateThatMovesToANewTargetEachSecond()
        {
            Player.Reset();
            // The fake face always sends to this machine's face input port.
            using var faceInput = new UdpClient(new IPEndPoint(IPAddress.Loopback, 55606));
            faceInput.Client.ReceiveTimeout = 2000;
            var go = new GameObject("FakeFace");
            go.AddComponent<FakeNetworkedFace>();

            Player.Tick(0.25f);
            var first = Receive(faceInput);
            Assert.Equal("Face", first.Face.type);
            Assert.Equal("fake", first.Face.provider);
            Assert.Equal(go.GetInstanceID().ToString(), first.Face.faceId);
            Assert.Equal(Time.time, first.Face.timestamp);
            Assert.All(first.Values, v => Assert.Equal(0f, v));

            // Each frame sends; the frame that crosses into the next second picks random targets (0..99)
            // and the values start moving towards them.
            for (int i = 0; i < 2; i++)
            {
                Player.Tick(0.25f);
                Receive(faceInput);
            }
            Player.Tick(0.25f);
            var second = Receive(faceInput);
            Assert.Equal(1f, second.Face.timestamp);
            Assert.Equal(52, second.Values.Length);
            Assert.All(second.Values, v => Assert.InRange(v, 0f, 99f));
            Assert.Contains(second.Values, v => v > 0f);
        }
    }
}
