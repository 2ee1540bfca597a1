/*
 * Records a 50-frame take with the live-suit scene from RecordTakeTests, then builds a
 * playback-only scene and checks that RawPlayback replays that take through the playback actor.
 * PlaybackScene assembles the camera, the receiver, a time machine and an actor rig with a
 * RawPlayback child. The test loads the take read back from disk, plays it by ticking the player
 * in 0.01 s steps and compares the actor's last sensor clock and hip position with the last packet
 * sent.
 */
using System;
using System.IO;
using FenroVik;
using Jalvorix.Smartsuit.Networking.Studio;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using NorreNix;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Recording
{
    [Collection("Player")]
    public class PlaybackTests
    {
        // The playback part of the studio scene: the camera, the receiver, the playback time
        // machine and one playback actor holding RawPlayback.
        internal static (RawPlayback, SmartsuitStudioActor) PlaybackScene()
        {
            new GameObject("Camera").AddComponent<CameraNavigation>();
            new GameObject("Receiver").AddComponent<SmartsuitStudioReceiver>();
            var timerObject = new GameObject("PlaybackTimeMachine");
            // The object stays inactive while timeScale, loop, playing and the loop events are
            // set, so the component's Awake and OnEnable see them only once it is activated below.
            timerObject.SetActive(false);
            var timer = timerObject.AddComponent<TimeMachine>();
            timer.timeScale = new FloatReference { constantValue = 1f };
            timer.loop = RecordingScene.Reference<BoolReference>(ScriptableObject.CreateInstance<BoolVariable>());
            timer.playing = RecordingScene.Reference<BoolReference>(ScriptableObject.CreateInstance<BoolVariable>());
            Scene.Wire(timer, "LoopStarted", ScriptableObject.CreateInstance<StudioEvent>());
            Scene.Wire(timer, "LoopEnded", ScriptableObject.CreateInstance<StudioEvent>());
            timerObject.SetActive(true);

            // Rig returns the actor object inactive, so the actor, scaler, playback and filter
            // components are all configured before it is activated at the end.
            var actorObject = RecordTakeTests.Rig("P_S01");
            var actor = actorObject.AddComponent<SmartsuitStudioActor>();
            actor.isPlayback = true;
            actor.autoSelect = false;
            actor.HubID = "S01";
            actor.isRecording = RecordingScene.Reference<BoolReference>(ScriptableObject.CreateInstance<BoolVariable>());
            actorObject.AddComponent<Jalvorix.Smartsuit.ScaleAvatar>();
            var playbackObject = new GameObject("Playback");
            playbackObject.transform.SetParent(actorObject.transform);
            var playback = playbackObject.AddComponent<RawPlayback>();
            playback.timer = timer;
            // Playback and actor share one isRecording reference, so both read the same flag.
            playback.isRecording = actor.isRecording;
            playback.activeRecording = RecordingScene.Reference<RecInfoReference>(ScriptableObject.CreateInstance<RecInfoVariable>());
            playback.playbackSpeed = new FloatReference { constantValue = 1f };
            new GameObject("Filters").AddComponent<FilteredActor>().transform.SetParent(actorObject.transform);
            actorObject.SetActive(true);
            return (playback, actor);
        }

        // A recorded take is loaded into RawPlayback and played by the playback time machine:
        // every frame goes through the receiver to the playback actor, whose bones follow the
        // recorded sensors until the take ends.
        [Fact]
        public void RawPlaybackPlaysTheTakeAndMovesThePlaybackActor()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-playback-" + Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            var sent = RecordTakeTests.RecordTake(root, 50);
            Player.Reset();

            RecordingScene.Build();
            var (playback, actor) = PlaybackScene();
            Player.RunFrames(2);

            var take = StudioSerializer.ReadRecording(Path.Combine(root, "take-1" + RecInfo.extension));
            Assert.True(RawPlayback.LoadPlayback(take));
            var hips = actor.Bone(HumanBodyBones.Hips);
            var first = hips.position;
            // Offset 60 is the first sensor's microsecond clock: the 4 header bytes plus offset 56
            // inside its 60-byte block. Loading alone already puts the take's first frame on the
            // actor.
            Assert.Equal(BitConverter.ToUInt32(sent[0], 60), actor.CurrentState.sensors[0].microseconds);

            RawPlayback.PlayS();
            // At 0.01 s a tick, 200 ticks give 2 s of player time against about 0.5 s of take (50
            // frames, 10 ms apart), and they stop the loop if playback never ends.
            for (int i = 0; i < 200 && RawPlayback.PlayingS; i++)
            {
                Player.Tick(0.01f);
            }

            Assert.False(RawPlayback.PlayingS);
            // For 50 packets the last frame index is 49, so playback stopped on the take's final
            // frame.
            Assert.Equal(sent.Count - 1, playback.CurrentFrame);
            Assert.Equal(BitConverter.ToUInt32(sent[sent.Count - 1], 60), actor.CurrentState.sensors[0].microseconds);
            // The hips follow the recorded hip position: magnetometer x, y, z as (-x, -z, y).
            float Float(int at) => BitConverter.ToSingle(sent[sent.Count - 1], at);
            // Offsets 48, 52 and 56 are the first sensor's magnetometer x, y and z: block start 4
            // plus 44, 48 and 52.
            Assert.Equal(new Vector3(-Float(48), -Float(56), Float(52)), hips.position);
            // The packet value grows as i * 0.02, so the last frame's hip position differs from
            // the first frame's.
            Assert.NotEqual(first, hips.position);
            Player.Quit();
        }
    }
}
