using System.Net;
using System.Net.Sockets;
using System.Text;
using Jalvorix.Smartsuit.Studio;
using K4os.Compression.LZ4;
using Newtonsoft.Json.Linq;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.Live.Preset;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Live
{
    [Collection("Player")]
    public class LiveStreamingTests
    {
        static readonly string[] Bins =
        {
            "_unity", "_unreal", "_mobuPreset", "_iClone", "_cartoonAnimator", "_iSadora", "_blender", "_maya",
            "_houdini", "_C4D", "_defaultPreset", "_jackPreset"
        };

        static byte[] Receive(UdpClient socket)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            return socket.Receive(ref from);
        }

        static void TurnOn(LivePresetBin bin, UdpClient receiver)
        {
            var preset = bin.PresetSource.DataList[0];
            preset.PortNumber = ((IPEndPoint) receiver.Client.LocalEndPoint).Port;
            preset.On = true;
            bin.On = true;
        }

        static void AssertJsonV3(string json)
        {
            var frame = JObject.Parse(json);
            Assert.Equal(3f, (float) frame["version"]);
            Assert.Equal(30f, (float) frame["fps"]);
            Assert.Equal(JTokenType.Array, frame["scene"]["actors"].Type);
            Assert.Equal(JTokenType.Array, frame["scene"]["props"].Type);
        }

        [Fact]
        public void PresetsThatAreOnSendEachLateUpdateInTheirSerializersFormat()
        {
            Player.Reset();
            using var jsonSocket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            using var lz4Socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            using var outOfPlanSocket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            jsonSocket.Client.ReceiveTimeout = lz4Socket.Client.ReceiveTimeout = outOfPlanSocket.Client.ReceiveTimeout = 2000;

            var input = ScriptableObject.CreateInstance<StudioInputData>();
            Scene.FillAssets(input);
            input.LiveVisibilityGlobalOverride.Value = 2;
            new GameObject("TimeMachine").AddComponent<TimeMachine>();

            var go = new GameObject("Live");
            go.SetActive(false);
            var setup = go.AddComponent<LivePresetSetup>();
            Scene.FillAssets(setup);
            Scene.Wire(setup, "_inputData", input);
            ((IntVariable) Scene.Get(setup, "_allowedApplications")).Value = 3;
            ((IntVariable) Scene.Get(setup, "_liveForwardOverride")).Value = 2;
            foreach (var name in Bins)
            {
                var bin = (LivePresetBin) Scene.Get(setup, name);
                PlayerPrefs.DeleteKey("test" + name);
                Scene.Wire(bin, "_persistedName", "test" + name);
                Scene.Wire(bin, "_settingsView", name == "_unreal" ? LivePresetSettingsView.JSONv3_LZ4 : LivePresetSettingsView.JSONv3);
                Scene.Wire(bin, "_input", input);
                // The plan's limit per application, as the licence would set it: Maya is not in this plan.
                var allowed = ScriptableObject.CreateInstance<IntVariable>();
                allowed.Value = name == "_maya" ? 0 : 1;
                Scene.Wire(bin, "_allowedInstances", allowed);
            }
            go.SetActive(true);
            Player.Tick(0.02f);

            TurnOn((LivePresetBin) Scene.Get(setup, "_unity"), jsonSocket);
            TurnOn((LivePresetBin) Scene.Get(setup, "_unreal"), lz4Socket);
            var maya = (LivePresetBin) Scene.Get(setup, "_maya");
            TurnOn(maya, outOfPlanSocket);

            for (int frame = 0; frame < 2; frame++)
            {
                Player.Tick(0.02f);
                AssertJsonV3(Encoding.ASCII.GetString(Receive(jsonSocket)));
                var packed = Receive(lz4Socket);
                var json = new byte[64 * 1024];
                int length = LZ4Codec.Decode(packed, 0, packed.Length, json, 0, json.Length);
                AssertJsonV3(Encoding.ASCII.GetString(json, 0, length));
            }

            Assert.False(maya.On);
            Assert.Equal(0, outOfPlanSocket.Available);
            foreach (var name in Bins)
                PlayerPrefs.DeleteKey("test" + name);
        }
    }
}
