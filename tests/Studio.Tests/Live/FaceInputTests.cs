/*
 * Starts the face network input on a free loopback UDP port and plays the phone's side with a
 * UdpClient. The first test sends a Face datagram and checks the Face it becomes: 52 actions
 * carrying the sent values, kept out of the face list by the licence. The second registers the
 * phone as a remote with an Instance datagram. It then opens a face debug entry's graph twice and
 * reads the studio-request and studio-cancel-request messages the input sends to the phone's port.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Scripts.Face.Input;
using Studio.Scripts.Face.Shared;
using Studio.Scripts.Face.UI;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Face = Studio.Scripts.Definitions.Face.Face;

namespace Studio.Tests.Live
{
    [Collection("Player")]
    public class FaceInputTests
    {
        // The face input on a free port of this machine, its assets wired as a scene does; each face
        // it receives goes to onFace.
        static JalvorixFaceNetworkInput StartFaceInput(System.Action<Face> onFace)
        {
            // Port 0 lets the system choose a free port; the probe socket is closed so the input
            // can bind the same number.
            int port;
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                port = ((IPEndPoint) probe.Client.LocalEndPoint).Port;

            var go = new GameObject("FaceInput");
            go.SetActive(false);
            var input = go.AddComponent<JalvorixFaceNetworkInput>();
            // FillAssets gives the input its data-source assets, which the tests read back through
            // Scene.Get.
            Scene.FillAssets(input);
            // Start and end of the range are equal, so the input listens on that one port.
            input.portRangeStart = input.portRangeEnd = port;
            ((UnityFaceEvent) Scene.Get(input, "_onFaceReceived")).AddListener(f => onFace(f));
            go.SetActive(true);
            // One tick lets the input start before any datagram is sent.
            Player.Tick(0.02f);
            return input;
        }

        // The phone sends a datagram to the face input until done.
        static void Send(UdpClient phone, JalvorixFaceNetworkInput input, string json, System.Func<bool> done)
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            // UDP doesn't guarantee delivery, so the datagram is resent until done holds: up to
            // 200 rounds of a send, a 10 ms sleep and a tick.
            for (int i = 0; i < 200 && !done(); i++)
            {
                // Sent to portRangeStart, the only port the input listens on.
                phone.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, input.portRangeStart));
                Thread.Sleep(10);
                Player.Tick(0.02f);
            }
        }

        [Fact]
        public void FaceDatagramBecomesAFaceWithItsBlendShapeValuesWithinTheLicensedCount()
        {
            Player.Reset();
            Face received = null;
            var input = StartFaceInput(f => received = f);
            var faces = (FaceDataSource) Scene.Get(input, "_faces");

            using var phone = new UdpClient();
            Send(phone, input, "{\"type\":\"Face\",\"provider\":\"phone\",\"faceId\":\"f1\",\"version\":1,\"timestamp\":2.5," +
                               "\"jawOpen\":0.75,\"eyeBlinkLeft\":0.25,\"tongueOut\":1.0}", () => received != null);

            Assert.NotNull(received);
            Assert.Equal("f1", received.faceId);
            // 52 actions though the datagram named three: the face carries a fixed set whatever is
            // sent.
            Assert.Equal(52, received.actions.Count);
            Assert.Equal(0.75f, received.actions.Single(a => a.blendShape == "jawOpen").value);
            Assert.Equal(0.25f, received.actions.Single(a => a.blendShape == "eyeBlinkLeft").value);
            Assert.Equal(1.0f, received.actions.Single(a => a.blendShape == "tongueOut").value);
            Assert.Equal(2.5f, received.rawInput.timestamp);
            // The licence allows no face inputs (its count is 0), so the face stays out of the list.
            Assert.Equal(0, faces.Count);
            input.gameObject.SetActive(false);
        }

        // Opening a networked face's graph in the face list asks its phone, the remote listed at
        // the face's address, to track; closing it cancels the request.
        [Fact]
        public void OpeningANetworkedFacesGraphStartsItsTrackingAndClosingItStops()
        {
            Player.Reset();
            Face received = null;
            var input = StartFaceInput(f => received = f);
            using var phone = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            // Receive below waits at most 2 s, so a missing message fails the test with an
            // exception instead of hanging it.
            phone.Client.ReceiveTimeout = 2000;
            // sendPort points the input's outgoing messages at the phone's socket.
            input.sendPort = ((IPEndPoint) phone.Client.LocalEndPoint).Port;
            var remotes = (RemoteDeviceSource) Scene.Get(input, "_remotes");
            // An Instance datagram registers the phone as a remote at its address; it is resent
            // until the remotes source lists one.
            Send(phone, input, "{\"type\":\"Instance\",\"provider\":\"phone\",\"faceId\":\"f1\",\"version\":1,\"deviceName\":\"Phone\"}", () => remotes.Count > 0);
            Send(phone, input, "{\"type\":\"Face\",\"provider\":\"phone\",\"faceId\":\"f1\",\"version\":1}", () => received != null);

            // The graph window needs its factory running; this reuses the graph window tests'
            // setup.
            Filters.GraphWindowTests.StartGraphFactory();
            var entryObject = new GameObject("FaceDebugEntry");
            entryObject.SetActive(false);
            entryObject.AddComponent<LayoutElement>();
            // A camera and a RawImage preview are placed under the entry before it starts.
            new GameObject("Camera", typeof(Camera)).transform.SetParent(entryObject.transform);
            new GameObject("Preview", typeof(RawImage)).transform.SetParent(entryObject.transform);
            var entry = entryObject.AddComponent<FaceDebugEntry>();
            entry.Init(0, received);
            entryObject.SetActive(true);
            Player.Tick(0.02f);

            var from = new IPEndPoint(IPAddress.Any, 0);
            // The first open sends studio-request to the phone; the same call again closes the
            // graph and sends studio-cancel-request.
            entry.OpenFaceGraph();
            // The message is ASCII JSON read into JalvorixRemoteInstance, whose type field names
            // the request.
            Assert.Equal("studio-request", JsonUtility.FromJson<JalvorixRemoteInstance>(Encoding.ASCII.GetString(phone.Receive(ref from))).type);
            entry.OpenFaceGraph();
            Assert.Equal("studio-cancel-request", JsonUtility.FromJson<JalvorixRemoteInstance>(Encoding.ASCII.GetString(phone.Receive(ref from))).type);
            input.gameObject.SetActive(false);
        }
    }
}
