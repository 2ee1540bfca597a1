/*
 * Checks two OSC paths. SmartSuitOscForward turns suit frames into OSC sensor messages sent
 * through OSCForward, and oscForward resends a received bundle through a UniOSCConnection. Each
 * test listens on a loopback UDP port and walks the raw datagram with ReadString and ReadFloat,
 * which follow the OSC layout: zero-terminated strings padded to four bytes, then big-endian
 * 32-bit values. The Udoo flag decides whether sensor ids are remapped and unmapped sensors
 * dropped.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using OSCsharp.Data;
using UniOSC;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Live
{
    [Collection("Player")]
    public class OscForwardTests
    {
        /// <summary>
        /// Binds to port 0 so the system picks a free port, and hands that port back through out
        /// for the sender to target.
        /// </summary>
        static UdpClient Listen(out int port)
        {
            var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            socket.Client.ReceiveTimeout = 2000;
            port = ((IPEndPoint) socket.Client.LocalEndPoint).Port;
            return socket;
        }

        static byte[] Receive(UdpClient socket)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            return socket.Receive(ref from);
        }

        /// <summary>
        /// Reads up to the next zero byte, then moves to the next multiple of four after it. For
        /// example, "/face/jaw" has 9 bytes, so end is 9 and at becomes (9 / 4 + 1) × 4 = 12; a
        /// 4-byte string ends at 4 and moves to 8, which skips a whole padding word. The rounding
        /// uses the absolute offset, so the string must start on a 4-byte boundary.
        /// </summary>
        static string ReadString(byte[] data, ref int at)
        {
            int end = System.Array.IndexOf(data, (byte) 0, at);
            var s = Encoding.ASCII.GetString(data, at, end - at);
            at = (end / 4 + 1) * 4;
            return s;
        }

        static float ReadFloat(byte[] data, ref int at)
        {
            // Assembles the four bytes most significant first, then reinterprets the bits as a
            // float.
            int bits = data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
            at += 4;
            return System.BitConverter.Int32BitsToSingle(bits);
        }

        [Fact]
        public void EachMappedSuitSensorGoesOutAsAnOscMessageWithItsRemappedIdAndRotation()
        {
            Player.Reset();
            using var receiver = Listen(out int port);
            var go = new GameObject("OscForward");
            var osc = go.AddComponent<OSCForward>();
            var forward = go.AddComponent<SmartSuitOscForward>();
            forward.oscforward = osc;
            osc.oscOutPort = port;
            forward.Reset();
            // No offsets, so the rotation sent is the sensor's own in Unity space.
            forward.worldRotation = forward.localRotation = Vector3.zero;

            var frame = new Frame("suit", IPAddress.Loopback, 2, false, false, false, false, false, 0f, new SuitDataState());
            // Sensor ids are written in hex digits, so addresses 0x23 and 0x40 go out as "23" and
            // "40".
            frame.sensors[0] = new MCU { addr = 0x23, quaternion = Quaternion.identity };
            frame.sensors[1] = new MCU { addr = 0x40, quaternion = new Quaternion(0.5f, 0.5f, 0.5f, 0.5f), acceleration = Vector3.one };
            forward.FrameReceived(ref frame);

            // Sensor 23 is not in the Udoo map, so only sensor 40 is sent, as id 30.
            var data = Receive(receiver);
            int at = 0;
            Assert.Equal("/jalvorix-udoo1/sensor", ReadString(data, ref at));
            // The type tags are one string (the id) followed by four floats (the quaternion).
            Assert.Equal(",sffff", ReadString(data, ref at));
            Assert.Equal("30", ReadString(data, ref at));
            var q = frame.sensors[1].UnityQuaternion;
            // The floats arrive in x, y, z, w order and must equal the sensor's UnityQuaternion
            // exactly.
            Assert.Equal(new[] { q.x, q.y, q.z, q.w }, new[] { ReadFloat(data, ref at), ReadFloat(data, ref at), ReadFloat(data, ref at), ReadFloat(data, ref at) });
            // The message must end right after the fourth float.
            Assert.Equal(data.Length, at);
            Assert.Equal(0, receiver.Available);

            // Not a Udoo: every sensor goes out under its own id.
            osc.isUdoo = false;
            forward.FrameReceived(ref frame);
            // Both sensors go out in frame order, one datagram each.
            foreach (var id in new[] { "23", "40" })
            {
                data = Receive(receiver);
                at = 0;
                ReadString(data, ref at);
                ReadString(data, ref at);
                Assert.Equal(id, ReadString(data, ref at));
            }
        }

        [Fact]
        public void AReceivedOscBundleIsResentUnderTheSameAddressToThisMachine()
        {
            Player.Reset();
            using var receiver = Listen(out int port);
            var go = new GameObject("OscResend");
            var connection = go.AddComponent<UniOSCConnection>();
            connection.oscOutPort = port;
            var resend = go.AddComponent<oscForward>();
            resend.oscConnection = connection;

            var inner = new OscMessage("/face/jaw");
            inner.Append(0.5f);
            var bundle = new OscBundle();
            bundle.Append(inner);
            // The event carries the whole bundle, and the resend is expected to go out under the
            // same address.
            resend.OnOSCMessageReceived(new UniOSCEventArgs("/face/jaw", bundle));

            var data = Receive(receiver);
            int at = 0;
            Assert.Equal("/face/jaw", ReadString(data, ref at));
            // The type tag ",b" means a single blob argument.
            Assert.Equal(",b", ReadString(data, ref at));
            var packet = inner.ToByteArray();
            // The blob starts with a 4-byte big-endian size; only the low byte is checked, which
            // is enough while the inner packet is shorter than 256 bytes.
            Assert.Equal(packet.Length, data[at + 3]);
            // Everything after the size must be the inner message's bytes, unchanged.
            Assert.Equal(packet, data[(at + 4)..]);
        }
    }
}
