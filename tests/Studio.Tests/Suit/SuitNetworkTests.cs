using System;
using System.Net;
using System.Net.Sockets;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Suit
{
    [Collection("Player")]
    public class SuitNetworkTests
    {
        internal static int FreeUdpPort()
        {
            using (var probe = new UdpClient(0))
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }

        // A suit datagram: three name letters, a flags byte, then 60 bytes per sensor (address
        // word, acceleration, quaternion w x y z, gyro, magnetometer, microseconds).
        internal static byte[] SuitFrame(string name, uint microseconds)
        {
            var data = new byte[4 + 60];
            System.Text.Encoding.ASCII.GetBytes(name, 0, 3, data, 0);
            BitConverter.GetBytes(160u).CopyTo(data, 4);
            BitConverter.GetBytes(1f).CopyTo(data, 4 + 4 + 12);
            BitConverter.GetBytes(microseconds).CopyTo(data, 4 + 56);
            return data;
        }

        // The studio's network objects as a scene holds them; the ports point at free ports here.
        internal static (SmartsuitReceiver, CommandSender, ActorsManager) StartStudio()
        {
            Player.Reset();
            var network = new GameObject("network");
            network.SetActive(false);
            var receiver = network.AddComponent<Jalvorix.Smartsuit.Networking.Studio.SmartsuitStudioReceiver>();
            receiver.portRangeStart = receiver.portRangeEnd = FreeUdpPort();
            var sender = network.AddComponent<CommandSender>();
            sender.commandPort = FreeUdpPort();
            sender.smartsuitPort = FreeUdpPort();

            // The actor prefab sits under an inactive holder, as an asset that never runs itself.
            var assets = new GameObject("assets");
            assets.SetActive(false);
            var prefab = new GameObject("actor");
            prefab.transform.SetParent(assets.transform);
            prefab.AddComponent<SmartsuitStudioActor>();
            var actors = network.AddComponent<ActorsManager>();
            actors.actorPrefab = prefab;
            actors.playbackPoolSize = 0;
            actors.liveActorsData = ScriptableObject.CreateInstance<DataSourcePlaybackActors>();
            actors.livePlaybackData = ScriptableObject.CreateInstance<DataSourcePlaybackActors>();
            typeof(ActorsManager).GetField("actorPorts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(actors, ScriptableObject.CreateInstance<DataSourceActorPort>());
            network.SetActive(true);
            Player.Tick(0.02f);
            return (receiver, sender, actors);
        }

        [Fact]
        public void SuitFramesBecomeALiveActor()
        {
            var (receiver, _, actors) = StartStudio();
            using (var suit = new UdpClient())
            {
                for (int i = 0; i < 50 && actors.GetLiveByName("ABC") == null; i++)
                {
                    var frame = SuitFrame("ABC", (uint)(i * 10000));
                    suit.Send(frame, frame.Length, new IPEndPoint(IPAddress.Loopback, receiver.portRangeStart));
                    System.Threading.Thread.Sleep(10);
                    Player.Tick(0.01f);
                }
            }
            var actor = actors.GetLiveByName("ABC");
            Assert.NotNull(actor);
            Assert.True(actor.actorAlive);
            Assert.Contains(receiver.LiveSuits, s => s.Suitname == "ABC");
            Player.Reset();
        }

        // A suit that never answers: the sender retries the query until its tries run out and
        // then reports the failure instead of a value.
        [Fact]
        public void UnansweredSuitCommandFailsAfterItsRetries()
        {
            var (receiver, sender, actors) = StartStudio();
            bool failed = false, answered = false, asked = false;
            using (var suit = new UdpClient())
            {
                for (int i = 0; i < 600 && !failed; i++)
                {
                    var frame = SuitFrame("ABC", (uint)(i * 10000));
                    suit.Send(frame, frame.Length, new IPEndPoint(IPAddress.Loopback, receiver.portRangeStart));
                    var actor = actors.GetLiveByName("ABC");
                    if (actor != null && !asked && actor.IpAddress() != "")
                    {
                        actor.GetSmartsuitTransform(t => answered = true, () => failed = true);
                        asked = true;
                    }
                    System.Threading.Thread.Sleep(2);
                    Player.Tick(0.25f);
                }
            }
            Assert.True(failed);
            Assert.False(answered);
            Assert.Contains(sender.OldSuitRequests, r => r.GetCommand() == 103 && !r.Succeeded());
            Player.Reset();
        }

        // A glove datagram (first byte below 30) on the suit port reaches the glove receiver and
        // becomes a live glove with its hand (bit 0 of the payload info set: the right) and
        // sensor rotations.
        [Fact]
        public void GlovePacketsBecomeALiveGlove()
        {
            var (receiver, _, _) = StartStudio();
            var gloveObject = new GameObject("gloves");
            gloveObject.SetActive(false);
            var gloveReceiver = gloveObject.AddComponent<SmartgloveReceiver>();
            gloveReceiver.autoStart = false;
            var gloves = ScriptableObject.CreateInstance<DataSourceSmartGloves>();
            typeof(SmartgloveReceiver).GetField("smartglovesDataSource", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(gloveReceiver, gloves);
            gloveObject.SetActive(true);
            Player.Tick(0.02f);

            var packet = new byte[36 + 60];
            BitConverter.GetBytes(1u).CopyTo(packet, 0);
            BitConverter.GetBytes(36u).CopyTo(packet, 4);
            System.Text.Encoding.ASCII.GetBytes("GLV1").CopyTo(packet, 8);
            BitConverter.GetBytes(1u).CopyTo(packet, 20);
            BitConverter.GetBytes(60u).CopyTo(packet, 28);
            BitConverter.GetBytes(7u).CopyTo(packet, 36);
            BitConverter.GetBytes(0.5f).CopyTo(packet, 36 + 16);
            BitConverter.GetBytes(0.5f).CopyTo(packet, 36 + 20);
            BitConverter.GetBytes(0.5f).CopyTo(packet, 36 + 24);
            BitConverter.GetBytes(0.5f).CopyTo(packet, 36 + 28);
            using (var glove = new UdpClient())
            {
                for (int i = 0; i < 50 && gloves.Count == 0; i++)
                {
                    glove.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, receiver.portRangeStart));
                    System.Threading.Thread.Sleep(10);
                    Player.Tick(0.01f);
                }
            }
            var received = Assert.Single(gloves.Data);
            Assert.Equal("GLV1", received.gloveID);
            Assert.True(received.IsLive);
            Assert.True(received.Right);
            Assert.Equal(7, received.RawData.Sensors[0].id);
            Assert.Equal(new Quaternion(0.5f, 0.5f, 0.5f, 0.5f), received.RawData.Sensors[0].rotation);
            Assert.Empty(receiver.LiveSuits);
            Player.Reset();
        }

        // A suit simulated on this machine, on the sender's ports: it answers commands with the
        // state of the first live actor.
        internal static void StartSimulatedSuit(CommandSender sender)
        {
            var simulatorObject = new GameObject("simulator");
            simulatorObject.SetActive(false);
            var simulatorType = typeof(CommandSender).Assembly.GetType("Jalvorix.Smartsuit.Networking.SmartsuitCommandSimulator");
            var simulator = (Jalvorix.Smartsuit3.dev.scripts.Shared.UDPReceiver)simulatorObject.AddComponent(simulatorType);
            simulator.portRangeStart = simulator.portRangeEnd = sender.smartsuitPort;
            simulatorType.GetField("sendPortNumber").SetValue(simulator, sender.commandPort);
            var forward = ScriptableObject.CreateInstance<BoolVariable>();
            forward.Value = true;
            simulatorType.GetField("_forward", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(simulator, forward);
            simulatorObject.SetActive(true);
        }

        // A position query sent by the CommandSender to a suit simulated on this machine comes back
        // parsed: the simulator answers with the suit's actor's ground position.
        [Fact]
        public void SuitCommandComesBackFromTheSimulatedSuit()
        {
            var (receiver, sender, actors) = StartStudio();
            StartSimulatedSuit(sender);

            Jalvorix.Smartsuit.SmartsuitTransform answer = null;
            bool asked = false;
            using (var suit = new UdpClient())
            {
                for (int i = 0; i < 400 && answer == null; i++)
                {
                    var frame = SuitFrame("ABC", (uint)(i * 10000));
                    suit.Send(frame, frame.Length, new IPEndPoint(IPAddress.Loopback, receiver.portRangeStart));
                    var actor = actors.GetLiveByName("ABC");
                    if (actor != null && !asked && actor.IpAddress() != "")
                    {
                        actor.transform.position = new Vector3(1.5f, 0f, -2f);
                        actor.GetSmartsuitTransform(t => answer = t, () => { });
                        asked = true;
                    }
                    System.Threading.Thread.Sleep(5);
                    Player.Tick(0.25f);
                }
            }
            Assert.NotNull(answer);
            Assert.Equal(new Vector3(1.5f, 0f, -2f), answer.Position);
            Assert.Equal(Quaternion.identity, answer.Rotation);
            Player.Reset();
        }

        // The suit ABC streams a frame to the receiver each tick until done, at most frames times.
        static void StreamSuit(SmartsuitReceiver receiver, Func<bool> done, int frames, float tick)
        {
            using (var suit = new UdpClient())
            {
                for (int i = 0; i < frames && !done(); i++)
                {
                    var frame = SuitFrame("ABC", (uint)(Time.frameCount * 10000));
                    suit.Send(frame, frame.Length, new IPEndPoint(IPAddress.Loopback, receiver.portRangeStart));
                    System.Threading.Thread.Sleep(5);
                    Player.Tick(tick);
                }
            }
        }

        // The diagnostics' fps buttons set a suit's frame rate with no callbacks: its reply retires
        // the request, so the next command goes out at once, not after the frame rate's 20 tries of
        // half a second each.
        [Fact]
        public void AfterAFrameRateReplyTheNextCommandGoesOut()
        {
            var (receiver, sender, actors) = StartStudio();
            StartSimulatedSuit(sender);
            // The live actor's own first queries (hub version, ids, sensors) settle first.
            StreamSuit(receiver, () => sender.OldSuitRequests.Length > 0 && sender.PendingSuitRequests.Length == 0, 400, 0.25f);
            var actor = actors.GetLiveByName("ABC");
            actor.SetFPS(FrameRateValue.FPS_100);
            Jalvorix.Smartsuit.SmartsuitTransform answer = null;
            actor.GetSmartsuitTransform(t => answer = t, () => { });
            StreamSuit(receiver, () => answer != null, 40, 0.05f);
            Assert.NotNull(answer);
            Assert.Contains(sender.OldSuitRequests, r => r is FrameRateSetRequest && r.Succeeded());
            Player.Reset();
        }
    }
}
