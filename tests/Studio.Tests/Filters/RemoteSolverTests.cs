using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Jalvorix.Smartsuit.Studio.Data;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Filters
{
    [Collection("Player")]
    public class RemoteSolverTests
    {
        // Each frame goes as JSON to the remote solver set in the filter's settings; once it has
        // answered, the next frame waits for its pose and puts the hips where the solver says.
        [Fact]
        public void RemoteSolverGetsEveryFrameAndItsReplyPosesTheHips()
        {
            using var solver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            solver.Client.ReceiveTimeout = 2000;
            var rig = LiveRig.Start("Ann", typeof(GenericRemoteFilter));
            var settings = rig.Settings<GenericRemoteFilter>();
            settings.port = ((IPEndPoint)solver.Client.LocalEndPoint).Port;
            Player.Tick(0.02f);
            var filter = rig.Filter<GenericRemoteFilter>();
            try
            {
                rig.Send(0, new Vector3(0, 0, -1), Quaternion.identity);
                var from = new IPEndPoint(IPAddress.Any, 0);
                var sent = JsonUtility.FromJson<SuitDataSerializable>(Encoding.ASCII.GetString(solver.Receive(ref from)));
                Assert.Equal("Ann", sent.clipInfo.HubID);
                Assert.False(sent.clipInfo.isPlayback);
                var hips = sent.boneTransforms.bones.Single(b => b.name == "Hips");
                Assert.Equal(rig.hips.position.y, hips.position.y, 4);

                hips.position = new Vector3Serializable(new Vector3(1f, 2f, 3f));
                sent.boneTransforms.bones = new[] { hips };
                byte[] reply = Encoding.ASCII.GetBytes(JsonUtility.ToJson(sent));
                solver.Send(reply, reply.Length, from);
                var clock = Stopwatch.StartNew();
                while (!(bool)Get(filter, "syncWithClient") && clock.ElapsedMilliseconds < 1000)
                {
                    System.Threading.Thread.Sleep(1);
                }

                rig.Send(1, new Vector3(0, 0, -1), Quaternion.identity);
                Assert.Equal(new Vector3(1f, 2f, 3f), rig.hips.position);
                Assert.Equal("Ann", JsonUtility.FromJson<SuitDataSerializable>(Encoding.ASCII.GetString(solver.Receive(ref from))).clipInfo.HubID);

                // A pose solved for another actor leaves this one's hips where its suit puts them.
                sent.clipInfo.HubID = "Bob";
                hips.position = new Vector3Serializable(new Vector3(5f, 5f, 5f));
                reply = Encoding.ASCII.GetBytes(JsonUtility.ToJson(sent));
                solver.Send(reply, reply.Length, from);
                clock.Restart();
                while (!((System.Threading.ManualResetEvent)Get(filter, "mainThreadSyncEvent")).WaitOne(0) && clock.ElapsedMilliseconds < 1000)
                {
                    System.Threading.Thread.Sleep(1);
                }
                rig.Send(2, new Vector3(-2f, 0, -1), Quaternion.identity);
                Assert.Equal(new Vector3(2f, 1f, 0f), rig.hips.position);

                // A solver quiet for longer than the set wait is dropped: frames go on unposed.
                settings.waitThreshold = 50;
                Player.Tick(0.02f);
                clock.Restart();
                while ((bool)Get(filter, "syncWithClient") && clock.ElapsedMilliseconds < 2000)
                {
                    System.Threading.Thread.Sleep(1);
                }
                Assert.False((bool)Get(filter, "syncWithClient"));
                rig.Send(3, new Vector3(-3f, 0, -1), Quaternion.identity);
                Assert.Equal(new Vector3(3f, 1f, 0f), rig.hips.position);
            }
            finally
            {
                // Taken out of the actor before the scene goes: its OnDestroy aborts the listener
                // thread, which this runtime does not support, and the listener would then spin on
                // the closed socket. Left alone it stays blocked on its own socket, and with sync
                // off its watchdog stays quiet during later tests.
                rig.filtered.filters.RemoveSilent(filter);
                Wire(filter, "syncWithClient", false);
            }
        }
    }
}
