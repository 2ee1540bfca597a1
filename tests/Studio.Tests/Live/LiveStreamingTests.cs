/*
 * Drives the live-streaming panel end to end through the test player. Each test builds the panel
 * with StartSetup, points presets at loopback UDP sockets with TurnOn, advances the player with
 * Player.Tick and parses what arrives. The tests cover the per-bin formats (JSON v3 and LZ4-packed
 * JSON v3) and the plan limit that switches an out-of-plan bin back off. They also cover each
 * serializer the generic preset offers, and presets restored from PlayerPrefs after a restart.
 * Presets persist under the keys "test" plus each bin's field name, so every test deletes those
 * keys at its end to leave the next test a clean slate.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking.Studio;
using Jalvorix.Smartsuit.Studio;
using K4os.Compression.LZ4;
using Newtonsoft.Json.Linq;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Live.Preset;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Face = Studio.Scripts.Definitions.Face.Face;

namespace Studio.Tests.Live
{
    [Collection("Player")]
    public class LiveStreamingTests
    {
        /// <summary>
        /// Field names of the panel's bins. StartSetup looks up and wires each one by name, and the
        /// tests clear the PlayerPrefs key "test" plus each name when they finish.
        /// </summary>
        internal static readonly string[] Bins =
        {
            "_unity", "_unreal", "_mobuPreset", "_iClone", "_cartoonAnimator", "_iSadora", "_blender", "_maya",
            "_houdini", "_C4D", "_defaultPreset", "_jackPreset"
        };

        /// <summary>
        /// Blocks until a datagram arrives or the socket's ReceiveTimeout (2000 ms in every test
        /// here) makes UdpClient.Receive throw, so a missing packet fails the test instead of
        /// hanging it; the sender's endpoint is thrown away.
        /// </summary>
        static byte[] Receive(UdpClient socket)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            return socket.Receive(ref from);
        }

        /// <summary>
        /// Aims only the bin's first preset at the receiver, leaving its IP address as the bin
        /// created it, and switches both that preset and the bin on.
        /// </summary>
        static void TurnOn(LivePresetBin bin, UdpClient receiver)
        {
            var preset = bin.PresetSource.DataList[0];
            // The socket was bound to port 0, so this reads the free port the system picked.
            preset.PortNumber = ((IPEndPoint) receiver.Client.LocalEndPoint).Port;
            preset.On = true;
            bin.On = true;
        }

        /// <summary>
        /// Checks only the header of a version 3 frame: version 3, 30 fps, and actors and props
        /// under scene as arrays; their contents are not checked.
        /// </summary>
        static void AssertJsonV3(string json)
        {
            var frame = JObject.Parse(json);
            Assert.Equal(3f, (float) frame["version"]);
            Assert.Equal(30f, (float) frame["fps"]);
            Assert.Equal(JTokenType.Array, frame["scene"]["actors"].Type);
            Assert.Equal(JTokenType.Array, frame["scene"]["props"].Type);
        }

        // The live panel's setup with its 12 bins, each bin's format and plan limit given by its field name.
        internal static LivePresetSetup StartSetup(StudioInputData input, System.Func<string, LivePresetSettingsView> view, System.Func<string, int> allowedInPlan, bool fresh = true)
        {
            Scene.FillAssets(input);
            input.LiveVisibilityGlobalOverride.Value = 2;
            new GameObject("TimeMachine").AddComponent<TimeMachine>();

            var go = new GameObject("Live");
            // The object stays inactive while every reference is wired, so the components only
            // wake after go.SetActive(true) below, with their inputs already in place.
            go.SetActive(false);
            var setup = go.AddComponent<LivePresetSetup>();
            Scene.FillAssets(setup);
            Scene.Wire(setup, "_inputData", input);
            ((IntVariable) Scene.Get(setup, "_allowedApplications")).Value = 3;
            ((IntVariable) Scene.Get(setup, "_liveForwardOverride")).Value = 2;
            foreach (var name in Bins)
            {
                var bin = (LivePresetBin) Scene.Get(setup, name);
                // With fresh false the stored presets survive, which is what lets the restart test
                // reload them.
                if (fresh)
                    PlayerPrefs.DeleteKey("test" + name);
                Scene.Wire(bin, "_persistedName", "test" + name);
                Scene.Wire(bin, "_settingsView", view(name));
                Scene.Wire(bin, "_input", input);
                // Each bin gets its own limit from allowedInPlan; the first test gives Maya 0 to
                // put that bin out of plan.
                var allowed = ScriptableObject.CreateInstance<IntVariable>();
                allowed.Value = allowedInPlan(name);
                Scene.Wire(bin, "_allowedInstances", allowed);
            }
            go.SetActive(true);
            // One 0.02 s tick runs the panel's first frame before the test touches any preset.
            Player.Tick(0.02f);
            return setup;
        }

        [Fact]
        public void PresetsThatAreOnSendEachLateUpdateInTheirSerializersFormat()
        {
            Player.Reset();
            using var jsonSocket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            using var lz4Socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            using var outOfPlanSocket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            // The 2000 ms timeout bounds every Receive on these three sockets.
            jsonSocket.Client.ReceiveTimeout = lz4Socket.Client.ReceiveTimeout = outOfPlanSocket.Client.ReceiveTimeout = 2000;

            var input = ScriptableObject.CreateInstance<StudioInputData>();
            // The plan's limit per application, as the licence would set it: Maya is not in this plan.
            var setup = StartSetup(input, name => name == "_unreal" ? LivePresetSettingsView.JSONv3_LZ4 : LivePresetSettingsView.JSONv3,
                name => name == "_maya" ? 0 : 1);

            // Unity's bin sends plain JSON v3, Unreal's LZ4-packed JSON v3, and Maya's has a plan
            // limit of 0.
            TurnOn((LivePresetBin) Scene.Get(setup, "_unity"), jsonSocket);
            TurnOn((LivePresetBin) Scene.Get(setup, "_unreal"), lz4Socket);
            var maya = (LivePresetBin) Scene.Get(setup, "_maya");
            TurnOn(maya, outOfPlanSocket);

            // Two frames show a preset sends on every tick, not only once after it is switched on.
            for (int frame = 0; frame < 2; frame++)
            {
                Player.Tick(0.02f);
                AssertJsonV3(Encoding.ASCII.GetString(Receive(jsonSocket)));
                var packed = Receive(lz4Socket);
                // The 64 KiB buffer must hold the whole decoded frame; Decode returns how many
                // bytes it wrote, and only those are read as text.
                var json = new byte[64 * 1024];
                int length = LZ4Codec.Decode(packed, 0, packed.Length, json, 0, json.Length);
                AssertJsonV3(Encoding.ASCII.GetString(json, 0, length));
            }

            // Maya's bin was switched on above, yet after two ticks it must be off again, and its
            // socket must have received nothing.
            Assert.False(maya.On);
            Assert.Equal(0, outOfPlanSocket.Available);
            foreach (var name in Bins)
                PlayerPrefs.DeleteKey("test" + name);
        }

        [Fact]
        public void AGenericPresetSendsTheLiveFacesInTheJsonFormatPickedForIt()
        {
            Player.Reset();
            using var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            socket.Client.ReceiveTimeout = 2000;
            var input = ScriptableObject.CreateInstance<StudioInputData>();
            // Only the default bin gets the generic view, and every bin is allowed one instance.
            var setup = StartSetup(input, name => name == "_defaultPreset" ? LivePresetSettingsView.GENERIC : LivePresetSettingsView.JSONv3, name => 1);
            var face = new Face { faceId = "f1", IsLive = true, Parent = new Bin(), rawInput = new FaceInput { type = "Face", faceId = "f1", jawOpen = 0.5f } };
            input.LiveFaces.Add(face);
            var bin = (LivePresetBin) Scene.Get(setup, "_defaultPreset");
            TurnOn(bin, socket);
            // The cast holds only because this bin was given the GENERIC view.
            var preset = (LivePresetGeneric) bin.PresetSource.DataList[0];

            // JSON v1 has no actors, v2 adds them, v2.5 is the version 3 frame with gloves.
            foreach (var (format, version, key) in new[] { ("JSON v1", 1, "faces"), ("JSON v2", 2, "actors"), ("JSON v2.5", 3, "gloves") })
            {
                preset.SelectedSerializer.Value = format;
                // Packets sent under the previous serializer are drained first, so the next
                // Receive reads a frame in the format just picked.
                while (socket.Available > 0)
                    Receive(socket);
                Player.Tick(0.02f);
                var frame = JObject.Parse(Encoding.ASCII.GetString(Receive(socket)));
                Assert.Equal(version, (int) frame["version"]);
                Assert.Equal(JTokenType.Array, frame[key].Type);
                // The actors key must be missing exactly when the version is 1.
                Assert.Equal(version == 1, frame["actors"] == null);
                // In every format the face goes out under faces with its id and its jaw value of
                // 0.5.
                Assert.Equal("f1", (string) frame["faces"][0]["faceId"]);
                Assert.Equal(0.5f, (float) frame["faces"][0]["jawOpen"]);
            }
            foreach (var name in Bins)
                PlayerPrefs.DeleteKey("test" + name);
        }

        // The suit receiver and a live actor S01 on a rig, held by the actors manager.
        static SmartsuitStudioReceiver StartLiveActor()
        {
            // Kept inactive until the receiver and manager are configured, so neither wakes with
            // its default settings.
            var services = new GameObject("Services");
            services.SetActive(false);
            var receiver = services.AddComponent<SmartsuitStudioReceiver>();
            // With autoStart off, frames reach the receiver only through the test's own
            // OnDataReceived calls.
            receiver.autoStart = false;
            var manager = services.AddComponent<ActorsManager>();
            manager.livePoolSize = manager.playbackPoolSize = 0;
            manager.liveActorsData = ScriptableObject.CreateInstance<DataSourcePlaybackActors>();
            manager.livePlaybackData = ScriptableObject.CreateInstance<DataSourcePlaybackActors>();
            services.SetActive(true);
            // The hub id S01 ties this rig to the suit frame and to the LiveActors entry the tests
            // add.
            var actorObject = Recording.RecordTakeTests.Rig("L_S01");
            var actor = actorObject.AddComponent<SmartsuitStudioActor>();
            actor.autoSelect = false;
            actor.HubID = "S01";
            actor.Parent = new Bin();
            actorObject.SetActive(true);
            manager.liveActors.Add(actor);
            return receiver;
        }

        [Fact]
        public void AGenericPresetInBinaryV1SendsOnePackedSuitFramePerForwardedLiveActor()
        {
            Player.Reset();
            using var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            socket.Client.ReceiveTimeout = 2000;
            var receiver = StartLiveActor();
            var input = ScriptableObject.CreateInstance<StudioInputData>();
            var setup = StartSetup(input, name => name == "_defaultPreset" ? LivePresetSettingsView.GENERIC : LivePresetSettingsView.JSONv3, name => 1);
            // This entry marks actor S01 as live for the panel, which is what makes it a forwarded
            // actor.
            input.LiveActors.Add(new SmartsuitStudioActorValuable { hubID = "S01", live = true });
            var bin = (LivePresetBin) Scene.Get(setup, "_defaultPreset");
            TurnOn(bin, socket);
            ((LivePresetGeneric) bin.PresetSource.DataList[0]).SelectedSerializer.Value = "Binary v1";
            // The suit's first frame reaches its live actor.
            var frame = new Frame("S01", IPAddress.Loopback, 1, false, false, false, true, false, 0, new SuitDataState());
            // The first sensor gets address 160, which the test later expects as the first sensor
            // byte of the packet.
            frame.sensors[0].addr = 160;
            frame.sensors[0].quaternion = Quaternion.identity;
            // The frame is packed and handed to the receiver as if it had arrived from the suit
            // over the network.
            receiver.OnDataReceived(Actor2HubFrame.PackFrame(frame), new IPEndPoint(IPAddress.Loopback, 0));
            while (socket.Available > 0)
                Receive(socket);
            Player.Tick(0.02f);

            // The suit's own packet: 4 header bytes, then 19 bone sensors of 60 bytes, the first the hips' (address 160).
            var packet = Receive(socket);
            // 4 + 19 × 60 = 1144 bytes.
            Assert.Equal(4 + 19 * 60, packet.Length);
            // The header's first three bytes are the hub id as ASCII.
            Assert.Equal("S01", Encoding.ASCII.GetString(packet, 0, 3));
            // Byte 4 is the first byte of the first sensor block, the address set to 160 above.
            Assert.Equal(160, packet[4]);
            // One forwarded actor gives exactly one packet per tick.
            Assert.Equal(0, socket.Available);
            foreach (var name in Bins)
                PlayerPrefs.DeleteKey("test" + name);
        }

        [Fact]
        public void AGenericPresetInMessagePackSendsAFrameThatDecodesBackToItsActors()
        {
            Player.Reset();
            using var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            socket.Client.ReceiveTimeout = 2000;
            StartLiveActor();
            var input = ScriptableObject.CreateInstance<StudioInputData>();
            var setup = StartSetup(input, name => name == "_defaultPreset" ? LivePresetSettingsView.GENERIC : LivePresetSettingsView.JSONv3, name => 1);
            input.LiveActors.Add(new SmartsuitStudioActorValuable { hubID = "S01", live = true });
            var bin = (LivePresetBin) Scene.Get(setup, "_defaultPreset");
            TurnOn(bin, socket);
            ((LivePresetGeneric) bin.PresetSource.DataList[0]).SelectedSerializer.Value = "MessagePack";
            // Finds the hips of the rig that StartLiveActor built and poses them, so the values
            // can be compared after the MessagePack round trip.
            var hips = GameObject.Find("Hips").transform;
            hips.position = new Vector3(0.5f, 1f, -2f);
            hips.rotation = Quaternion.Euler(0f, 90f, 0f);
            while (socket.Available > 0)
                Receive(socket);
            Player.Tick(0.02f);

            // The packet is read back as a LiveFrame_v2, yet its version field must say 3.
            var frame = MessagePackWrapper.Deserialize<Studio.Scripts.Live.LiveFrame_v2>(Receive(socket));
            Assert.Equal(3, frame.version);
            var actor = Assert.Single(frame.actors);
            Assert.Equal("S01", actor.id);
            Assert.Equal((0.5f, 1f, -2f), (actor.hip.position.x, actor.hip.position.y, actor.hip.position.z));
            Assert.Equal(hips.rotation, new Quaternion(actor.hip.rotation.x, actor.hip.rotation.y, actor.hip.rotation.z, actor.hip.rotation.w));
            foreach (var name in Bins)
                PlayerPrefs.DeleteKey("test" + name);
        }

        [Fact]
        public void PresetsAreKeptInPlayerPrefsAndSendAgainAfterARestart()
        {
            Player.Reset();
            using var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            socket.Client.ReceiveTimeout = 2000;
            System.Func<string, LivePresetSettingsView> views = name => name == "_defaultPreset" ? LivePresetSettingsView.GENERIC : LivePresetSettingsView.JSONv3;
            // The first start clears the stored presets, since fresh defaults to true.
            var bin = (LivePresetBin) Scene.Get(StartSetup(ScriptableObject.CreateInstance<StudioInputData>(), views, name => 1), "_defaultPreset");
            TurnOn(bin, socket);
            ((LivePresetGeneric) bin.PresetSource.DataList[0]).SelectedSerializer.Value = "JSON v1";
            // Adds a second preset with its own address and port; it is never switched on.
            bin.CreateNewPreset();
            bin.PresetSource.DataList[1].IpAddress = "10.0.0.2";
            bin.PresetSource.DataList[1].PortNumber = 15000;

            // Player.Reset clears the scene, as a restart would; the second StartSetup keeps
            // PlayerPrefs, so the bin must rebuild itself from them.
            Player.Reset();
            bin = (LivePresetBin) Scene.Get(StartSetup(ScriptableObject.CreateInstance<StudioInputData>(), views, name => 1, fresh: false), "_defaultPreset");
            Assert.True(bin.On);
            Assert.Equal(2, bin.PresetSource.Count);
            var restored = bin.PresetSource.DataList[1];
            // The restored second preset keeps its address and port and stays off.
            Assert.Equal(("10.0.0.2", 15000, false), (restored.IpAddress, restored.PortNumber, restored.On));
            while (socket.Available > 0)
                Receive(socket);
            Player.Tick(0.02f);
            // The first preset resumes sending in JSON v1; because the second stays off, exactly
            // one packet arrives.
            Assert.Equal(1, (int) JObject.Parse(Encoding.ASCII.GetString(Receive(socket)))["version"]);
            Assert.Equal(0, socket.Available);
            foreach (var name in Bins)
                PlayerPrefs.DeleteKey("test" + name);
        }
    }
}
