/*
 * Records three frames of a live face into an empty take file and plays them back. FaceRecorder
 * takes each OnNewFace while its _recording reference is set to true, and OnFlushRecording writes
 * the frames into the file named in RecInfo. After that, the header counts one face. FacePlayback
 * loads the take with its pointers and adds the face under a P_-prefixed id. A TimeMachine time
 * event then moves the played face to the frame for that time.
 */
using System.IO;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Face;
using Studio.Scripts.Face.Recorder;
using Studio.Scripts.Face.Shared;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.NorreNix.API;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Face = Studio.Scripts.Definitions.Face.Face;

namespace Studio.Tests.Live
{
    [Collection("Player")]
    public class FaceRecordingTests
    {
        // A version 20 take with no data yet: magic, version byte at 11, zeroed pointers and counts from 19.
        static string EmptyTake()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".srec");
            // The 61 bytes split as 19 + 32 + 10; nothing follows the header, so the take holds no
            // frames yet.
            var header = new byte[19 + 32 + 10];
            new byte[] { 0x52, 0x4b, 0x4b, 0x21, 0x53, 0x52 }.CopyTo(header, 0);
            // Version 20, matching the Version passed to LoadFaces below.
            header[11] = 20;
            File.WriteAllBytes(path, header);
            return path;
        }

        [Fact]
        public void RecordedFaceFramesAreAppendedToTheTakeAndPlayedBackByTime()
        {
            Player.Reset();
            var path = EmptyTake();
            var timeMachine = new GameObject("TimeMachine").AddComponent<TimeMachine>();

            var recorderGo = new GameObject("FaceRecorder");
            recorderGo.SetActive(false);
            var recorder = recorderGo.AddComponent<FaceRecorder>();
            var recording = (BoolReference) Scene.Get(recorder, "_recording");
            // The recorder is switched to recording through its private _recording reference
            // before it starts.
            recording.constantValue = true;
            recorderGo.SetActive(true);

            var playbackGo = new GameObject("FacePlayback");
            playbackGo.SetActive(false);
            var playback = playbackGo.AddComponent<FacePlayback>();
            Scene.FillAssets(playback);
            var playbackFaces = (FaceDataSource) Scene.Get(playback, "_playbackFaces");
            playbackGo.SetActive(true);
            Player.Tick(0.02f);

            // The same Face object is passed to the recorder each time, with a new rawInput per
            // frame.
            var face = new Face { faceId = "f1", IsLive = true, Parent = new Bin() };
            for (int i = 0; i < 3; i++)
            {
                // Frame i has timestamp 1 + 0.5i (1, 1.5, 2), jawOpen 0.25i (0, 0.25, 0.5) and
                // tongueOut 1 − 0.5i (1, 0.5, 0).
                face.rawInput = new FaceInput { type = "Face", provider = "phone", faceId = "f1", version = 1, timestamp = 1f + 0.5f * i, jawOpen = 0.25f * i, tongueOut = 1f - 0.5f * i };
                recorder.OnNewFace(face);
            }
            recorder.OnFlushRecording(new RecInfo { fullpath = path });

            // SneakPeak reads only the header, which now counts the one recorded face.
            Assert.Equal(1, HeaderSerializer.SneakPeak(path).faces);
            // The pointers are read back from the file the recorder just wrote.
            playback.LoadFaces(new RecInfo { fullpath = path, Version = 20, pointers = HeaderSerializer13.GetPointers(path) });
            var played = Assert.Single(playbackFaces.DataList);
            Assert.Equal("P_f1", played.faceId);
            // Before any time event, the played face holds the first frame, with jawOpen 0.
            Assert.Equal(0f, played.actions.Find(a => a.blendShape == "jawOpen").value);

            // Frame times start at 0; one second in, the third frame is on.
            timeMachine.OnTimeEvolved.Invoke(0f, 1f);
            Assert.Equal(0.5f, played.actions.Find(a => a.blendShape == "jawOpen").value);
            Assert.Equal(0f, played.actions.Find(a => a.blendShape == "tongueOut").value);
            // The third frame's recorded timestamp 2 comes back as 1, shifted by the first frame's
            // 1 so that times start at 0.
            Assert.Equal(1f, played.rawInput.timestamp);
            // The take is a temp file and is removed at the end.
            File.Delete(path);
        }
    }
}
