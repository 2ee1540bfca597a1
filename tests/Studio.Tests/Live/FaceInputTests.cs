using System.Net;
using System.Net.Sockets;
using System.Text;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.Face.Input;
using Studio.Scripts.Face.Shared;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Face = Studio.Scripts.Definitions.Face.Face;

namespace Studio.Tests.Live
{
    [Collection("Player")]
    public class FaceInputTests
    {
        [Fact]
        public void FaceDatagramBecomesAFaceWithItsBlendShapeValuesWithinTheLicensedCount()
        {
            Player.Reset();
            int port;
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                port = ((IPEndPoint) probe.Client.LocalEndPoint).Port;

            var go = new GameObject("FaceInput");
            go.SetActive(false);
            var input = go.AddComponent<JalvorixFaceNetworkInput>();
            Scene.FillAssets(input);
            input.portRangeStart = input.portRangeEnd = port;
            var faces = (FaceDataSource) Scene.Get(input, "_faces");
            Face received = null;
            ((UnityFaceEvent) Scene.Get(input, "_onFaceReceived")).AddListener(f => received = f);
            go.SetActive(true);
            Player.Tick(0.02f);

            using var phone = new UdpClient();
            var json = "{\"type\":\"Face\",\"provider\":\"phone\",\"faceId\":\"f1\",\"version\":1,\"timestamp\":2.5," +
                       "\"jawOpen\":0.75,\"eyeBlinkLeft\":0.25,\"tongueOut\":1.0}";
            var bytes = Encoding.UTF8.GetBytes(json);
            phone.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, port));
            for (int i = 0; i < 200 && received == null; i++)
            {
                Thread.Sleep(10);
                Player.Tick(0.02f);
            }

            Assert.NotNull(received);
            Assert.Equal("f1", received.faceId);
            Assert.Equal(52, received.actions.Count);
            Assert.Equal(0.75f, received.actions.Single(a => a.blendShape == "jawOpen").value);
            Assert.Equal(0.25f, received.actions.Single(a => a.blendShape == "eyeBlinkLeft").value);
            Assert.Equal(1.0f, received.actions.Single(a => a.blendShape == "tongueOut").value);
            Assert.Equal(2.5f, received.rawInput.timestamp);
            // The licence allows no face inputs (its count is 0), so the face stays out of the list.
            Assert.Equal(0, faces.Count);
            go.SetActive(false);
        }
    }
}
