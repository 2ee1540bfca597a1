using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Jalvorix.Smartsuit.Networking.Studio;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Recording
{
    [Collection("Player")]
    public class RecordTakeTests
    {
        // A suit packet as the hub sends it: three name bytes, a flag byte, then per sensor an
        // address word, acceleration, quaternion, gyro and magnetometer floats and the
        // microsecond clock. The first sensor is the hips one of a suit running its body model,
        // which sends the hip position in the magnetometer floats.
        internal static byte[] SuitPacket(string name, uint microseconds, float value)
        {
            var packet = new byte[4 + 60 * 2];
            System.Text.Encoding.ASCII.GetBytes(name, 0, 3, packet, 0);
            for (int sensor = 0; sensor < 2; sensor++)
            {
                int at = 4 + 60 * sensor;
                BitConverter.GetBytes(sensor == 0 ? 160u : 1u).CopyTo(packet, at);
                for (int f = 0; f < 13; f++)
                {
                    BitConverter.GetBytes(value + sensor + f * 0.01f).CopyTo(packet, at + 4 + 4 * f);
                }
                // The sensor turns about one axis as the value grows.
                BitConverter.GetBytes(MathF.Cos(value)).CopyTo(packet, at + 16);
                BitConverter.GetBytes(MathF.Sin(value)).CopyTo(packet, at + 20);
                BitConverter.GetBytes(0f).CopyTo(packet, at + 24);
                BitConverter.GetBytes(0f).CopyTo(packet, at + 28);
                BitConverter.GetBytes(microseconds).CopyTo(packet, at + 56);
            }
            return packet;
        }

        internal class Live
        {
            public SmartsuitStudioReceiver Receiver;
            public SmartsuitStudioActor Actor;
            public SuitDataRecorder Recorder;
            public uint Clock;

            // One hub packet arriving every 10 ms of suit time, one player frame each.
            public List<byte[]> Send(int frames)
            {
                var sent = new List<byte[]>();
                for (int i = 0; i < frames; i++)
                {
                    Clock += 10000;
                    var packet = SuitPacket("S01", Clock, i * 0.02f);
                    Receiver.OnDataReceived(packet, new IPEndPoint(IPAddress.Loopback, 14041));
                    sent.Add(packet);
                    Player.Tick(0.01f);
                }
                return sent;
            }
        }

        // An actor's inactive game object with its humanoid rig: one transform per human bone,
        // named after it.
        internal static GameObject Rig(string name)
        {
            var actorObject = new GameObject(name);
            actorObject.SetActive(false);
            var bones = new List<HumanBone>();
            for (var bone = HumanBodyBones.Hips; bone < HumanBodyBones.LastBone; bone++)
            {
                new GameObject(bone.ToString()).transform.SetParent(actorObject.transform);
                bones.Add(new HumanBone { humanName = bone.ToString(), boneName = bone.ToString() });
            }
            actorObject.AddComponent<Animator>().avatar =
                AvatarBuilder.BuildHumanAvatar(actorObject, new HumanDescription { human = bones.ToArray() });
            return actorObject;
        }

        // The studio scene for a live suit: the receiver, the VR input, one live actor in a bin
        // of the hierarchy, and the recorder writing takes into the project folder.
        internal static Live LiveScene(string takes)
        {
            var live = new Live();
            new GameObject("IO").AddComponent<IOWarehouseSetup>();
            live.Receiver = new GameObject("Receiver").AddComponent<SmartsuitStudioReceiver>();
            var vr = new GameObject("VR");
            vr.SetActive(false);
            var vrInput = vr.AddComponent<VRInput>();
            vrInput.vrData = ScriptableObject.CreateInstance<DataSourceVr>();
            vrInput.vrProps = ScriptableObject.CreateInstance<DataSourceProp>();
            vrInput.vrStarted = ScriptableObject.CreateInstance<BoolVariable>();
            vr.SetActive(true);

            var actorObject = Rig("L_S01");
            live.Actor = actorObject.AddComponent<SmartsuitStudioActor>();
            actorObject.AddComponent<Jalvorix.Smartsuit.ScaleAvatar>();
            live.Actor.autoSelect = false;
            live.Actor.HubID = "S01";
            live.Actor.isRecording = RecordingScene.Reference<BoolReference>(ScriptableObject.CreateInstance<BoolVariable>());
            new GameObject("Recorder").AddComponent<RecorderActor>().transform.SetParent(actorObject.transform);
            live.Actor.Parent = new Bin();
            actorObject.SetActive(true);

            var recorderObject = new GameObject("SuitDataRecorder");
            recorderObject.SetActive(false);
            var recorder = live.Recorder = recorderObject.AddComponent<SuitDataRecorder>();
            recorder.oneActor = live.Actor;
            recorder.useDirectory = true;
            recorder.directory = takes;
            recorder.isRecording = RecordingScene.Reference<BoolReference>(ScriptableObject.CreateInstance<BoolVariable>());
            recorder.vpStarted = new BoolReference();
            Scene.Wire(recorder, "canRecord", new BoolReference { constantValue = true });
            Scene.Wire(recorder, "activeRecording", RecordingScene.Reference<RecInfoReference>(ScriptableObject.CreateInstance<RecInfoVariable>()));
            recorder.recordingStartedEvent = ScriptableObject.CreateInstance<StudioEvent>();
            recorder.recordingFinishedEvent = ScriptableObject.CreateInstance<StudioEvent>();
            recorder.OnFlush = ScriptableObject.CreateInstance<StudioEventRecording>();
            recorderObject.SetActive(true);
            return live;
        }

        // A suit that streams, then a take of the given number of frames recorded into the folder.
        internal static List<byte[]> RecordTake(string folder, int frames)
        {
            var live = LiveScene(folder);
            Player.RunFrames(1);
            live.Send(120);
            live.Recorder.StartCapture();
            var sent = live.Send(frames);
            live.Recorder.StopCapture();
            return sent;
        }

        // Live frames recorded by SuitDataRecorder are written as a .srec take when recording
        // stops, and StudioSerializer reads the same frames back.
        [Fact]
        public void RecordedTakeIsWrittenAndReadBackWithTheSameFrames()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-take-" + Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            var live = LiveScene(root);
            Player.RunFrames(1);
            // The suit streams for a while before the take, so the actor has a frame rate.
            live.Send(120);
            Assert.True(live.Actor.Recordable);

            live.Recorder.StartCapture();
            var sent = live.Send(50);
            live.Recorder.StopCapture();

            var path = Path.Combine(root, "take-1" + RecInfo.extension);
            Assert.True(File.Exists(path));
            var read = StudioSerializer.ReadRecording(path);
            Assert.NotNull(read);
            Assert.Equal(RecordingSerializer14.file_version, read.Version);
            var suit = Assert.Single(read.ssrInfo);
            Assert.Equal("S01", suit.suitname);
            Assert.Equal(sent, suit.rawData);
            // Frame times are kept from the first frame of the take.
            var first = BitConverter.ToUInt32(sent[0], 60) / 1000000f;
            Assert.Equal(sent.ConvertAll(p => 0f + BitConverter.ToUInt32(p, 60) / 1000000f - first), suit.sData);
            Player.Quit();
        }

        // A take no reader knows (signature or version byte) reads as nothing, as does a
        // missing file; takes of two frames or fewer are not written at all.
        [Fact]
        public void TakesThatCannotBeReadOrAreTooShortGiveNothing()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-badtake-" + Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            var live = LiveScene(root);
            Player.RunFrames(1);
            live.Send(120);
            live.Recorder.StartCapture();
            live.Send(2);
            live.Recorder.StopCapture();
            Assert.Empty(Directory.GetFiles(root, "*" + RecInfo.extension));

            live.Recorder.StartCapture();
            live.Send(10);
            live.Recorder.StopCapture();
            var bytes = File.ReadAllBytes(Path.Combine(root, "take-1" + RecInfo.extension));
            var unknownVersion = Path.Combine(root, "version12" + RecInfo.extension);
            bytes[11] = 12;
            File.WriteAllBytes(unknownVersion, bytes);
            var foreign = Path.Combine(root, "foreign" + RecInfo.extension);
            bytes[11] = RecordingSerializer14.file_version;
            bytes[0] = (byte)'X';
            File.WriteAllBytes(foreign, bytes);

            Assert.Null(StudioSerializer.ReadRecording(unknownVersion));
            Assert.Null(StudioSerializer.ReadRecording(foreign));
            Assert.Null(RecInfo.Load(Path.Combine(root, "missing" + RecInfo.extension)));
            Player.Quit();
        }
    }
}
