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
        static int FreeUdpPort()
        {
            using (var probe = new UdpClient(0))
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }

        // A suit datagram: three name letters, a flags byte, then 60 bytes per sensor (address
        // word, acceleration, quaternion w x y z, gyro, magnetometer, microseconds).
        static byte[] SuitFrame(string name, uint microseconds)
        {
            var data = new byte[4 + 60];
            System.Text.Encoding.ASCII.GetBytes(name, 0, 3, data, 0);
            BitConverter.GetBytes(160u).CopyTo(data, 4);
            BitConverter.GetBytes(1f).CopyTo(data, 4 + 4 + 12);
            BitConverter.GetBytes(microseconds).CopyTo(data, 4 + 56);
            return data;
        }

        // The studio's network objects as a scene holds them; the ports point at free ports here.
        static (SmartsuitReceiver, CommandSender, ActorsManager) StartStudio()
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

        // A position query sent by the CommandSender to a suit simulated on this machine comes back
        // parsed: the simulator answers with the suit's actor's ground position.
        [Fact]
        public void SuitCommandComesBackFromTheSimulatedSuit()
        {
            var (receiver, sender, actors) = StartStudio();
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
    }
}
